/*
 * Tests the updater against UpdateServer while driving the engine one frame at a time, because
 * results produced on worker threads only reach the components during frames. The tests cover
 * AutoUpdater creating a single persistent checker, and the checker fetching update info and
 * downloading a newer version. They also cover the downloader's complete, 404 and cancel outcomes,
 * the latter against a hand-written slow server. The rest check parsing of the info text, size and
 * checksum checks on downloads, and that no download starts when the server has nothing newer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using QuateVia.files;
using QuateVia.ui;
using QuateVia.updater;
using UnityEngine;
using Xunit;

namespace QuateVia.Tests.Updater
{
    public class UpdaterTests : EngineTest
    {
        // Runs frames until done, for at most ten seconds of real time (the workers need it).
        static void RunUntil(Func<bool> done)
        {
            // Checks done before each frame and sleeps 10 ms between frames. The assert fails the
            // test once ten seconds have passed without done becoming true.
            for (DateTime end = DateTime.Now.AddSeconds(10); !done(); Thread.Sleep(10))
            {
                Assert.True(DateTime.Now < end, "timed out");
                EngineHost.Frame();
            }
        }

        static PCUpdateChecker StartChecker(UpdateChannel channel)
        {
            // The channel is set before the checker is created, and one frame is run so the new
            // component starts.
            LocalSettingsManager.Instance.updateChannel = channel;
            PCUpdateChecker checker = new GameObject("Updater").AddComponent<PCUpdateChecker>();
            EngineHost.Frame();
            return checker;
        }

        static WindowsServerVersion StableUpdateInfo()
        {
            // Asks the server about platform unity_linux, current version 1 and the stable
            // channel.
            string text = PCUpdateChecker.GetServerUpdateInfo(LaunchConfig.Instance.UpdateServer, GamePlatform.unity_linux, 1, UpdateChannel.stable);
            return WindowsServerVersion.Parse(text);
        }

        [Fact]
        public void AutoUpdaterStartsTheUpdaterOnceAndDisablesItWhenDestroyed()
        {
            using (new UpdateServer())
            {
                LocalSettingsManager.Instance.updateChannel = UpdateChannel.beta;
                GameObject sceneObject = new GameObject("AutoUpdater");
                sceneObject.AddComponent<AutoUpdater>();
                // A second AutoUpdater checks that only one checker is created: the Assert.Single
                // below.
                new GameObject("AutoUpdater").AddComponent<AutoUpdater>();
                EngineHost.Frame();
                // The checker is expected as a child named "Updater" of Game.PersistentObject, and
                // it must be the static instance.
                PCUpdateChecker checker = Game.PersistentObject.transform.Find("Updater").GetComponent<PCUpdateChecker>();
                Assert.Same(checker, PCUpdateChecker.instance);
                Assert.Single(UnityEngine.Object.FindObjectsOfType<PCUpdateChecker>());
                RunUntil(() => checker.updateInfo != null);
                // Destroying just the first AutoUpdater is expected to disable the shared checker.
                UnityEngine.Object.Destroy(sceneObject);
                EngineHost.Frame();
                Assert.False(checker.enabled);
            }
        }

        [Fact]
        public void CheckHandsTheUpdateInfoToTheMainThreadAndDownloadsANewerVersion()
        {
            using (new UpdateServer())
            {
                PCUpdateChecker checker = StartChecker(UpdateChannel.stable);
                // No frame runs during this 500 ms sleep, so updateInfo stays null even if the
                // worker has already finished.
                Thread.Sleep(500);
                Assert.Null(checker.updateInfo);
                RunUntil(() => checker.downloadResult != null);
                WindowsServerVersion info = checker.pcUpdateInfo;
                // Stable reports version 3, which is newer than the 1 the checker reports, so a
                // download follows.
                Assert.Equal(3, info.version);
                Assert.Equal("http://" + LaunchConfig.Instance.UpdateServer + "/files/unity_linux/1/QuateVia_3.dat", info.updateFileURL);
                Assert.Equal(ProcessDoneResult.COMPLETE, checker.downloadResult);
                // The downloaded file's length must equal the size the server announced.
                Assert.Equal(info.fileSize, new FileInfo(Path.Combine(dataPath, "QuateVia_3.dat")).Length);
            }
        }

        [Fact]
        public void DownloaderFetchesTheUpdaterFilesReportsErrorsAndCancels()
        {
            using (new UpdateServer())
            {
                Loom.Initialize();
                List<ProcessDoneResult> results = new List<ProcessDoneResult>();
                WindowsServerVersion info = StableUpdateInfo();
                PCUpdateDownloader downloader = new PCUpdateDownloader(info);
                downloader.downloadFinishedEvent += (result, files) => results.Add(result);
                downloader.DownloadUpdateInThread(new FileInfo(Path.Combine(dataPath, "update")));
                RunUntil(() => results.Count == 1);
                Assert.Equal(ProcessDoneResult.COMPLETE, results[0]);
                Assert.Equal("Downloading updater files", downloader.downloadProgress.sliderText);
                Assert.True(File.Exists(Path.Combine(WindowsUpdaterEXE.UpdaterFolder, "Updater.exe")));
                Assert.True(File.Exists(Path.Combine(WindowsUpdaterEXE.UpdaterFolder, "FileCopyAdmin.exe")));

                // Appending ".missing" points at a file the server lacks. The result is ERROR and
                // a dialog that starts with "Error: " and mentions 404.
                info.updateFileURL += ".missing";
                downloader = new PCUpdateDownloader(info);
                downloader.downloadFinishedEvent += (result, files) => results.Add(result);
                downloader.DownloadUpdateInThread(new FileInfo(Path.Combine(dataPath, "missing")));
                RunUntil(() => results.Count == 2);
                Assert.Equal(ProcessDoneResult.ERROR, results[1]);
                Assert.Contains(GUIHandler.OpenDialogs, dialog => dialog.StartsWith("Error: ") && dialog.Contains("404"));

                // A slow server: 100 KB, 1 KB each 50 ms; the download is cancelled while under way.
                TcpListener slow = new TcpListener(IPAddress.Loopback, 0);
                slow.Start();
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        using (Socket socket = slow.AcceptSocket())
                        {
                            // The HTTP/1.0 header announces 100000 bytes. The loop then sends 100
                            // chunks of 1000 bytes, 50 ms apart, for about five seconds, so Cancel
                            // lands mid-transfer.
                            socket.Send(Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: 100000\r\n\r\n"));
                            for (int i = 0; i < 100; i++, Thread.Sleep(50))
                            {
                                socket.Send(new byte[1000]);
                            }
                        }
                    }
                    catch (SocketException)
                    {
                    }
                });
                // LocalEndpoint formats as address:port, giving a URL aimed at this listener.
                info.updateFileURL = "http://" + slow.LocalEndpoint + "/update";
                downloader = new PCUpdateDownloader(info);
                downloader.downloadFinishedEvent += (result, files) => results.Add(result);
                downloader.DownloadUpdateInThread(new FileInfo(Path.Combine(dataPath, "canceled")));
                RunUntil(() => downloader.downloadProgress.downloadedSize > 0);
                downloader.Cancel();
                // IsRunning is already false right after Cancel. The CANCEL result reaches the
                // list only on a later frame.
                Assert.False(downloader.IsRunning());
                RunUntil(() => results.Count == 3);
                Assert.Equal(ProcessDoneResult.CANCEL, results[2]);
                Assert.Contains("Canceled: Update canceled", GUIHandler.OpenDialogs);
                slow.Stop();
            }
        }

        [Fact]
        public void ParseSkipsCommentsAndLogsBadLinesAndUnknownKeys()
        {
            List<string> errors = new List<string>();
            // Collects Error-level log messages from any thread, in order.
            Application.logMessageReceivedThreaded += (message, stack, type) =>
            {
                if (type == LogType.Error)
                {
                    errors.Add(message);
                }
            };
            PCUpdateChecker.LatestUpdateInfo info = PCUpdateChecker.LatestUpdateInfo.Parse(
                "// VERSION_CODE=9\nVERSION_CODE=4\nPLATFORM=unity_mac\n\nno separator\nSIZE=12\nCHANNEL=beta\n");
            Assert.Equal(4, info.versionCode);
            Assert.Equal(GamePlatform.unity_mac, info.platform);
            Assert.Equal(UpdateChannel.beta, info.channel);
            Assert.Equal(new[] { "Invalid line: no separator", "Unrecognized key SIZE on line SIZE=12" }, errors);
        }

        [Fact]
        public void WrongSizeOrChecksumFailsTheDownload()
        {
            using (new UpdateServer())
            {
                WindowsServerVersion info = StableUpdateInfo();
                List<long> progress = new List<long>();
                // The expected checksum gets "00" as its first two characters while the size stays
                // correct.
                FileDownload download = new FileDownload
                {
                    downloadInfo = new FileListEntry(info.updateFileURL, info.fileSize, "00" + info.checksum.Substring(2)),
                    destinationFilePath = Path.Combine(dataPath, "update")
                };
                // Progress is recorded as a percentage, done * 100 / total.
                IOException error = Assert.Throws<IOException>(() => new FileDownloader().DownloadFile((done, total) => progress.Add(done * 100 / total), download));
                Assert.Contains("checksum", error.Message);
                // The last progress value is 100, so the whole file is read before the checksum
                // mismatch raises.
                Assert.Equal(100, progress.Last());
                // A size one larger than the real one must also fail. This call passes null as the
                // progress callback.
                download.downloadInfo = new FileListEntry(info.updateFileURL, info.fileSize + 1, info.checksum);
                Assert.Throws<IOException>(() => new FileDownloader().DownloadFile(null, download));
            }
        }

        [Fact]
        public void NoDownloadWithoutANewerVersionOnTheServer()
        {
            using (new UpdateServer())
            {
                PCUpdateChecker checker = StartChecker(UpdateChannel.beta);
                RunUntil(() => checker.updateInfo != null);
                Assert.Equal(1, checker.pcUpdateInfo.version);
                Assert.Null(checker.downloader);
                // Version 9 is above what the server offers for stable, so the lookup returns
                // null.
                Assert.Null(PCUpdateChecker.GetServerUpdateInfo(LaunchConfig.Instance.UpdateServer, GamePlatform.unity_linux, 9, UpdateChannel.stable));
            }
        }
    }
}
