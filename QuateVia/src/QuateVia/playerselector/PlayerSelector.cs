using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using QuateVia.game;
using QuateVia.player;
using QuateVia.user;

namespace QuateVia.playerselector
{
    /// <summary>
    /// The player selector module. When servers are used, it loads the current user's player
    /// profiles from the game server (GET users/ID/players: one base64 player record a line) and
    /// sends it the players' unsynched data (POST users/ID/players/PLAYER: the record,
    /// users/ID/points/PLAYER: the points), on a worker thread that hands the outcome back through
    /// the Loom.
    /// </summary>
    public class PlayerSelector : GameModule
    {
        public bool UnableToLoadPlayerProfilesFromServer { get; private set; }
        public bool UnableToSendPlayerDataToServer { get; private set; }

        public static void StartPlayerSelector()
        {
            Game.Instance.ActivateModule(SceneName.PlayerSelector);
        }

        private void Start()
        {
            if (!GameSettings.useServers)
            {
                return;
            }
            Loom.Initialize();
            string url = "http://" + LaunchConfig.Instance.GameServerSettings + "/users/" + UserHandler.Instance.CurrentUser.UserID + "/";
            List<Player> players = UserHandler.Instance.CurrentUser.CurrentGroup.Players;
            // The mini logs that HasUnsynchedData looks at come with the analysis data.
            players.ForEach(p => { if (p.miniLogs == null) p.LoadLocalAnalysisData(); });
            List<Player> unsynched = players.FindAll(p => p.HasUnsynchedData());
            List<byte[]> records = unsynched.ConvertAll(p => p.Serialize());
            List<long> points = unsynched.ConvertAll(p => p.LocalGraphoPoints);
            new Thread(() =>
            {
                List<byte[]> profiles = null;
                int sent = 0;
                // Any failure (no server, no address, a bad answer) counts as unable to load or send.
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        string[] lines = client.DownloadString(url + "players").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                        profiles = new List<string>(lines).ConvertAll(Convert.FromBase64String);
                        for (; sent < unsynched.Count; sent++)
                        {
                            client.UploadData(url + "players/" + unsynched[sent].playerID, records[sent]);
                            client.UploadString(url + "points/" + unsynched[sent].playerID, points[sent].ToString());
                        }
                    }
                }
                catch (Exception)
                {
                }
                Loom.QueueOnMainThread(() => Synchronized(profiles, unsynched.GetRange(0, sent), points));
            }) { IsBackground = true }.Start();
        }

        private void Synchronized(List<byte[]> profiles, List<Player> sent, List<long> points)
        {
            UnableToLoadPlayerProfilesFromServer = profiles == null;
            UnableToSendPlayerDataToServer = sent.Count < points.Count;
            for (int i = 0; i < sent.Count; i++)
            {
                sent[i].ServerGraphoPoints = points[i];
            }
            // Profiles not kept on this device yet join the current group.
            foreach (byte[] record in profiles ?? new List<byte[]>())
            {
                Player player = new Player();
                player.Deserialize(record);
                if (!PlayerHandler.GetPlayerFile(player.playerID).Exists)
                {
                    PlayerHandler.SavePlayerToDisk(player);
                    UserHandler.Instance.CurrentUser.CurrentGroup.AddPlayer(player);
                }
            }
        }
    }
}
