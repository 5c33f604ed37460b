/*
 * Holds the game's settings as static fields that are read and changed at run time. The logging
 * check compares enum order, so FullLogs includes MiniLogs.
 */
namespace QuateVia.game
{
    /// <summary>
    /// The game's settings.
    /// </summary>
    public static class GameSettings
    {
        public class PlayerCreationSettings
        {
            public SceneName playerCreationScene = SceneName.PlayerCreation;
        }

        public static bool usePCAutoUpdater = true;
        public static bool useServers = true;
        public static bool SendLogs = false;
        public static LoggingLevel loggingLevel = LoggingLevel.MiniLogs;
        public static string DefaultSoundFolder = "sound";
        public static PlayerCreationSettings PlayerCreation = new PlayerCreationSettings();

        public static bool CheckLoggingLevel(LoggingLevel level)
        {
            // With loggingLevel MiniLogs, a check for MiniLogs or None is true, and a check for
            // FullLogs is false.
            return loggingLevel >= level;
        }
    }
}
