using UnityEngine;

namespace QuateVia.sound
{
    /// <summary>
    /// The base of the sound engines.
    /// </summary>
    public abstract class BaseSoundEngine : MonoBehaviour
    {
        /// <summary>
        /// One of the sound's clips, picked at random; null when that clip is missing.
        /// </summary>
        public static AudioClip LoadClip(RandomSound sound)
        {
            return Resources.Load<AudioClip>(sound.sounds[Random.Range(0, sound.sounds.Length)]);
        }
    }
}
