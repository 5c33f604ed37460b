using System.Collections.Generic;
using QuateVia.Protobuf.Player;

namespace QuateVia.player
{
    /// <summary>
    /// The levels a player has played, with each try's result; kept in the player's progress.
    /// </summary>
    public class PlayedLevels
    {
        private readonly PlayerProgress progress;

        public long PlayerID { get; set; }

        public PlayedLevels(PlayerProgress progress, long playerID)
        {
            this.progress = progress;
            PlayerID = playerID;
        }

        /// <summary>
        /// The level's record, null when it has not been played.
        /// </summary>
        public ProtoPlayedLevel Get(string levelName)
        {
            ProtoPlayedLevel level = null;
            Dictionary<string, ProtoPlayedLevel> levels = progress.PlayedLevelsData.levels;
            if (levels != null)
            {
                levels.TryGetValue(levelName, out level);
            }
            return level;
        }

        /// <summary>
        /// Records a finished try of the level: one more try (and pass when passedOrSkipped) and
        /// its result; the progress's last played time is now and its change a LevelFinished one.
        /// </summary>
        public void AddResult(string levelName, ProtoPlayedLevelResult result, bool passedOrSkipped)
        {
            ProtoPlayedLevels data = progress.PlayedLevelsData;
            ProtoPlayedLevel level = Get(levelName);
            if (level == null)
            {
                level = new ProtoPlayedLevel { levelName = levelName };
                (data.levels ?? (data.levels = new Dictionary<string, ProtoPlayedLevel>()))[levelName] = level;
            }
            level.timesTried++;
            if (passedOrSkipped)
            {
                level.timesPassedOrSkipped++;
            }
            level.levelResults.Add(result);
            progress.LevelFinished();
        }
    }
}
