/*
 * Drives the player manager screen with real Unity objects. Players are created on disk, and the
 * manager, four sort headers and a row prefab are wired on a canvas. Frames then run through
 * EngineHost before the row texts, sort order, archive file and export zip are checked. MakePlayer
 * fixes the dates and play time the rows show, each test creates its players before OpenManager
 * builds the list, and Rows and Names read the rows back in display order.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using QuateVia.files;
using QuateVia.player;
using QuateVia.ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace QuateVia.Tests.Screens
{
    public class PlayerManagerTests : ScreenTest
    {
        PlayerManager manager;
        /// <summary>
        /// Header i sorts by field i: 0 name, 1 play time, 2 created date, 3 last played date, as
        /// the sort test's expected orders show.
        /// </summary>
        PlayerManagerSort[] headers = new PlayerManagerSort[4];

        public PlayerManagerTests()
        {
            StartGame(() => { });
        }

        static Player MakePlayer(string name, long playTime, int createdDay, int lastPlayedDay)
        {
            Player player = PlayerHandler.CreatePlayer(name, Gender.girl, false);
            // Noon on a March day; the row shows it as dd.MM.yyyy, so day 5 gives 05.03.2021.
            player.createdTimeStamp = new DateTime(2021, 3, createdDay, 12, 0, 0);
            player.LoadLocalProgressOverview();
            player.progressOverview.totalPlayTime = playTime;
            // Day 0 stores DateTime(0), which the row shows as an empty last played text.
            player.progressOverview.timeStamp = lastPlayedDay == 0 ? new DateTime(0) : new DateTime(2021, 4, lastPlayedDay, 12, 0, 0);
            return player;
        }

        void OpenManager()
        {
            Canvas canvas = Ui<Canvas>(null);
            // The canvas stays inactive while fields are wired, so Unity runs the components'
            // start-up callbacks only after activation and the following frame.
            canvas.gameObject.SetActive(false);
            manager = Ui<PlayerManager>(canvas);
            for (int i = 0; i < 4; i++)
            {
                PlayerManagerSort header = headers[i] = Ui<PlayerManagerSort>(canvas);
                header.SortField = i;
                // Only the name header starts ascending; the others start descending.
                header.defaultSortDirection = i == 0 ? 1 : -1;
                header.manager = manager;
            }
            manager.firstSort = headers[0];
            PlayerManagerElement row = Ui<PlayerManagerElement>(null);
            row.gameObject.AddComponent<Image>();
            row.gameObject.AddComponent<LayoutElement>().enabled = false;
            manager.PlayerListPrefab = EngineHost.MakePrefab(row.gameObject);
            canvas.gameObject.SetActive(true);
            EngineHost.Frame();
        }

        PlayerManagerElement[] Rows()
        {
            return manager.PlayersList.GetComponentsInChildren<PlayerManagerElement>();
        }

        string Names()
        {
            return string.Join(",", Rows().Select(row => row.GetName()));
        }

        // The button glides to the other tab and goes; the archive file is rewritten.
        static string[] ClickArchiveButton(PlayerManagerElement row)
        {
            // The button is kept so that, after one second, Unity's overloaded bool test can show
            // it was destroyed.
            GameObject button = row.archiveButton;
            row.ArchivePlayerButtonClicked();
            EngineHost.Run(1f);
            Assert.False(button);
            return File.ReadAllLines(DataStorage.Instance.GetUserGameFile(0, "ArchivedPlayers").FullName);
        }

        [Fact]
        public void RowsShowThePlayersAndArchivingMovesThemToTheOtherTab()
        {
            LaunchConfig.Instance.gameID = GameID.Karaikki;
            Ekapeli.CheatsEnabled = true;
            // 5430000 shows as 1h 30m and 90000 as 1m. Ann also has a language tag, a thumbnail
            // that turns her icon on, and no last played date.
            Player ann = MakePlayer("Ann", 5430000, 5, 0);
            ann.ImmigrantContentLanguage = "ru";
            ann.Thumbnail = new Texture2D(4, 4);
            Player bob = MakePlayer("Bob", 90000, 6, 7);
            // The archive file missing, then with a bad line and an ID twice.
            Assert.False(PlayerManager.IsArchived(3));
            File.WriteAllText(DataStorage.Instance.GetUserGameFile(0, "ArchivedPlayers").FullName, "3\nbad\n3\n");
            PlayerManager.ResetArchivedList();
            OpenManager();

            Assert.Equal(new[] { "Ann <alpha=#70>(<allcaps>ru</allcaps>) " + ann.playerID + " True 1h 30m 05.03.2021  True", "Bob " + bob.playerID + " True 1m 06.03.2021 07.04.2021 False" },
                Rows().Select(row => string.Join(" ", row.nameText.text, row.idText.text, row.idText.gameObject.activeSelf, row.playTime.text, row.createdTime.text, row.lastPlayedTime.text, row.icon.enabled)));
            // Archiving Bob rewrites the file as 3 and Bob's ID, dropping the bad line and the
            // second 3.
            Assert.Equal(new[] { "3", bob.playerID.ToString() }, ClickArchiveButton(Rows()[1]));
            manager.ShowArchivedPlayersButtonClicked();
            EngineHost.Frame();
            // The archived tab lists only Bob, and archiving him again removes his ID and leaves
            // 3.
            Assert.Equal("Bob", Names());
            Assert.Equal(new[] { "3" }, ClickArchiveButton(Rows()[0]));
        }

        [Fact]
        public void HeadersSortByEachFieldBothWaysAndClearTheOtherArrows()
        {
            MakePlayer("Bob", 1, 3, 1);
            MakePlayer("Ann", 3, 2, 3);
            MakePlayer("Cid", 2, 1, 2);
            OpenManager();
            // Ascending by each field; only the name sorts so first.
            string[] ascending = { "Ann,Bob,Cid", "Bob,Cid,Ann", "Cid,Ann,Bob", "Bob,Cid,Ann" };
            // Name is visited last, after another header was active, and its first click gives
            // ascending order while the others give descending; a second click reverses each.
            foreach (int field in new[] { 1, 2, 3, 0 })
            {
                string descending = string.Join(",", Enumerable.Reverse(ascending[field].Split(',')));
                headers[field].Clicked();
                Assert.Equal(field == 0 ? ascending[field] : descending, Names());
                // Exactly one header shows an arrow after each click.
                Assert.Single(headers, header => header.up.gameObject.activeSelf || header.down.gameObject.activeSelf);
                headers[field].Clicked();
                Assert.Equal(field == 0 ? descending : ascending[field], Names());
            }
        }

        [Fact]
        public void ExportZipsTheCommonDataIntoTheChosenFolder()
        {
            long id = PlayerHandler.CreatePlayer("Ann", Gender.girl, false).playerID;
            ProfileExporter.ExportProfiles();
            // Export opens the file browser; the test makes a usb folder, browses into it and
            // chooses it as the target.
            Directory.CreateDirectory(Path.Combine(FileBrowser.CurrentDirectory.FullName, "usb"));
            FileBrowser.Browse("usb");
            FileBrowser.Choose();
            string zip = Directory.GetFiles(FileBrowser.CurrentDirectory.FullName).Single();
            // One zip lands there, named profiles_ 1_ plus digits, and it holds the player record
            // under players/<id>/.
            Assert.Matches(@"/ExportedProfiles/usb/profiles_ 1_\d+\.zip$", zip);
            using (ZipFile file = new ZipFile(zip))
            {
                Assert.NotNull(file.GetEntry("players/" + id + "/player.proto"));
            }
            Assert.Equal("Export complete: Player profiles exported to " + zip, GUIHandler.OpenDialogs.Single());
            // With the common folder deleted, a second export and choice leaves just one dialog
            // open.
            Directory.Delete(DataStorage.Instance.GetCommonDir().FullName, true);
            ProfileExporter.ExportProfiles();
            FileBrowser.Choose();
            Assert.Single(GUIHandler.OpenDialogs);
        }
    }
}
