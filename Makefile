MCS = mcs -sdk:4.8 -r:System.Windows.Forms -r:System.Drawing -r:System.Web.Extensions -r:System.Configuration
SRC = $(wildcard src/*.cs)

bin/SelviNo_Setup.exe: $(SRC) src/App.config
	mkdir -p bin
	$(MCS) -target:winexe -out:$@ $(SRC)
	cp src/App.config $@.config

bin/Tests.exe: $(SRC) tests/Tests.cs
	mkdir -p bin
	$(MCS) -main:Tests -out:$@ $(SRC) tests/Tests.cs

test: bin/SelviNo_Setup.exe bin/Tests.exe
	xvfb-run -a mono bin/Tests.exe

run: bin/SelviNo_Setup.exe
	mono bin/SelviNo_Setup.exe

.PHONY: test run
