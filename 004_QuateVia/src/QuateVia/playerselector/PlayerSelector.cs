namespace QuateVia.playerselector
{
    /// <summary>
    /// The player selector module.
    /// </summary>
    public class PlayerSelector : GameModule
    {
        public bool UnableToLoadPlayerProfilesFromServer { get; private set; }
        public bool UnableToSendPlayerDataToServer { get; private set; }

        public static void StartPlayerSelector()
        {
            Game.Instance.ActivateModule(SceneName.PlayerSelector);
        }
    }
}
