using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Hands a path to the system's file browser (xdg-open), and logs it where there is none.
/// </summary>
public static class OpenInFileBrowser
{
    public static void Open(string path)
    {
        foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
        {
            string opener = Path.Combine(dir, "xdg-open");
            if (dir.Length > 0 && File.Exists(opener))
            {
                Process.Start(opener, "\"" + Path.GetDirectoryName(path) + "\"");
                return;
            }
        }
        UnityEngine.Debug.Log("No file browser to show " + path);
    }
}
