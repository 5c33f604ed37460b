/*
 * Base for player creation forms: subclasses build the player and update the create button, while
 * this class validates the name, creates the player and moves on. The new player is kept in a
 * static property, so Start can refill the form when it opens again while that player is pending;
 * leaving the form clears it. After creation, the flow goes either to the level selector, when the
 * immigrant content language is being adjusted, or to the avatar module, which is told this form's
 * scene as its previous module.
 */
using UnityEngine;
using UnityEngine.UI;
using QuateVia.player;
using TMPro;
using QuateVia.ui;
using QuateVia.levelselector;

namespace QuateVia.playerselector
{
    public abstract class BasePlayerCreationForm : GameModule
    {

        protected abstract SceneName ModuleScene { get; }

        public static QuateVia.player.Player newPlayer { get; set; }
        /// <summary>
        /// One-shot flag: CreatePlayer clears it after using it.
        /// </summary>
        public static bool AdjustImmigrantContentLanguage { get; set; }

        [Header("BasePlayerCreationForm")]
        public InputField playerNameField;
        protected Text playerName;
        public Button createButton;
        public Toggle boyToggle;
        public Toggle girlToggle;
        public Toggle excludeFromAnalysisToggle;
        protected bool nameOK = false;

        const string dateFormat = "dd.MM.yyyy";
        
        protected abstract QuateVia.player.Player CreatePlayerData();
        public abstract void UpdateCreateButton();

        /// <summary>
        /// Pressing the Create-button calls this function
        /// </summary>
        public void CreatePlayer()
        {
            base.gameObject.SetActive(false);

            // Stored statically before the module switch so that it outlives this form.
            newPlayer = CreatePlayerData();

            if (AdjustImmigrantContentLanguage)
            {
                // Prepares content for the current player, not for newPlayer.
                BaseLevelSelector.PrepareImmigrantContent(PlayerHandler.CurrentPlayer);
                BaseLevelSelector.StartLevelSelector();
                AdjustImmigrantContentLanguage = false;
            }
            else
            { 
                QuateVia.avatar.customization.PlayerAvatarCustomization.SetPreviousModule(ModuleScene);
                Game.Instance.ActivateModule(SceneName.Avatar);
            }
        }

        protected virtual void Awake()
        {
            // Routes clicks through the CreatePlayerButton on the same object, which calls
            // CreatePlayer on its form.
            createButton.onClick.AddListener(createButton.GetComponent<CreatePlayerButton>().OnClick);
        }
        private void Start()
        {
            if (newPlayer != null)
            {
                InitializeForm(newPlayer);
            }
        }

        protected virtual void InitializeForm(Player player)
        {
            playerNameField.text = newPlayer.playerName;
            Debug.Log("Gender was " + newPlayer.gender);
            boyToggle.isOn = newPlayer.gender == Gender.boy;
            girlToggle.isOn = newPlayer.gender == Gender.girl;
            excludeFromAnalysisToggle.isOn = newPlayer.excludedFromAnalysis;
        }

        public override bool ExitModule()
        {
            // Cleared so that the form starts empty the next time it opens.
            newPlayer = null;
            gameObject.SetActive(false);
            PlayerSelector.StartPlayerSelector();
            return true;
        }

        protected bool NameOK(string name)
        {
            // A name that is too short, or already used in the current group, fails.
            if(name.Length < Player.MIN_NAME_LENGTH)
            {
                return false;
            }

            return !QuateVia.user.UserHandler.Instance.CurrentUser.CurrentGroup.ContainsPlayerName(name);
        }

        public void CleanAndValidate()
        {
            string name =  Player.CleanPlayerName(playerNameField.text);

            nameOK = NameOK(name);

            // An empty field stays black, so a blank form is not marked as an error.
            if (!nameOK && name.Length > 0)
            {
                playerName.color = Color.red;
            }
            else
            {
                playerName.color = Color.black;
            }

            // Writes the cleaned name back so the field shows the text that was validated.
            playerNameField.text = name;
            UpdateCreateButton();
        }

        private void Update()
        {
            //Player wants to get back to the player selector
            if (GInput.GetKeyDown(KeyCode.Escape) == true)
            {
                ExitModule();
            }
        }

    }

}
