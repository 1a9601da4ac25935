using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

internal static class Tests
{
    private const string Sha = "0120a1229fc0828e6c6791bb89ae470c90f40e3c2c67936d850e17b503c10020";
    private static InstallerForm form;
    private static int passed, failed, versions;

    private static void Check(bool ok, string name)
    {
        passed += ok ? 1 : 0;
        failed += ok ? 0 : 1;
        if (!ok)
            Console.WriteLine("FAIL: " + name);
    }

    // Answers an open dialog: picks the second version, clicks the last button.
    private static void OnTick(object s, EventArgs e)
    {
        foreach (Form open in Application.OpenForms)
        {
            if (open == form || open.Controls.Count == 0)
                continue;
            foreach (Control control in open.Controls)
            {
                ComboBox combo = control as ComboBox;
                if (combo != null)
                {
                    versions = combo.Items.Count;
                    combo.SelectedIndex = 1;
                }
            }
            ((Button)open.Controls[open.Controls.Count - 1]).PerformClick();
            return;
        }
    }

    private static void Pump()
    {
        Application.DoEvents();
        Thread.Sleep(20);
    }

    [STAThread]
    private static int Main()
    {
        string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root);
        Directory.CreateDirectory(Path.Combine(root, "Corel/2023/Draw/GMS"));
        Directory.CreateDirectory(Path.Combine(root, "Corel/2022"));
        string gms = Directory.CreateDirectory(Path.Combine(root, "Corel/2024/Draw/GMS")).FullName;
        Timer timer = new Timer();
        timer.Tick += new EventHandler(OnTick);
        timer.Start();

        form = new InstallerForm();
        form.Show();
        for (int i = 0; i < 300 && form.info == null; i++)
            Pump();
        using (Bitmap bitmap = new Bitmap(form.statusPanel.Width, form.statusPanel.Height))
        {
            form.statusPanel.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
            Check(bitmap.GetPixel(6, 75).ToArgb() == Color.FromArgb(11, 13, 16).ToArgb(), "the status panel paints");
        }
        Check(versions == 2 && form.GmsPath == gms && !form.info.Available, "two versions found, the picked one used; no manifest, no update");

        File.WriteAllText(Path.Combine(root, "SelviNo.gms"), "launcher 2");
        string manifest = Path.Combine(root, "manifest.json");
        File.WriteAllText(manifest, "{\"version\":\"2\",\"published\":\"2026-12-01\",\"size\":10,\"sha256\":\"" + Sha + "\",\"url\":\"SelviNo.gms\"}");
        form.UpdateUrl = new Uri(manifest).AbsoluteUri;
        LauncherUpdateInfo info = form.CheckForUpdate();
        Check(info.Available && info.LocalSha256 == null, "a new package is offered");
        form.updateButton.PerformClick();
        for (int i = 0; i < 300 && !form.applyButton.Visible; i++)
            Pump();
        form.applyButton.PerformClick();
        Check(File.ReadAllText(Path.Combine(gms, "SelviNo.gms")) == "launcher 2" && !form.CheckForUpdate().Available,
            "the package is applied, then no update is offered");

        info.Sha256 = Sha.Replace('0', '1');
        try
        {
            form.DownloadUpdatePackage(info);
            Check(false, "a package with another SHA-256 is refused");
        }
        catch (InvalidDataException)
        {
            passed++;
        }
        Console.WriteLine(passed + " passed, " + failed + " failed");
        return failed == 0 ? 0 : 1;
    }
}
