using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using QuateVia.files;
using QuateVia.player;
using QuateVia.ui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace QuateVia.Tests.Screens
{
    public class PlayerManagerTests : ScreenTest
    {
        PlayerManager manager;
        PlayerManagerSort[] headers = new PlayerManagerSort[4];

        public PlayerManagerTests()
        {
            StartGame(() => { });
        }

        static Player MakePlayer(string name, long playTime, int createdDay, int lastPlayedDay)
        {
            Player player = PlayerHandler.CreatePlayer(name, Gender.girl, false);
            player.createdTimeStamp = new DateTime(2021, 3, createdDay, 12, 0, 0);
            player.progressOverview.totalPlayTime = playTime;
            player.progressOverview.timeStamp = lastPlayedDay == 0 ? new DateTime(0) : new DateTime(2021, 4, lastPlayedDay, 12, 0, 0);
            return player;
        }

        void OpenManager()
        {
            Canvas canvas = Ui<Canvas>(null);
            GameObject root = new GameObject("PlayerManager");
            root.SetActive(false);
            manager = root.AddComponent<PlayerManager>();
            manager.mainCamera = new GameObject("Camera").AddComponent<Camera>();
            manager.archivedPlayersBackColor = Color.gray;
            manager.scrollbar = Ui<Scrollbar>(canvas);
            manager.PlayersList = Ui<RectTransform>(canvas).gameObject;
            manager.playersTab = Ui<Button>(canvas).gameObject;
            manager.playersTab.GetComponent<Button>().onClick.AddListener(manager.ShowPlayersButtonClicked);
            manager.archivedPlayersTab = Ui<Button>(canvas).gameObject;
            manager.archivedPlayersTab.GetComponent<Button>().onClick.AddListener(manager.ShowArchivedPlayersButtonClicked);
            manager.archivedPlayersTab.transform.position = new Vector3(300, 0, 0);
            for (int i = 0; i < 4; i++)
            {
                PlayerManagerSort header = headers[i] = Ui<PlayerManagerSort>(canvas);
                header.SortField = i;
                header.defaultSortDirection = i == 0 ? 1 : -1;
                header.manager = manager;
                header.up = Ui<Image>(header);
                header.down = Ui<Image>(header);
                header.gameObject.AddComponent<Button>().onClick.AddListener(header.Clicked);
            }
            manager.firstSort = headers[0];

            PlayerManagerElement row = Ui<PlayerManagerElement>(null);
            row.gameObject.AddComponent<Image>();
            row.gameObject.AddComponent<LayoutElement>().enabled = false;
            row.icon = Ui<Image>(row);
            row.inIcon = Ui<Image>(row);
            row.outIcon = Ui<Image>(row);
            row.nameText = Ui<TextMeshProUGUI>(row);
            row.idText = Ui<TextMeshProUGUI>(row);
            row.playTime = Ui<TextMeshProUGUI>(row);
            row.createdTime = Ui<TextMeshProUGUI>(row);
            row.lastPlayedTime = Ui<TextMeshProUGUI>(row);
            row.archiveButton = Ui<Button>(row).gameObject;
            manager.PlayerListPrefab = EngineHost.MakePrefab(row.gameObject);
            root.SetActive(true);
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

        static string[] ArchiveFile()
        {
            return File.ReadAllLines(DataStorage.Instance.GetUserGameFile(0, "ArchivedPlayers").FullName);
        }

        // The row's button: it glides to the other tab and goes.
        static void ClickArchiveButton(PlayerManagerElement row)
        {
            GameObject button = row.archiveButton;
            row.ArchivePlayerButtonClicked();
            Assert.False(button.GetComponent<Button>().interactable);
            EngineHost.Run(1f);
            Assert.False(button);
        }

        [Fact]
        public void RowsShowThePlayersAndArchivingMovesThemToTheOtherTab()
        {
            LaunchConfig.Instance.gameID = GameID.Karaikki;
            Ekapeli.CheatsEnabled = true;
            Player ann = MakePlayer("Ann", 5430000, 5, 0);
            ann.ImmigrantContentLanguage = "ru";
            ann.Thumbnail = new Texture2D(4, 4);
            Player bob = MakePlayer("Bob", 90000, 6, 7);
            OpenManager();

            PlayerManagerElement[] rows = Rows();
            Assert.Equal(new[] { "Ann <alpha=#70>(<allcaps>ru</allcaps>)", "Bob" }, rows.Select(row => row.nameText.text));
            Assert.Equal(new[] { ann.playerID.ToString(), bob.playerID.ToString() }, rows.Select(row => row.idText.text));
            Assert.True(rows[0].idText.gameObject.activeSelf);
            Assert.Equal(new[] { "1h 30m", "1m" }, rows.Select(row => row.playTime.text));
            Assert.Equal(new[] { "05.03.2021", "06.03.2021" }, rows.Select(row => row.createdTime.text));
            Assert.Equal(new[] { "", "07.04.2021" }, rows.Select(row => row.lastPlayedTime.text));
            Assert.Equal(new[] { true, false }, rows.Select(row => row.icon.enabled));

            ClickArchiveButton(rows[1]);
            Assert.Equal(new[] { bob.playerID.ToString() }, ArchiveFile());
            Assert.True(PlayerManager.IsArchived(bob.playerID));
            Assert.Equal("Ann", Names());

            manager.archivedPlayersTab.GetComponent<Button>().onClick.Invoke();
            EngineHost.Frame();
            PlayerManagerElement archived = Rows().Single();
            Assert.Equal("Bob", archived.GetName());
            Assert.True(archived.outIcon.gameObject.activeSelf && !archived.inIcon.gameObject.activeSelf);
            Assert.Equal(Color.gray, manager.mainCamera.backgroundColor);

            ClickArchiveButton(archived);
            Assert.Empty(ArchiveFile());
            Assert.False(PlayerManager.IsArchived(bob.playerID));
        }

        [Fact]
        public void HeadersSortByEachFieldBothWaysAndClearTheOtherArrows()
        {
            MakePlayer("Bob", 1, 3, 1);
            MakePlayer("Ann", 3, 2, 3);
            MakePlayer("Cid", 2, 1, 2);
            OpenManager();
            Assert.Equal("Ann,Bob,Cid", Names());

            // Ascending by name, play time, created and last played; only the name sorts up first.
            string[] ascending = { "Ann,Bob,Cid", "Bob,Cid,Ann", "Cid,Ann,Bob", "Bob,Cid,Ann" };
            foreach (int field in new[] { 1, 2, 3, 0 })
            {
                string reversed = string.Join(",", Enumerable.Reverse(ascending[field].Split(',')));
                PlayerManagerSort header = headers[field];
                header.GetComponent<Button>().onClick.Invoke();
                Assert.Equal(field == 0 ? ascending[field] : reversed, Names());
                Assert.All(headers.Where(other => other != header), other => Assert.False(other.up.gameObject.activeSelf || other.down.gameObject.activeSelf));
                header.GetComponent<Button>().onClick.Invoke();
                Assert.Equal(field == 0 ? reversed : ascending[field], Names());
                Assert.Equal(field == 0, header.up.gameObject.activeSelf);
            }
        }

        [Fact]
        public void ArchiveFileKeepsAnIDOnceSkipsBadLinesAndMayBeMissing()
        {
            Assert.False(PlayerManager.IsArchived(3));
            Player ann = MakePlayer("Ann", 0, 1, 0);
            File.WriteAllText(DataStorage.Instance.GetUserGameFile(0, "ArchivedPlayers").FullName, ann.playerID + "\nnot an ID\n\n" + ann.playerID + "\n3\n");
            PlayerManager.ResetArchivedList();
            Assert.True(PlayerManager.IsArchived(3));

            OpenManager();
            Assert.Empty(Rows());
            manager.archivedPlayersTab.GetComponent<Button>().onClick.Invoke();
            EngineHost.Frame();
            ClickArchiveButton(Rows().Single());
            Assert.Equal(new[] { "3" }, ArchiveFile());
        }

        [Fact]
        public void ExportZipsTheCommonDataIntoTheChosenFolder()
        {
            Player ann = PlayerHandler.CreatePlayer("Ann", Gender.girl, false);
            ProfileExporter.ExportProfiles();
            Assert.Equal(DataStorage.Instance.GetPublicDir("ExportedProfiles").FullName, FileBrowser.CurrentDirectory.FullName);
            Directory.CreateDirectory(Path.Combine(FileBrowser.CurrentDirectory.FullName, "usb"));
            FileBrowser.Browse(FileBrowser.Entries().Single().Name);
            FileBrowser.Choose();

            string zip = Directory.GetFiles(FileBrowser.CurrentDirectory.FullName).Single();
            Assert.Matches(@"/usb/profiles_ 1_\d+\.zip$", zip);
            using (ZipFile file = new ZipFile(zip))
            {
                Assert.NotNull(file.GetEntry("players/" + ann.playerID + "/player.proto"));
                Assert.NotNull(file.GetEntry("groups/Local.proto"));
            }
            Assert.Equal("Export complete: Player profiles exported to " + zip, GUIHandler.OpenDialogs.Single());

            // With no data nothing is written.
            Directory.Delete(DataStorage.Instance.GetCommonDir().FullName, true);
            ProfileExporter.ExportProfiles();
            FileBrowser.Browse("usb");
            FileBrowser.Choose();
            Assert.Single(Directory.GetFiles(FileBrowser.CurrentDirectory.FullName));
            Assert.Single(GUIHandler.OpenDialogs);
        }
    }
}
