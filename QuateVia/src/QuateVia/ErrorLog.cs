using QuateVia.game;
using UnityEngine;

namespace QuateVia
{
    /// <summary>
    /// The game's log of notable events, written as the logging level allows
    /// </summary>
    public static class ErrorLog
    {
        public static void LogInfo(string message)
        {
            if (GameSettings.CheckLoggingLevel(LoggingLevel.FullLogs))
            {
                Debug.Log(message);
            }
        }
    }
}
