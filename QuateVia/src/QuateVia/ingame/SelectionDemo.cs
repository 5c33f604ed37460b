using QuateVia.adaptation;
using QuateVia.files;
using QuateVia.game;
using QuateVia.levels;
using QuateVia.sound;
using QuateVia.ui;
using UnityEngine;

namespace QuateVia.ingame
{
    /// <summary>
    /// Testing the usage of Selection Module. Don't try to use it as a real module for a real app
    /// </summary>
    public class SelectionDemo : BaseTrialGame
    {
        
        /// <inheritdoc />
        public override GameLevel GetLevelForTesting()
        {
            GameLevel result = new GameLevel("SelectionDemo");
            result.settings.trialSettings.soundFolder = GameSettings.DefaultSoundFolder;
            // Raw content in the level's own content syntax, which gives the demo something to run
            // without a level file.
            result.AddContentRawData("top[mop] | map");
            return result;
        }

        /// <inheritdoc />
        protected override void Start()
        {
            base.Start();
            // Starts the level at once after base setup, with a 0.2 s delay before the
            // instructions.
            PlayLevelInstructionsAndStartTrial(0.2f);
        }
    }
}
