#!/usr/bin/env bash
# Stand-in for the update server, which can't be had here. Usage: stubs/update-server.sh PACKAGE VERSION
# Writes the manifest computed from PACKAGE and serves both with python3's http.server on
# 127.0.0.1, at the port and path of the UpdateUrl setting in src/App.config.
set -e
url=$(sed -n 's/.*key="UpdateUrl" value="\([^"]*\)".*/\1/p' "$(dirname "$0")/../src/App.config")
port=${url##*:}
port=${port%%/*}
dir=$(mktemp -d)
cp "$1" "$dir/"
cat > "$dir/${url##*/}" <<JSON
{"version": "$2", "published": "$(date -u +%Y-%m-%d)", "size": $(stat -c %s "$1"),
 "sha256": "$(sha256sum "$1" | cut -d' ' -f1)", "url": "$(basename "$1")"}
JSON
cd "$dir"
exec python3 -m http.server --bind 127.0.0.1 "$port"
