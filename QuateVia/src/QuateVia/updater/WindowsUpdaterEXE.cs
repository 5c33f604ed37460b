using System.IO;
using QuateVia.files;
using UnityEngine;

namespace QuateVia.updater
{
    /// <summary>
    /// The programs that install a downloaded update (the updater and its file copier with
    /// administrator rights), fetched from the update server that LaunchConfig names.
    /// </summary>
    public static class WindowsUpdaterEXE
    {
        /// <summary>
        /// The updater files' paths on the update server.
        /// </summary>
        public static readonly string[] UpdaterFiles =
        {
            "files/unity_windows/Updater.exe",
            "files/unity_windows/FileCopyAdmin.exe"
        };

        public static string UpdaterFolder
        {
            get { return Path.Combine(Application.persistentDataPath, "updater"); }
        }

        public static void DownloadUpdaterFiles()
        {
            FileDownloader downloader = new FileDownloader();
            foreach (string path in UpdaterFiles)
            {
                downloader.DownloadFile(null, new FileDownload
                {
                    downloadInfo = new FileListEntry("http://" + LaunchConfig.Instance.UpdateServer + "/" + path, 0, null),
                    destinationFilePath = Path.Combine(UpdaterFolder, Path.GetFileName(path))
                });
            }
        }
    }
}
