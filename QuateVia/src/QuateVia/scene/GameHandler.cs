using System;
using QuateVia.levels;

namespace QuateVia.scene
{
    /// <summary>
    /// What the level selection hands to the module that plays the level.
    /// </summary>
    public class GameHandler
    {
        private static GameHandler instance;

        public static GameHandler Instance
        {
            get { return instance ?? (instance = new GameHandler()); }
        }

        /// <summary>
        /// The level chosen to play; null plays the module's test level.
        /// </summary>
        public GameLevel SelectedLevel;

        /// <summary>
        /// A level card's pending action, run once when the next level starts.
        /// </summary>
        public Action ActiveLevelCardAction;
    }
}
