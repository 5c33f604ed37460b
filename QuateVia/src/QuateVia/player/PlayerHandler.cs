using System.IO;
using QuateVia.files;
using QuateVia.user;

namespace QuateVia.player
{
    /// <summary>
    /// The player who plays now, and the players' files.
    /// </summary>
    public static class PlayerHandler
    {
        private static Player currentPlayer;

        /// <summary>
        /// The player who plays now; a player set here whose data is not loaded loads it.
        /// </summary>
        public static Player CurrentPlayer
        {
            get { return currentPlayer; }
            set
            {
                currentPlayer = value;
                if (value != null && value.progress == null)
                {
                    value.LoadLocalData();
                }
            }
        }

        public static FileInfo GetPlayerFile(long playerID)
        {
            return DataStorage.Instance.GetPlayerFile(playerID);
        }

        public static void SavePlayerToDisk(Player player)
        {
            FileOperations.WriteBytes(GetPlayerFile(player.playerID), player.Serialize());
        }

        /// <summary>
        /// The player record saved under playerID, its data not loaded yet; null when there is none.
        /// </summary>
        public static Player LoadPlayer(long playerID)
        {
            FileInfo file = GetPlayerFile(playerID);
            if (!file.Exists)
            {
                return null;
            }
            Player player = new Player();
            player.Deserialize(FileOperations.ReadBytes(file));
            return player;
        }

        /// <summary>
        /// Makes a local player under a new negative ID (unregistered: the game server gives the
        /// registered IDs), saves it, adds it to the current user's group and makes it current.
        /// </summary>
        public static Player CreatePlayer(string name, Gender gender, bool excludedFromAnalysis)
        {
            long id = -1;
            DirectoryInfo playersDir = DataStorage.Instance.GetPlayersDir();
            if (playersDir.Exists)
            {
                foreach (DirectoryInfo dir in playersDir.GetDirectories())
                {
                    long used;
                    if (long.TryParse(dir.Name, out used) && used <= id)
                    {
                        id = used - 1;
                    }
                }
            }
            Player player = new Player(id);
            player.playerName = name;
            player.gender = gender;
            player.excludedFromAnalysis = excludedFromAnalysis;
            player.ResetPlayer();
            SavePlayerToDisk(player);
            player.SaveLocalData();
            UserHandler.Instance.CurrentUser.CurrentGroup.AddPlayer(player);
            CurrentPlayer = player;
            return player;
        }

        /// <summary>
        /// The loaded player whose data this is: the current player when the ID is its, else the
        /// player of the current user's current group with that ID.
        /// </summary>
        internal static Player FindPlayer(long playerID)
        {
            return currentPlayer != null && currentPlayer.playerID == playerID ? currentPlayer
                : UserHandler.Instance.CurrentUser.CurrentGroup.Players.Find(p => p.playerID == playerID);
        }
    }
}
