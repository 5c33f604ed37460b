/*
 * Runs an update download on a worker thread: FileDownloader fetches the file described by a
 * WindowsServerVersion, WindowsUpdaterEXE then fetches its helper files, and the outcome is raised
 * through downloadFinishedEvent on the main thread via Loom. Progress goes into the public
 * downloadProgress object while the worker runs. Expected order: construct with the update info,
 * subscribe to the event, call DownloadUpdateInThread, and optionally Cancel.
 */
using QuateVia.files;
using QuateVia.game;
using QuateVia.http;
using QuateVia.ui;
using System;
using System.IO;
using System.Threading;
using UnityEngine;


namespace QuateVia.updater
{
    public class PCUpdateDownloader
    {
        private const string FILE_COPIER_URL = "http://downloads.example/files/unity_windows/Updater.exe";
        private const string FILE_COPIER_ADMIN_URL = "http://downloads.example/files/unity_windows/FileCopyAdmin.exe";

        private const string UPDATE_THREAD_NAME = "GGUpdaterThread";

        public delegate void DownloadFinishedDelegate(ProcessDoneResult result, params FileInfo[] downloadedFiles);

        public event DownloadFinishedDelegate downloadFinishedEvent;

        /// <summary>
        /// Written by the worker and read by others while it runs; sliderText names the current
        /// phase.
        /// </summary>
        public DownloadProgress downloadProgress = new DownloadProgress(null, null, 0f, 0L, 0L);

        private WindowsServerVersion updateInfo;

        private FileDownloader fileDownloader;

        private Thread updaterThread;

        private DownloadProgressListener downloadProgressListener;

        public PCUpdateDownloader(WindowsServerVersion windowsUpdateInfo)
        {
            this.updateInfo = windowsUpdateInfo;
            downloadProgressListener = DownloadProgressUpdate;
        }

        public bool IsRunning()
        {
            // False before any download, after a successful one (the worker clears the field), and
            // once the thread has ended.
            return updaterThread != null && updaterThread.IsAlive;
        }

        private void DownloadProgressUpdate(long downloadedBytes, long totalBytes)
        {
            downloadProgress.downloadedSize = downloadedBytes;
            downloadProgress.totalSize = totalBytes;
            // Fraction of bytes done, e.g. 25 of 100 gives 0.25; a total of 0 gives NaN or
            // infinity, since this is float division.
            downloadProgress.progress = (float)downloadedBytes / totalBytes;
        }

        public void DownloadUpdateInThread(FileInfo downloadFile)
        {

            if (updateInfo == null)
            {
                Debug.LogWarning ("updateInfo is null, this probably shouldn't happen?");
                return;
            }

            Debug.Log ("Downloading " + updateInfo.updateFileURL);
            this.downloadProgress.sliderText = "Downloading update";
            this.fileDownloader = new FileDownloader ();
            FileDownload fd = new FileDownload {
                downloadInfo = new FileListEntry (updateInfo.updateFileURL, updateInfo.fileSize, updateInfo.checksum),
                destinationFilePath = downloadFile.FullName
            };
            // Loom is initialized on the calling thread before the worker starts, since the worker
            // later queues the finish callback through it.
            Loom.Initialize();
            updaterThread = new Thread(delegate ()
            {
                try
                {
                    // Download the update
                    FileInfo file = fileDownloader.DownloadFile(this.downloadProgressListener, fd);

                    Debug.Log ("Update file downloaded");
                    downloadProgress.sliderText = "Downloading updater files";
                    // Counters are reset so the updater-file phase starts from zero, and they stay
                    // there because DownloadUpdaterFiles gets no progress listener.
                    downloadProgress.totalSize = 0;
                    downloadProgress.downloadedSize = 0;
                    downloadProgress.progress = 0f;
                    WindowsUpdaterEXE.DownloadUpdaterFiles ();
                    Debug.Log("Updater files downloaded");
                    
                    // Cleared before the event is queued, so IsRunning already reports false when
                    // listeners run.
                    updaterThread = null;
                    OnDownloadFinished(ProcessDoneResult.COMPLETE, file);
                }
                catch (OperationCanceledException)
                {
                    Debug.Log ("Update canceled");
                    OnDownloadFinished(ProcessDoneResult.CANCEL);
                    GUIHandler.ShowMessageDialog("Canceled", "Update canceled", DialogType.OK);
                }
                catch (Exception e)
                {
                    Debug.LogException (e);
                    OnDownloadFinished (ProcessDoneResult.ERROR);
                    GUIHandler.ShowMessageDialog ("Error", e.Message, DialogType.OK);
                }
    
            });

            updaterThread.Name = UPDATE_THREAD_NAME;

            updaterThread.Start();
        }

        private void OnDownloadFinished(ProcessDoneResult processDoneResult, params FileInfo[] downloadedFiles)
        {
            // Handlers run on the main thread; with no subscribers nothing is queued. On CANCEL
            // and ERROR the file array is empty.
            if (downloadFinishedEvent != null)
            {
                Loom.QueueOnMainThread(() =>
                {
                    downloadFinishedEvent(processDoneResult, downloadedFiles);
                });

            }
        }

        internal void Cancel()
        {
            if (updaterThread != null && updaterThread.IsAlive)
            {
                // Aborting raises ThreadAbortException in the worker; clearing the field lets
                // IsRunning report false right away.
                updaterThread.Abort();
                updaterThread = null;
            }
        }
    }

    public class DownloadProgress : ProgressUpdate
    {
        public long totalSize;
        public long downloadedSize;

        /// <summary>
        /// Sizes are in bytes, as written by DownloadProgressUpdate; the parameter order puts
        /// totalSize before downloadedSize.
        /// </summary>
        public DownloadProgress(string title, string message, float progress, long totalSize, long downloadedSize) : base(title, message, progress, false, true)
		{
			this.totalSize = totalSize;
			this.downloadedSize = downloadedSize;
		}
    }
}
