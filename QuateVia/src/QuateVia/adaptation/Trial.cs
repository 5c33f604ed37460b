using System.Collections.Generic;
using System.Text;
using QuateVia.sound;

namespace QuateVia.adaptation
{
    /// <summary>
    /// One task of a level: its items, the sounds that give it, and how it has been answered.
    /// </summary>
    public class Trial
    {
        public readonly List<TrialItem> Items = new List<TrialItem>();
        private readonly List<RandomSound> instructions = new List<RandomSound>();
        /// <summary>
        /// A practice trial is not counted in the level's result; its first wrong try counts for nothing.
        /// </summary>
        public bool practiceTrial;
        public int tryCount;
        public TrialResult result;

        public TrialItem Model
        {
            get { return Items.Find(item => item.itemType == ItemType.MODEL); }
        }

        public bool HasInstructions()
        {
            return instructions.Count > 0;
        }

        public int GetInstructionCount()
        {
            return instructions.Count;
        }

        public List<RandomSound> GetInstructions()
        {
            return instructions;
        }

        public void AddSoundInstruction(RandomSound sound)
        {
            instructions.Add(sound);
        }

        public void RemoveSoundInstructions()
        {
            instructions.Clear();
        }

        /// <summary>
        /// Reads a content line: "targets | distractors", items parted by ',', '\' taking the next
        /// character as it is, '*' marking a preview item, "[name]" after an item naming its sound
        /// (else the sound is named as the item), in soundFolder. The items of the targets' part in
        /// order, joined by '|', make the model item. The instructions are the targets' sounds; the
        /// items come in random order, the model last.
        /// </summary>
        public static Trial Parse(string line, string soundFolder)
        {
            Trial trial = new Trial();
            StringBuilder text = new StringBuilder();
            List<string> model = new List<string>();
            string sound = null;
            bool preview = false, distractors = false;
            for (int i = 0; i <= line.Length; i++)
            {
                char c = i < line.Length ? line[i] : '|';
                if (c == '\\' && i + 1 < line.Length)
                {
                    text.Append(line[++i]);
                }
                else if (c == '*')
                {
                    preview = true;
                }
                else if (c == '[' && line.IndexOf(']', i) > i)
                {
                    int end = line.IndexOf(']', i);
                    sound = line.Substring(i + 1, end - i - 1);
                    i = end;
                }
                else if (c != ',' && c != '|')
                {
                    text.Append(c);
                }
                else
                {
                    string name = text.ToString().Trim();
                    if (name.Length > 0)
                    {
                        if (!distractors)
                        {
                            model.Add(name);
                        }
                        ItemType type = preview ? ItemType.PREVIEW : distractors ? ItemType.DISTRACTOR : ItemType.TARGET;
                        trial.Items.Add(new TrialItem(name, type, trial.Items.Count, soundFolder + "/" + (sound ?? name)));
                    }
                    text.Length = 0;
                    sound = null;
                    preview = false;
                    distractors |= c == '|';
                }
            }
            foreach (TrialItem item in trial.Items)
            {
                if (item.isTarget)
                {
                    trial.AddSoundInstruction(item.ItemSounds);
                }
            }
            for (int i = trial.Items.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                TrialItem swapped = trial.Items[i];
                trial.Items[i] = trial.Items[j];
                trial.Items[j] = swapped;
            }
            string modelName = string.Join("|", model.ToArray());
            trial.Items.Add(new TrialItem(modelName, ItemType.MODEL, -1, soundFolder + "/" + modelName));
            return trial;
        }
    }
}
