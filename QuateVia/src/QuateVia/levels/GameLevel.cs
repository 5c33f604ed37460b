using System.Collections.Generic;
using QuateVia.adaptation;
using QuateVia.game;

namespace QuateVia.levels
{
    /// <summary>
    /// A level: its settings and its content lines, one trial a line (see Trial.Parse).
    /// </summary>
    public class GameLevel
    {
        public class Feedback
        {
            public bool repeatSoundAfterWrong;
        }

        public class TrialSettings
        {
            public string soundFolder = GameSettings.DefaultSoundFolder;
            /// <summary>
            /// The sound played before the first trial, in soundFolder; null for none.
            /// </summary>
            public string levelInstruction;
            /// <summary>
            /// How many of the first trials are practice trials.
            /// </summary>
            public int practiceTrials;
        }

        public class Settings
        {
            public readonly TrialSettings trialSettings = new TrialSettings();
            public readonly Feedback feedback = new Feedback();
            /// <summary>
            /// The module parameters by name, as written.
            /// </summary>
            public readonly Dictionary<string, string> moduleParams = new Dictionary<string, string>();
        }

        public readonly string name;
        public readonly Settings settings = new Settings();
        public readonly List<string> contentRawData = new List<string>();

        public GameLevel(string name)
        {
            this.name = name;
        }

        public void AddContentRawData(string line)
        {
            contentRawData.Add(line);
        }

        /// <summary>
        /// Sets a setting from the level data; a key that is no setting is a module parameter.
        /// </summary>
        public void SetSetting(string key, string value)
        {
            switch (key)
            {
                case "soundFolder":
                    settings.trialSettings.soundFolder = value;
                    break;
                case "instruction":
                    settings.trialSettings.levelInstruction = value;
                    break;
                case "practiceTrials":
                    settings.trialSettings.practiceTrials = int.Parse(value);
                    break;
                case "repeatSoundAfterWrong":
                    settings.feedback.repeatSoundAfterWrong = bool.Parse(value);
                    break;
                default:
                    settings.moduleParams[key] = value;
                    break;
            }
        }

        /// <summary>
        /// New trials of the content lines, the first practiceTrials of them practice trials.
        /// </summary>
        public List<Trial> CreateTrials()
        {
            List<Trial> trials = new List<Trial>();
            foreach (string line in contentRawData)
            {
                Trial trial = Trial.Parse(line, settings.trialSettings.soundFolder);
                trial.practiceTrial = trials.Count < settings.trialSettings.practiceTrials;
                trials.Add(trial);
            }
            return trials;
        }
    }
}
