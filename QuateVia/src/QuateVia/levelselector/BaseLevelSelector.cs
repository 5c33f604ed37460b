using QuateVia.player;

namespace QuateVia.levelselector
{
    /// <summary>
    /// The base of the level selector module.
    /// </summary>
    public abstract class BaseLevelSelector : GameModule
    {
        /// <summary>
        /// The content language the levels are shown in: the player's immigrant content language,
        /// or null for the phoneme language.
        /// </summary>
        public static string ContentLanguage { get; private set; }

        public static void PrepareImmigrantContent(Player player)
        {
            string language = player.ImmigrantContentLanguage;
            ContentLanguage = string.IsNullOrEmpty(language) ? null : language;
        }

        public static void StartLevelSelector()
        {
            Game.Instance.ActivateModule(SceneName.LevelSelector);
        }
    }
}
