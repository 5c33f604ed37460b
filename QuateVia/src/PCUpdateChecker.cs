/*
 * Works out which platform the game runs on, reads the server's latest_<channel>.txt descriptor to
 * learn which channel to use, then downloads that channel's info text and hands it to
 * SaveUpdateInfo on the main thread through Loom. The static lookups block their caller, polling
 * every 50 ms until the request completes. A non-200 reply yields null, a failed request is logged
 * and rethrown, and DownloadUpdateInfo logs any exception, so a failed check saves nothing.
 */
using QuateVia;
using QuateVia.files;
using QuateVia.http;
using QuateVia.updater;
using System;
using System.Threading;
using UnityEngine;

public class PCUpdateChecker : UpdaterBase
{
    public WindowsServerVersion pcUpdateInfo
    {
        get
        {
            return (WindowsServerVersion)this.updateInfo;
        }
    }

    public static string GetServerUpdateInfo(string updateServer, GamePlatform platform, long gameID, UpdateChannel updateChannel)
    {
        LatestUpdateInfo latestUpdateInfo = GetLatestUpdateInfo(updateServer, platform, gameID, updateChannel);
        if (latestUpdateInfo == null)
        {
            return null;
        }
        // The URL uses the channel the descriptor names, not the requested one, so the descriptor
        // decides which channel's info file is fetched.
        string url = GetUpdateInfoURL(updateServer, platform, gameID, latestUpdateInfo.channel);
        HTTPRequest request = new HTTPRequest("get", url);
        request.Send(60f, true);
        while (request.State != HTTPRequestState.Complete)
        {
            Thread.Sleep(50);
        }
        // A reply other than 200 counts as no update info rather than an error.
        if (request.exception == null && request.response.status != 200)
        {
            return null;
        }
        if (request.exception != null)
        {
            Debug.LogError("Error downloading latest server version info");
            throw request.exception;
        }
        return request.response.Text;
    }

    public static LatestUpdateInfo GetLatestUpdateInfo(string updateServer, GamePlatform platform, long gameID, UpdateChannel updateChannel)
    {
        // The path is /files/<platform>/<gameID>/latest_<channel>.txt on the given server, with
        // enum values formatted by name.
        string url = string.Format("http://{0}/files/{1}/{2}/latest_{3}.txt", updateServer, platform, gameID, updateChannel);
        HTTPRequest request = new HTTPRequest("get", url);
        request.Send(60f, true);
        while (request.State != HTTPRequestState.Complete)
        {
            Thread.Sleep(50);
        }
        if (request.exception == null && request.response.status != 200)
        {
            return null;
        }
        if (request.exception != null)
        {
            Debug.LogError("Error downloading latest server version info");
            throw request.exception;
        }
        return LatestUpdateInfo.Parse(request.response.Text);
    }

    public static string GetUpdateInfoURL(string updateServer, GamePlatform platform, long gameID, UpdateChannel updateChannel)
    {
        // Same folder as the latest_ descriptor, but the file is named after the channel alone.
        return string.Format("http://{0}/files/{1}/{2}/{3}.txt", updateServer, platform, gameID, updateChannel);
    }

    protected override void DownloadUpdateInfo()
    {
        try
        {
            RuntimePlatform platform = Application.platform;
            GamePlatform gamePlatform;
            // Only Windows, macOS and the Linux player are mapped; any other platform throws and
            // is caught below, so no update info is saved.
            if (platform == RuntimePlatform.WindowsEditor
                || platform == RuntimePlatform.WindowsPlayer)
            {
                gamePlatform = GamePlatform.unity_windows;
            }
            else if (platform == RuntimePlatform.OSXEditor
                || platform == RuntimePlatform.OSXPlayer)
            {
                gamePlatform = GamePlatform.unity_mac;
            }
            else if (platform == RuntimePlatform.LinuxPlayer)
            {
                gamePlatform = GamePlatform.unity_linux;
            }
            else
            {
                throw new NotImplementedException();
            }
            UpdateChannel updateChannel = LocalSettingsManager.Instance.updateChannel;
            string serverUpdateInfo = GetServerUpdateInfo(LaunchConfig.Instance.UpdateServer, gamePlatform, LaunchConfig.Instance.gameID, updateChannel);
            // SaveUpdateInfo is queued onto the main thread, so only the network fetch runs on the
            // current thread; a null result is passed on as is.
            Loom.QueueOnMainThread(delegate
            {
                SaveUpdateInfo(serverUpdateInfo);
            });
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Key=value descriptor read from the latest_ file; keys absent from the text keep their zero
    /// defaults.
    /// </summary>
    public class LatestUpdateInfo
    {
        public int versionCode;
        public GamePlatform platform;
        public UpdateChannel channel;

        public static LatestUpdateInfo Parse(string str)
        {
            LatestUpdateInfo result = new LatestUpdateInfo();
            // Splitting on '\n' leaves any '\r' at the end of each value; blank lines and lines
            // starting with // are skipped.
            string[] lines = str.Split('\n');
            foreach (string text in lines)
            {
                if (text != null && text.Trim().Length > 0 && !text.StartsWith("//"))
                {
                    // The key is everything before the first '=', so "A=b=c" gives key A and value
                    // "b=c"; a line with no '=' or one starting with '=' is logged and skipped.
                    int separatorIndex = text.IndexOf('=');
                    if (separatorIndex <= 0)
                    {
                        Debug.LogError("Invalid line: " + text);
                    }
                    else
                    {
                        string key = text.Substring(0, separatorIndex);
                        string value = text.Substring(separatorIndex + 1);
                        // Keys are compared exactly, without trimming, so "VERSION_CODE =5" is
                        // reported as an unrecognized key.
                        if (key == "VERSION_CODE")
                        {
                            // int.Parse throws FormatException on a non-numeric value, which ends
                            // the whole parse and reaches the caller.
                            result.versionCode = int.Parse(value);
                        }
                        else if (key == "PLATFORM")
                        {
                            result.platform = (GamePlatform)Enum.Parse(typeof(GamePlatform), value);
                        }
                        else if (key == "CHANNEL")
                        {
                            result.channel = (UpdateChannel)Enum.Parse(typeof(UpdateChannel), value);
                        }
                        else
                        {
                            Debug.LogError("Unrecognized key " + key + " on line " + text);
                        }
                    }
                }
            }
            return result;
        }
    }
}
