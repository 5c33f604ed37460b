using System.IO;
using UnityEngine;

namespace QuateVia.files
{
    /// <summary>
    /// The game's folders and files under Application.persistentDataPath, worked out at each call:
    /// common/ holds players/ID/ (the player file, and per game ID the game files and logs) and
    /// groups/; users/ID/ holds the user file and per game ID the user's game files; public/ holds
    /// what is exported. Only the game-file getters make their folder, as their callers write there.
    /// </summary>
    public class DataStorage
    {
        public static readonly DataStorage Instance = new DataStorage();

        private static DirectoryInfo Dir(DirectoryInfo parent, string name)
        {
            return new DirectoryInfo(Path.Combine(parent.FullName, name));
        }

        private static FileInfo FileIn(DirectoryInfo dir, string name, bool create)
        {
            if (create)
            {
                dir.Create();
            }
            return new FileInfo(Path.Combine(dir.FullName, name));
        }

        private static string GameID
        {
            get { return LaunchConfig.Instance.gameID.ToString(); }
        }

        public DirectoryInfo GetCommonDir()
        {
            return new DirectoryInfo(Path.Combine(Application.persistentDataPath, "common"));
        }

        public DirectoryInfo GetPlayersDir()
        {
            return Dir(GetCommonDir(), "players");
        }

        public DirectoryInfo GetPlayerDir(long playerID)
        {
            return Dir(GetPlayersDir(), playerID.ToString());
        }

        public FileInfo GetPlayerFile(long playerID)
        {
            return FileIn(GetPlayerDir(playerID), "player.proto", false);
        }

        public DirectoryInfo GetPlayerGameDir(long playerID)
        {
            return Dir(GetPlayerDir(playerID), GameID);
        }

        public FileInfo GetPlayerGameFile(long playerID, string name)
        {
            return FileIn(GetPlayerGameDir(playerID), name, true);
        }

        public DirectoryInfo GetUnsynchedLogsDir(long playerID)
        {
            return Dir(Dir(GetPlayerGameDir(playerID), "logs"), "unsynched");
        }

        public DirectoryInfo GetSynchedLogsDir(long playerID)
        {
            return Dir(Dir(GetPlayerGameDir(playerID), "logs"), "synched");
        }

        public DirectoryInfo GetUnsynchedMiniLogsDir(long playerID)
        {
            return Dir(Dir(GetPlayerGameDir(playerID), "minilogs"), "unsynched");
        }

        public DirectoryInfo GetPlayerGroupsDir()
        {
            return Dir(GetCommonDir(), "groups");
        }

        public DirectoryInfo GetUserDir(long userID)
        {
            return new DirectoryInfo(Path.Combine(Path.Combine(Application.persistentDataPath, "users"), userID.ToString()));
        }

        public FileInfo GetUserGameFile(long userID, string name)
        {
            return FileIn(Dir(GetUserDir(userID), GameID), name, true);
        }

        /// <summary>
        /// A folder of public/ (made when missing), where the user finds what the game exports.
        /// </summary>
        public DirectoryInfo GetPublicDir(string name)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(Path.Combine(Application.persistentDataPath, "public"), name));
            dir.Create();
            return dir;
        }
    }
}
