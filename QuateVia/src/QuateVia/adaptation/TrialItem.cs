using System.Text.RegularExpressions;
using QuateVia.sound;

namespace QuateVia.adaptation
{
    /// <summary>
    /// One item of a trial, as its content line gives it.
    /// </summary>
    public class TrialItem
    {
        public readonly string name;
        public readonly ItemType itemType;
        /// <summary>
        /// The item's place in its content line (for the targets' part, its place in the model).
        /// </summary>
        public readonly int originalIndex;
        /// <summary>
        /// The resource path of the item's sound.
        /// </summary>
        public readonly string presetSoundName;

        public TrialItem(string name, ItemType itemType, int originalIndex, string presetSoundName)
        {
            this.name = name;
            this.itemType = itemType;
            this.originalIndex = originalIndex;
            this.presetSoundName = presetSoundName;
        }

        public string RichText
        {
            get { return name; }
        }

        /// <summary>
        /// The text without rich text tags.
        /// </summary>
        public string PlainText
        {
            get { return Regex.Replace(name, "<[^>]*>", string.Empty); }
        }

        public string loggingName
        {
            get { return PlainText; }
        }

        public bool isTarget
        {
            get { return itemType == ItemType.TARGET; }
        }

        public RandomSound ItemSounds
        {
            get { return new RandomSound(new string[] { presetSoundName }); }
        }
    }
}
