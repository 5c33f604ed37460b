using System;
using UnityEngine;

namespace QuateVia
{
    /// <summary>
    /// The game's launch settings, read from the resource "LaunchConfig": one "key=value" a line.
    /// </summary>
    public class LaunchConfig
    {
        private static LaunchConfig instance;

        public long gameID;
        public string UpdateServer;
        /// <summary>
        /// Address of the game server, null when the game uses none.
        /// </summary>
        public string GameServerSettings;
        /// <summary>
        /// Address of the log server, null when the game uses none.
        /// </summary>
        public string LogServerSettings;

        public static LaunchConfig Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Load(Resources.Load<TextAsset>("LaunchConfig").text);
                }
                return instance;
            }
        }

        public static LaunchConfig Load(string text)
        {
            LaunchConfig config = new LaunchConfig();
            foreach (string line in text.Split('\n'))
            {
                int separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }
                string value = line.Substring(separator + 1).Trim();
                string address = value.Length > 0 ? value : null;
                switch (line.Substring(0, separator).Trim())
                {
                    case "gameID":
                        config.gameID = long.Parse(value);
                        break;
                    case "updateServer":
                        config.UpdateServer = address;
                        break;
                    case "gameServer":
                        config.GameServerSettings = address;
                        break;
                    case "logServer":
                        config.LogServerSettings = address;
                        break;
                }
            }
            return config;
        }
    }
}
