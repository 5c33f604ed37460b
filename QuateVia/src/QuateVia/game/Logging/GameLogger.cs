using System.Globalization;
using System.Text;
using QuateVia.player;
using UnityEngine;

namespace QuateVia.game.Logging
{
    /// <summary>
    /// Collects the full log of the level played (when the logging level keeps full logs): one line
    /// an event, "time;type;name=value;...".
    /// </summary>
    public class GameLogger
    {
        private static GameLogger current;
        private readonly StringBuilder events = new StringBuilder();

        public static GameLogger instance
        {
            get { return current ?? (current = new GameLogger()); }
        }

        public void LogTrialEvent(GameLogEventType type, params LogEventParameter[] parameters)
        {
            if (!GameSettings.CheckLoggingLevel(LoggingLevel.FullLogs))
            {
                return;
            }
            events.Append(Time.time.ToString("0.000", CultureInfo.InvariantCulture)).Append(';').Append(type);
            foreach (LogEventParameter parameter in parameters)
            {
                events.Append(';').Append(parameter.name).Append('=').Append(parameter.value);
            }
            events.Append('\n');
        }

        /// <summary>
        /// Saves the events logged so far as a level log of the player (when there is one) and
        /// starts a new log.
        /// </summary>
        public void SaveLevelLog(Player player)
        {
            if (player != null && events.Length > 0)
            {
                GameLog.Save(player.playerID, player.ResearchCode, GameLogType.Level, events.ToString());
            }
            events.Length = 0;
        }
    }
}
