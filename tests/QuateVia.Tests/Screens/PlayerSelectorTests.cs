/*
 * Tests the player selector screen and the player creation form by building their UI in code and
 * driving them with EngineHost frames and key states. The constructor registers scene builders, so
 * a module switch to PlayerCreation runs BuildForm and a switch to Avatar creates a bare
 * PlayerAvatarCustomization. BuildSelector keeps the selector's parts in fields, and the tests
 * assert on them after StartGame. One test creates a player through the form, goes to the avatar
 * module and back, then escapes to the selector. The other runs against an UpdateServer game
 * server and checks the online user panel, the uploaded points, the logos, the link buttons and
 * escape handling.
 */
using System.IO;
using QuateVia.avatar.customization;
using QuateVia.files;
using QuateVia.GraphoTools.serialization;
using QuateVia.player;
using QuateVia.playerselector;
using QuateVia.Protobuf.User;
using QuateVia.Tests.Updater;
using QuateVia.user;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace QuateVia.Tests.Screens
{
    public class PlayerSelectorTests : ScreenTest
    {
        NewPlayerButton newPlayer;
        LoggedUserName userName;
        GameObject warning;
        Image logo, logoSprite;
        Transform links;
        /// <summary>
        /// Counts clicks on the ClickOnEsc button, through the listener BuildSelector adds to it.
        /// </summary>
        int escClicks;

        public PlayerSelectorTests()
        {
            // Registered in the constructor so the builders exist before any test opens these
            // scenes.
            EngineHost.RegisterScene(SceneName.PlayerCreation.ToString(), BuildForm);
            EngineHost.RegisterScene(SceneName.Avatar.ToString(), () => Ui<PlayerAvatarCustomization>(null));
        }

        void BuildSelector()
        {
            Canvas root = Ui<Canvas>(null);
            // The root stays inactive while parts are added, so components wake only after
            // references such as warnings and replaceImage are set.
            root.gameObject.SetActive(false);
            Ui<PlayerSelector>(root);
            newPlayer = Ui<NewPlayerButton>(root);
            userName = Ui<LoggedUserName>(root);
            userName.warnings = Ui<ConnectionWarnings>(root);
            // Tests switch this object on and off directly to see whether the connection check
            // clears it or sets it again.
            warning = userName.warnings.internetWarning;
            logo = Ui<Image>(root);
            logo.gameObject.AddComponent<LoadTitleLogo>().replaceImage = true;
            logoSprite = Ui<Image>(root);
            logoSprite.gameObject.AddComponent<LoadTitleLogoSprite>();
            links = Ui<LoadLinkButtons>(root).transform;
            Ui<ClickOnEsc>(root).button.onClick.AddListener(() => escClicks++);
            root.gameObject.SetActive(true);
        }

        static void BuildForm()
        {
            Canvas root = Ui<Canvas>(null);
            root.gameObject.SetActive(false);
            PlayerCreationForm form = Ui<PlayerCreationForm>(root);
            // Gives the input field a text component, so the name loop can check the color it
            // shows.
            form.playerNameField.textComponent = Ui<Text>(form.playerNameField);
            form.createButton.gameObject.AddComponent<CreatePlayerButton>();
            root.gameObject.SetActive(true);
        }

        static PlayerCreationForm Form()
        {
            // One frame lets the pending scene switch finish before the search; FindObjectOfType
            // returns null if no form exists yet.
            EngineHost.Frame();
            return Object.FindObjectOfType<PlayerCreationForm>();
        }

        static void PressEscape()
        {
            // The key is held for one frame and released over another, so press and release each
            // get a frame of their own.
            EngineHost.SetKey(KeyCode.Escape, true);
            EngineHost.Frame();
            EngineHost.SetKey(KeyCode.Escape, false);
            EngineHost.Frame();
        }

        [Fact]
        public void NewPlayerIsMadeInTheFormAndTheAvatarModuleReturnsToIt()
        {
            LaunchConfig.Instance.GameServerSettings = "127.0.0.1:1";
            // An existing player "Cid" is why the loop expects "cid" to be rejected even though
            // the case differs.
            PlayerHandler.CreatePlayer("Cid", Gender.boy, false);
            StartGame(BuildSelector);
            Assert.True(userName.localPanel.activeSelf && !userName.onlinePanel.activeSelf && !warning.activeInHierarchy);
            newPlayer.OnClick();
            PlayerCreationForm form = Form();
            InputField field = form.playerNameField;
            form.girlToggle.isOn = form.excludeFromAnalysisToggle.isOn = true;
            // Names at the length limits and one in the group.
            foreach (string name in new[] { "Al", "", "cid", new string('x', 70), "  Ann<> " })
            {
                field.text = name;
                field.onEndEdit.Invoke(name);
                // Worked cases: "Al" trims to 2 characters and fails; "" fails; "cid" is taken; 70
                // x's pass once the field cuts them to MAX_NAME_LENGTH; "  Ann<> " trims to 5
                // characters and passes.
                bool valid = name.Trim().Length >= 3 && name != "cid";
                Assert.Equal(valid, form.createButton.interactable);
                // Only a non-empty invalid name turns red; the empty name keeps black text
                // although the button is disabled.
                Assert.Equal(valid || name == "" ? Color.black : Color.red, field.textComponent.color);
                Assert.True(field.text.Length <= Player.MAX_NAME_LENGTH);
            }
            // The last entry is left as "Ann", without its spaces and angle brackets.
            Assert.Equal("Ann", field.text);
            form.createButton.onClick.Invoke();
            Player ann = PlayerHandler.CurrentPlayer;
            // One string checks the name, gender and analysis flag together.
            Assert.Equal("Ann girl True", ann.playerName + " " + ann.gender + " " + ann.excludedFromAnalysis);

            EngineHost.Frame();
            // Leaving the avatar module brings back the creation form with the earlier inputs
            // restored, which the next assert checks.
            GameModule.FindModule().ExitModule();
            form = Form();
            Assert.True(form.playerNameField.text == "Ann" && form.girlToggle.isOn && !form.boyToggle.isOn && form.excludeFromAnalysisToggle.isOn);
            PressEscape();
            Assert.IsType<PlayerSelector>(GameModule.FindModule());
        }

        [Fact]
        public void SelectorShowsTheUserTheWarningAndTheLogosAndClicksOnEscape()
        {
            // The server is started with the parent of this folder, so files here act as
            // server-side data for group "0".
            string kept = Path.Combine(dataPath, "server", "0");
            Directory.CreateDirectory(Path.Combine(kept, "players"));
            // A player "Bob" exists only on the server side, so seeing it in the group proves the
            // sync ran.
            File.WriteAllBytes(Path.Combine(kept, "players", "-9"), new Player(-9) { playerName = "Bob" }.Serialize());
            FileOperations.WriteBytes(User.GetFile(0), ProtoSerializer.SerializeProtoObject(new ProtoUser { userName = "Teacher", userType = 1 }));
            Player ann = PlayerHandler.CreatePlayer("Ann", Gender.girl, false);
            // The 5 points must reach the server's points file named by Ann's id.
            ann.ChangeGraphoPointsCount(5);
            using (UpdateServer server = new UpdateServer("\"" + UpdateServer.Folder + "/../game-server/game_server.py\" {0} " + Path.GetDirectoryName(kept)))
            {
                LaunchConfig.Instance.GameServerSettings = server.Address;
                StartGame(BuildSelector);
                // Switched on here so that its later inactive state shows the successful
                // connection cleared it.
                warning.SetActive(true);
                // Runs frames until the group fetched from the server holds "Bob".
                RunUntil(() => UserHandler.Instance.CurrentUser.CurrentGroup.ContainsPlayerName("Bob"));
                EngineHost.Frame();
            }
            Assert.True(userName.onlinePanel.activeSelf && !userName.localPanel.activeSelf && !warning.activeSelf);
            Assert.Equal("Teacher", userName.userName.text);
            Assert.Equal("5", File.ReadAllText(Path.Combine(kept, "points", ann.playerID.ToString())));
            Assert.Null(logo.sprite);
            Assert.NotNull(logoSprite.sprite);
            Assert.Equal(0, links.childCount);

            // Reopened with the server down and the logo and link prefabs in the resources.
            EngineHost.RegisterPrefab("TitleSprite", logoSprite.gameObject);
            EngineHost.RegisterPrefab("LinkButtons", new GameObject());
            PlayerSelector.StartPlayerSelector();
            EngineHost.Frame();
            // Cleared and then awaited again, because the connection now fails.
            warning.SetActive(false);
            RunUntil(() => warning.activeSelf);
            Assert.Same(logoSprite.sprite, logo.sprite);
            Assert.Equal(1, links.childCount);

            // While the MenuManager menu object is active, Escape does not reach the ClickOnEsc
            // button; after it is hidden, one press gives exactly one click.
            MenuManager.Instance.menu = new GameObject("Menu");
            PressEscape();
            Assert.Equal(0, escClicks);
            MenuManager.Instance.menu.SetActive(false);
            PressEscape();
            Assert.Equal(1, escClicks);
        }
    }
}
