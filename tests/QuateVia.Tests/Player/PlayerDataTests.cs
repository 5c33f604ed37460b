/*
 * Exercises the player record and the files kept beside it: saving and reloading a record, the
 * points file, local progress data and the progress overview, moving an old picture into a
 * thumbnail file, moving all data when a player's ID changes, the checks behind HasUnsynchedData,
 * and the saver that writes progress on application events. Each test builds players through
 * Player or PlayerHandler. It then reads them back either through the same API or straight from
 * the files, using the PointsFile, ThumbnailFile and WriteOldPicture helpers of the PlayerTest
 * base. Several tests change shared settings in LaunchConfig.Instance and GameSettings before
 * asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using QuateVia.Analysis;
using QuateVia.avatar;
using QuateVia.files;
using QuateVia.game;
using QuateVia.game.Logging;
using QuateVia.GraphoTools.serialization;
using QuateVia.player;
using QuateVia.Protobuf.Logging;
using QuateVia.Protobuf.Player;
using QuateVia.user;

namespace QuateVia.Tests.PlayerData
{
    public class PlayerDataTests : PlayerTest
    {
        [Fact]
        public void RecordIsSavedAndReadBack()
        {
            // ID -5 goes through the player file and back, and the gender read back shows that
            // field survives the trip.
            Player player = new Player(-5) { playerName = "Ann", gender = Gender.girl, ResearchCode = "R1" };
            PlayerHandler.SavePlayerToDisk(player);
            Player loaded = PlayerHandler.LoadPlayer(-5);
            Assert.Equal(Gender.girl, loaded.gender);
            // Equals ignores the graphopoints count, so changing it keeps the records equal, while
            // a different ResearchCode makes them differ.
            loaded.ChangeGraphoPointsCount(3);
            Assert.True(player.Equals(loaded));
            loaded.ResearchCode = "R2";
            Assert.False(player.Equals(loaded));

            PlayerHandler.SavePlayerToDisk(new Player(-6));
            // A player saved without a name loads with the <UNKNOWN> placeholder.
            Assert.Equal("<UNKNOWN>", PlayerHandler.LoadPlayer(-6).playerName);
            // Deserializing zero bytes throws rather than yielding an empty player.
            Assert.Throws<Exception>(() => new Player().Deserialize(new byte[0]));

            // CleanPlayerName is private and static, so it is reached by reflection and invoked
            // with a null target.
            MethodInfo clean = typeof(Player).GetMethod("CleanPlayerName", BindingFlags.Static | BindingFlags.NonPublic);
            // In the expected result the outer whitespace is trimmed, the spaces and tab between
            // words become one space, and the angle brackets, emoji and slash are dropped, leaving
            // Ann b.
            Assert.Equal("Ann b", clean.Invoke(null, new object[] { "  Ann \t <b>\U0001F600/ " }));
        }

        [Fact]
        public void ChangesEarnPointsKeptInThePointsFile()
        {
            Player player = PlayerHandler.CreatePlayer("Ann", Gender.girl, false);
            player.progress.ChangeCoinCount(3);
            player.avatarColors.UnlockClothesColor("red");
            player.avatarColors.UnlockClothesColor("red");
            player.analysisData.AddLevelTime(500);
            player.playedLevels.AddResult("L1", new ProtoPlayedLevelResult(3, 1, 0), true);
            player.ServerGraphoPoints = 4;

            // The fields are local points, server points, then three more pairs whose second
            // values PlayerRuleTests reads as timestamp ticks. The coin change, colour unlocks,
            // level time and level result raise local points to 12, the 4 comes from
            // ServerGraphoPoints, and no explicit save call was needed.
            Assert.Equal("12,4,0,0,0,0,0,0", File.ReadAllText(PointsFile(player.playerID)));
            // A fresh load reads the same 12 from that file.
            Assert.Equal(12, PlayerHandler.LoadPlayer(player.playerID).LocalGraphoPoints);
        }

        [Fact]
        public void LocalDataLoadsAndTheOverviewIsWritten()
        {
            Player player = PlayerHandler.CreatePlayer("Ann", Gender.girl, false);
            long id = player.playerID;
            DateTime downloaded = new DateTime(2021, 5, 1);
            player.progress.ChangeCoinCount(7);
            player.analysisData.AddLevelTime(1500);
            player.analysisData.AddGameTime(2000);
            player.LoadedServerDataTimeStamp = downloaded;
            player.SaveLocalData();
            // The avatar settings file is removed so the test can see LoadLocalData write it
            // again.
            File.Delete(PlayerAvatarSettings.GetFile(id).FullName);

            Player loaded = PlayerHandler.LoadPlayer(id);
            loaded.LoadLocalData();
            Assert.Equal(7, loaded.progress.coinCount);
            Assert.True(PlayerAvatarSettings.GetFile(id).Exists);
            ProgressOverview overview = new ProgressOverview();
            overview.LoadFromDisk(id);
            // The overview on disk holds the game time as totalPlayTime and the level time as
            // totalLevelTime, stamped with the server download time.
            Assert.Equal(new long[] { 2000, 1500 }, new[] { overview.totalPlayTime, overview.totalLevelTime });
            Assert.Equal(downloaded, overview.timeStamp);

            loaded.playedLevels.AddResult("L1", new ProtoPlayedLevelResult(1, 0, 0), true);
            // After a new level result, UpdateProgressOverview replaces that stamp with the
            // progress's last played time.
            loaded.UpdateProgressOverview();
            overview.LoadFromDisk(id);
            Assert.Equal(loaded.progress.lastPlayedTimeStamp, overview.timeStamp);
            Assert.NotEqual(downloaded, overview.timeStamp);
        }

        [Fact]
        public void OldPictureMovesIntoTheThumbnailFile()
        {
            WriteOldPicture(-1, 5);
            Player player = new Player(-1);
            // The flag is set before any Thumbnail read; the first read moves the old 5-pixel
            // picture out of the progress data.
            Assert.True(player.ThumbnailNeedsUpdating);
            Assert.Equal(5, player.Thumbnail.width);
            // A second player with the same ID gets the same picture, and the thumbnail file is
            // then on disk.
            Assert.Equal(5, new Player(-1).Thumbnail.width);
            Assert.True(File.Exists(ThumbnailFile(-1)));
            // After the move the old picture data is gone and the flag is off; any points change
            // sets it again.
            Assert.Null(player.progress.GetOldPictureData());
            Assert.False(player.ThumbnailNeedsUpdating);
            player.ChangeGraphoPointsCount(1);
            Assert.True(player.ThumbnailNeedsUpdating);
        }

        [Fact]
        public void ChangePlayerIDMovesEverythingToTheNewID()
        {
            Player player = PlayerHandler.CreatePlayer("Ann", Gender.girl, false);
            FileInfo log = GameLog.Save(-1, "R1", GameLogType.Level, "event");
            player.miniLogs.AddMiniLog(new ProtoMiniLog { levelName = "L1" });
            // Moves ID -1 to 42 and the research code from R1 to R2.
            player.ChangePlayerID(-1, 42, "R1", "R2");

            // The old folder is gone, and the record under 42 keeps -1 as localPlayerID. The
            // unsynched log is rewritten with a 42;R2 header line, the mini-log archive carries
            // 42, and the current user's group lists the player under 42.
            Assert.False(DataStorage.Instance.GetPlayerDir(-1).Exists);
            Assert.Equal(-1, PlayerHandler.LoadPlayer(42).localPlayerID);
            Assert.True(AnalysisData.GetFile(42).Exists);
            Assert.Equal("42;R2\nevent", File.ReadAllText(Path.Combine(DataStorage.Instance.GetUnsynchedLogsDir(42).FullName, log.Name)));
            HashSet<FileInfo> miniLogs = new HashSet<FileInfo>();
            player.miniLogs.GetUnsynchedMiniLogFiles(miniLogs);
            Assert.Equal(42, ProtoSerializer.DeserializeProtoObject<ProtoMiniLogArchive>(File.ReadAllBytes(miniLogs.Single().FullName)).playerID);
            Assert.Equal(42, UserHandler.Instance.CurrentUser.CurrentGroup.Players.Single().playerID);
        }

        [Fact]
        public void UnsynchedDataIsPointsLogsOrMiniLogsAsTheSettingsAllow()
        {
            // With no game server configured, a points difference alone does not count as
            // unsynched.
            LaunchConfig.Instance.GameServerSettings = null;
            LaunchConfig.Instance.LogServerSettings = "127.0.0.1:9";
            GameSettings.SendLogs = true;
            Player player = PlayerHandler.CreatePlayer("Ann", Gender.girl, false);
            player.ChangeGraphoPointsCount(3);
            Assert.False(player.HasUnsynchedData());
            LaunchConfig.Instance.GameServerSettings = "127.0.0.1:9";
            // Once a game server is set, local 3 against server 0 counts, and equal values clear
            // it.
            Assert.True(player.HasUnsynchedData());
            player.ServerGraphoPoints = 3;
            Assert.False(player.HasUnsynchedData());

            GameLog.Save(player.playerID, null, GameLogType.Session, "event");
            // A pending session log counts at the FullLogs level but not at MiniLogs.
            GameSettings.loggingLevel = LoggingLevel.MiniLogs;
            Assert.False(player.HasUnsynchedData());
            GameSettings.loggingLevel = LoggingLevel.FullLogs;
            Assert.True(player.HasUnsynchedData());

            // With the logs folder removed, a pending mini log counts while SendLogs is on and
            // stops counting once it is off.
            DataStorage.Instance.GetUnsynchedLogsDir(player.playerID).Delete(true);
            player.miniLogs.AddMiniLog(new ProtoMiniLog { levelName = "L1" });
            Assert.True(player.HasUnsynchedData());
            GameSettings.SendLogs = false;
            Assert.False(player.HasUnsynchedData());
        }

        [Fact]
        public void SaverWritesChangesWhenTheApplicationPausesLosesFocusOrQuits()
        {
            Player player = PlayerHandler.CreatePlayer("Ann", Gender.girl, false);
            // Reads the coin count from the progress file, so it sees only what the saver has
            // written.
            Func<int> savedCoins = () => PlayerProgress.LoadFromFile(player.playerID).coinCount;
            player.progress.ChangeCoinCount(1);
            // Resuming and gaining focus write nothing; pausing, losing focus and quitting each
            // write the pending change.
            EngineHost.SendApplicationPause(false);
            EngineHost.SendApplicationFocus(true);
            Assert.Equal(0, savedCoins());
            EngineHost.SendApplicationPause(true);
            Assert.Equal(1, savedCoins());
            player.progress.ChangeCoinCount(1);
            EngineHost.SendApplicationFocus(false);
            Assert.Equal(2, savedCoins());
            player.progress.ChangeCoinCount(1);
            EngineHost.Quit();
            Assert.Equal(3, savedCoins());

            Player bob = PlayerHandler.CreatePlayer("Bob", Gender.boy, false);
            // With another player current, a pause still writes Bob's change.
            PlayerHandler.CurrentPlayer = player;
            bob.progress.ChangeCoinCount(4);
            EngineHost.SendApplicationPause(true);
            Assert.Equal(4, PlayerProgress.LoadFromFile(bob.playerID).coinCount);
        }
    }
}
