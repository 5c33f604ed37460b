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
            List<Player> unsynched = UserHandler.Instance.CurrentUser.CurrentGroup.Players.FindAll(p => p.HasUnsynchedData());
            List<byte[]> records = unsynched.ConvertAll(p => p.Serialize());
            List<long> points = unsynched.ConvertAll(p => p.LocalGraphoPoints);
            new Thread(() =>
            {
                string profiles = null;
                int sent = 0;
                using (WebClient client = new WebClient())
                {
                    try
                    {
                        profiles = client.DownloadString(url + "players");
                        for (; sent < unsynched.Count; sent++)
                        {
                            client.UploadData(url + "players/" + unsynched[sent].playerID, records[sent]);
                            client.UploadString(url + "points/" + unsynched[sent].playerID, points[sent].ToString());
                        }
                    }
                    catch (WebException)
                    {
                    }
                }
                Loom.QueueOnMainThread(() => Synchronized(profiles, unsynched.GetRange(0, sent), points));
            }).Start();
        }

        private void Synchronized(string profiles, List<Player> sent, List<long> points)
        {
            UnableToLoadPlayerProfilesFromServer = profiles == null;
            UnableToSendPlayerDataToServer = sent.Count < points.Count;
            for (int i = 0; i < sent.Count; i++)
            {
                sent[i].ServerGraphoPoints = points[i];
            }
            // Profiles not kept on this device yet join the current group.
            foreach (string line in (profiles ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Player player = new Player();
                player.Deserialize(Convert.FromBase64String(line));
                if (!PlayerHandler.GetPlayerFile(player.playerID).Exists)
                {
                    PlayerHandler.SavePlayerToDisk(player);
                    UserHandler.Instance.CurrentUser.CurrentGroup.AddPlayer(player);
                }
            }
        }
    }
}
