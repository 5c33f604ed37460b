namespace QuateVia
{
    /// <summary>
    /// The settings of this installation (not of a player): the update channel it follows.
    /// </summary>
    public class LocalSettingsManager
    {
        private static LocalSettingsManager instance;

        public UpdateChannel updateChannel = UpdateChannel.stable;

        public static LocalSettingsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LocalSettingsManager();
                }
                return instance;
            }
        }
    }
}
