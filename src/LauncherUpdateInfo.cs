/*
 * Plain settable data holder for a launcher update's details; nothing here compares Sha256 with
 * LocalSha256.
 */
using System;

public class LauncherUpdateInfo
{
    public bool Available { get; set; }
    public string Version { get; set; }
    public string PublishedAt { get; set; }
    public string SizeLabel { get; set; }
    public string Sha256 { get; set; }
    public string DownloadUrl { get; set; }
    public string LocalSha256 { get; set; }
}
