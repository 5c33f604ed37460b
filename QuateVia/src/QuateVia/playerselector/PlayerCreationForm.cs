/*
 * Builds a player through PlayerHandler.CreatePlayer from the name field and gender and analysis
 * toggles. Awake wires the field and both toggles so each edit re-evaluates the create button.
 */
using QuateVia.player;

namespace QuateVia.playerselector
{
    /// <summary>
    /// The plain player creation form: a name field, boy and girl toggles and the analysis toggle.
    /// </summary>
    public class PlayerCreationForm : BasePlayerCreationForm
    {
        protected override SceneName ModuleScene
        {
            get { return SceneName.PlayerCreation; }
        }

        protected override void Awake()
        {
            base.Awake();
            playerName = playerNameField.textComponent;
            playerNameField.characterLimit = Player.MAX_NAME_LENGTH;
            playerNameField.onEndEdit.AddListener(text => CleanAndValidate());
            boyToggle.onValueChanged.AddListener(on => UpdateCreateButton());
            girlToggle.onValueChanged.AddListener(on => UpdateCreateButton());
            // Sets the button's state before any input arrives.
            UpdateCreateButton();
        }

        protected override Player CreatePlayerData()
        {
            // Girl is taken whenever the boy toggle is off, which the button's check allows only
            // when the girl toggle is on.
            Gender gender = boyToggle.isOn ? Gender.boy : Gender.girl;
            // The name is cleaned again here, independent of what editing left in the field.
            return PlayerHandler.CreatePlayer(Player.CleanPlayerName(playerNameField.text), gender, excludeFromAnalysisToggle.isOn);
        }

        public override void UpdateCreateButton()
        {
            createButton.interactable = nameOK && (boyToggle.isOn || girlToggle.isOn);
        }
    }
}
