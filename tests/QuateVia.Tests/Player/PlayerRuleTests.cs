/*
 * Checks edge cases of the player files: each length of the points file and a corrupt one, players
 * that must write nothing, the order of thumbnail sources, and how an ID change treats old files
 * and an existing target folder. Tests write files directly through the PlayerTest helpers, then
 * construct Player objects to see what they load.
 */
using System.IO;
using Xunit;
using QuateVia.Analysis;
using QuateVia.avatar;
using QuateVia.files;
using QuateVia.player;

namespace QuateVia.Tests.PlayerData
{
    public class PlayerRuleTests : PlayerTest
    {
        [Fact]
        public void PointsFilesOfEachFormLoadAndABrokenOneIsReset()
        {
            // Forms of 2, 4, 6 and 8 fields always give points 7 and 5; form n adds n pairs, each
            // yielding one timestamp from its second value as ticks.
            string[] forms = { "7,5", "7,5,100,200", "7,5,100,200,300,400", "7,5,100,200,300,400,500,600" };
            for (int n = 0; n < forms.Length; n++)
            {
                File.WriteAllText(PointsFile(-1), forms[n]);
                Player player = new Player(-1);
                Assert.Equal(new long[] { 7, 5 }, new[] { player.LocalGraphoPoints, player.ServerGraphoPoints });
                Assert.Equal(n >= 1 ? 200 : 0, player.LoadedServerDataTimeStamp.Ticks);
                Assert.Equal(n >= 2 ? 400 : 0, player.LatestMinilogOnServer.Ticks);
                Assert.Equal(n >= 3 ? 600 : 0, player.LatestLogOnServer.Ticks);
            }

            // A non-numeric field resets local points to 0 and deletes the file; the next change
            // writes a fresh eight-field line.
            File.WriteAllText(PointsFile(-1), "7,x");
            Player broken = new Player(-1);
            Assert.Equal(0, broken.LocalGraphoPoints);
            Assert.False(File.Exists(PointsFile(-1)));
            broken.ChangeGraphoPointsCount(2);
            Assert.Equal("2,0,0,0,0,0,0,0", File.ReadAllText(PointsFile(-1)));
        }

        [Fact]
        public void ReadOnlyAndTestPlayersWriteNothing()
        {
            // ID 0 and a read-only player keep counts in memory but write no points file, and ID 0
            // writes no overview either.
            Player test = new Player(0);
            Player readOnly = new Player(-2) { readOnly = true };
            test.ChangeGraphoPointsCount(5);
            readOnly.ChangeGraphoPointsCount(5);
            Assert.Equal(new long[] { 5, 5 }, new[] { test.LocalGraphoPoints, readOnly.LocalGraphoPoints });
            Assert.False(File.Exists(PointsFile(0)) || File.Exists(PointsFile(-2)));

            test.UpdateProgressOverview();
            Assert.False(ProgressOverview.GetFile(0).Exists);

            // Even as the current player, a read-only player's progress is not written by the
            // saver.
            PlayerHandler.CurrentPlayer = readOnly;
            readOnly.progress.ChangeCoinCount(1);
            PlayerDataSaver.Instance.SaveToDisk();
            Assert.False(PlayerProgress.GetFile(-2).Exists);
        }

        [Fact]
        public void ThumbnailComesFromTheFileThenTheOverviewThenTheProgress()
        {
            // -1 gets a thumbnail file, an overview picture and an old picture; -2 the last two;
            // -3 only the old one. Widths 3, 4 and 5 tell them apart.
            File.WriteAllBytes(ThumbnailFile(-1), Picture(3).EncodeToPNG());
            for (long id = -1; id >= -2; id--)
            {
                ProgressOverview overview = new ProgressOverview();
                overview.picture = Picture(4);
                overview.SaveToDisk(id);
            }
            for (long id = -1; id >= -3; id--)
            {
                WriteOldPicture(id, 5);
            }

            Assert.Equal(3, new Player(-1).Thumbnail.width);
            Assert.Equal(4, new Player(-2).Thumbnail.width);
            Assert.Equal(5, new Player(-3).Thumbnail.width);
            // A second read of -2 still gives the overview picture, so the old picture did not
            // replace it.
            Assert.Equal(4, new Player(-2).Thumbnail.width);
            // With no source, Thumbnail is null, the progress object is kept rather than reloaded
            // and the flag stays set.
            Player none = new Player(-4);
            PlayerProgress progress = none.progress;
            Assert.Null(none.Thumbnail);
            Assert.Same(progress, none.progress);
            Assert.True(none.ThumbnailNeedsUpdating);
        }

        [Fact]
        public void IDChangeDeletesTheOldFilesFirstAndKeepsAnExistingNewFolder()
        {
            Player player = new Player(7);
            PlayerHandler.SavePlayerToDisk(player);
            player.SaveLocalData();
            DataStorage.Instance.GetPlayerDir(8).Create();
            player.ChangePlayerID(7, 8);

            // The player, analysis and avatar files of 7 are deleted, but its progress file
            // remains. The record under 8 has localPlayerID 0 and its own analysis and avatar
            // files.
            Assert.False(PlayerHandler.GetPlayerFile(7).Exists);
            Assert.False(AnalysisData.GetFile(7).Exists || PlayerAvatarSettings.GetFile(7).Exists);
            Assert.True(PlayerProgress.GetFile(7).Exists);
            Assert.Equal(0, PlayerHandler.LoadPlayer(8).localPlayerID);
            Assert.True(AnalysisData.GetFile(8).Exists && PlayerAvatarSettings.GetFile(8).Exists);
        }
    }
}
