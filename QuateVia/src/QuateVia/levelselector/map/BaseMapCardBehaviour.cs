namespace QuateVia.levelselector.map
{
    /// <summary>
    /// Base class for cards that affect the map module or avatar
    /// </summary>
    public abstract class BaseMapCardBehaviour : BaseCardBehaviour
    {
        
        private MapScreen m_mapScreen;

        /// <summary>
        /// The map screen module
        /// </summary>
        public MapScreen MapScreenModule
        {
            get
            {
                if (m_mapScreen == null)
                {
                    // The singleton is tried first. If it is unset, a scene search is used as a
                    // fallback.
                    m_mapScreen = MapScreen.Instance;
                }

                if (m_mapScreen == null)
                {
                    m_mapScreen = FindObjectOfType<MapScreen>();
                }
                return m_mapScreen;
            }
        }

        /// <summary>
        /// Delay for the card button to appear after taking the effect, if the card's effect required
        /// the reloading of the map
        /// </summary>
        public virtual float AfterUseDelay => 0;

        /// <inheritdoc />
        public override CardCategory GetCategory()
        {
            return CardCategory.MAP;
        }
    }
}
