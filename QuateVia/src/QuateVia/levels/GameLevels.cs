using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace QuateVia.levels
{
    /// <summary>
    /// The levels of the resource "levels": a line "[name]" starts a level, "key=value" lines set
    /// its settings and module parameters, the other lines are its content; '#' starts a comment line.
    /// </summary>
    public class GameLevels
    {
        private static GameLevels instance;
        private readonly Dictionary<string, GameLevel> levels = new Dictionary<string, GameLevel>();

        public static GameLevels Instance
        {
            get { return instance ?? (instance = Load(Resources.Load<TextAsset>("levels").text)); }
        }

        public static GameLevels Load(string text)
        {
            GameLevels result = new GameLevels();
            GameLevel level = null;
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                Match setting = Regex.Match(line, @"^(\w+)=(.*)$");
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                if (line[0] == '[' && line.EndsWith("]"))
                {
                    level = new GameLevel(line.Substring(1, line.Length - 2));
                    result.levels[level.name] = level;
                }
                else if (setting.Success)
                {
                    level.SetSetting(setting.Groups[1].Value, setting.Groups[2].Value.Trim());
                }
                else
                {
                    level.AddContentRawData(line);
                }
            }
            return result;
        }

        /// <summary>
        /// The level of that name, null (with a warning when warnIfMissing) when there is none.
        /// </summary>
        public GameLevel GetLevel(string name, bool warnIfMissing)
        {
            GameLevel level;
            if (!levels.TryGetValue(name, out level) && warnIfMissing)
            {
                Debug.LogWarning("No level " + name);
            }
            return level;
        }
    }
}
