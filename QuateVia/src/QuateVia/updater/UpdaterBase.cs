using System.IO;
using System.Threading;
using UnityEngine;

namespace QuateVia.updater
{
    /// <summary>
    /// Checks for an update when it starts: DownloadUpdateInfo runs on a worker thread and hands the
    /// update info to SaveUpdateInfo on the main thread; a newer version than this one is downloaded.
    /// Disabling it cancels a running download.
    /// </summary>
    public abstract class UpdaterBase : MonoBehaviour
    {
        /// <summary>
        /// The version code of the running game.
        /// </summary>
        public const int VERSION_CODE = 2;

        public static UpdaterBase instance;

        public object updateInfo;
        public PCUpdateDownloader downloader;
        public ProcessDoneResult? downloadResult;

        protected abstract void DownloadUpdateInfo();

        protected void Awake()
        {
            instance = this;
        }

        protected void Start()
        {
            Loom.Initialize();
            new Thread(DownloadUpdateInfo) { IsBackground = true, Name = "UpdateCheck" }.Start();
        }

        protected void OnDisable()
        {
            if (downloader != null)
            {
                downloader.Cancel();
            }
        }

        /// <summary>
        /// Takes the update info text, null when the server has none.
        /// </summary>
        protected void SaveUpdateInfo(string text)
        {
            if (text == null)
            {
                return;
            }
            WindowsServerVersion info = WindowsServerVersion.Parse(text);
            updateInfo = info;
            if (info.version <= VERSION_CODE || !enabled)
            {
                return;
            }
            Debug.Log("Update to version " + info.version);
            downloader = new PCUpdateDownloader(info);
            downloader.downloadFinishedEvent += (result, files) => downloadResult = result;
            string fileName = Path.GetFileName(new System.Uri(info.updateFileURL).AbsolutePath);
            downloader.DownloadUpdateInThread(new FileInfo(Path.Combine(Application.persistentDataPath, fileName)));
        }
    }
}
