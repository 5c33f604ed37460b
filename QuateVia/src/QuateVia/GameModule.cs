using UnityEngine;

namespace QuateVia
{
    /// <summary>
    /// The base of the modules, each of which is the root of its scene.
    /// </summary>
    public abstract class GameModule : MonoBehaviour
    {
        /// <summary>
        /// The module of the current scene.
        /// </summary>
        public static GameModule FindModule()
        {
            return FindObjectOfType<GameModule>();
        }

        /// <summary>
        /// Leaves the module; false when it cannot be left.
        /// </summary>
        public virtual bool ExitModule()
        {
            return false;
        }
    }
}
