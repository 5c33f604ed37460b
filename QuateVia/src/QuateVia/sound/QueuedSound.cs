using UnityEngine;

namespace QuateVia.sound
{
    public delegate void SoundListener(QueuedSound queuedSound);

    /// <summary>
    /// A sound waiting in the sound engine's queue, then playing.
    /// </summary>
    public class QueuedSound
    {
        /// <summary>
        /// The playback of a queued sound.
        /// </summary>
        public class PlayingSound
        {
            private readonly AudioSource source;

            internal PlayingSound(AudioSource source)
            {
                this.source = source;
            }

            public bool isPlaying
            {
                get { return source.isPlaying; }
            }

            /// <summary>
            /// Seconds played.
            /// </summary>
            public float position
            {
                get { return source.time; }
            }
        }

        public AudioClip clip;
        public PlayingSound playingSound;
        internal SoundListener endListener, startListener;
        internal float delay;
        internal int priority;
    }
}
