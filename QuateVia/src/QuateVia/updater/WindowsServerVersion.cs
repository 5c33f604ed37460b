using System;
using Newtonsoft.Json;

namespace QuateVia.updater
{
    /// <summary>
    /// A channel's update info as the update server gives it (JSON): the update file's URL (absolute
    /// or a path on the update server), its size, MD5 checksum and version code.
    /// </summary>
    public class WindowsServerVersion
    {
        public string updateFileURL;
        public long fileSize;
        public string checksum;
        public int version;

        public static WindowsServerVersion Parse(string json)
        {
            WindowsServerVersion info = JsonConvert.DeserializeObject<WindowsServerVersion>(json);
            Uri server = new Uri("http://" + LaunchConfig.Instance.UpdateServer + "/");
            info.updateFileURL = new Uri(server, info.updateFileURL).ToString();
            return info;
        }
    }
}
