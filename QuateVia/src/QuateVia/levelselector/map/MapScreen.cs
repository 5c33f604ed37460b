using UnityEngine;

namespace QuateVia.levelselector.map
{
    /// <summary>
    /// The level selector's map module, where the player's avatar walks
    /// </summary>
    public class MapScreen : GameModule
    {
        public static MapScreen Instance { get; private set; }

        /// <summary>
        /// The player's avatar on the map; its body parts are its children named after <see cref="avatar.AvatarBodyPart"/>
        /// </summary>
        public Transform avatar;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
