/*
 * Plays one-shot effects on spare AudioSources of its own object and queued sounds one at a time
 * on a separate queueSource. The queue is ordered by priority, highest first and equal priorities
 * in arrival order. Each frame Update waits for the playing queued sound to stop, fires its end
 * listener, then counts down the head's delay and starts it, firing its start listener. Instance
 * adds the engine to the persistent object on first use.
 */
using System;
using System.Collections.Generic;
using QuateVia.game;
using UnityEngine;

namespace QuateVia.sound
{
    /// <summary>
    /// Plays effects at once and queued sounds (instructions) one after another, on the persistent object.
    /// </summary>
    public class SoundEngine : BaseSoundEngine
    {
        private static SoundEngine instance;
        /// <summary>
        /// Ordered by descending priority; the head is the next to play.
        /// </summary>
        private readonly List<QueuedSound> queue = new List<QueuedSound>();
        /// <summary>
        /// The queued sound on queueSource, null when none is playing.
        /// </summary>
        private QueuedSound playing;
        private AudioSource queueSource;

        public static SoundEngine Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = GameObjectExtensions.AddOrGetComponent<SoundEngine>(Game.PersistentObject);
                }
                return instance;
            }
        }

        public void Play(AudioClip clip, float volume = 1f, float pitch = 1f)
        {
            if (clip == null)
            {
                return;
            }
            // Skipping queueSource keeps effects from cutting off a queued sound; when every other
            // source is busy a new one is added, so sources grow to the most effects heard at
            // once.
            AudioSource source = Array.Find(GetComponents<AudioSource>(), s => s != queueSource && !s.isPlaying);
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
            }
            source.clip = clip;
            source.volume = volume;
            source.pitch = pitch;
            source.Play();
        }

        public void PlayClickEffect()
        {
            Play(LoadClip(new RandomSound(new string[] { GameSettings.DefaultSoundFolder + "/click" })));
        }

        /// <summary>
        /// Queues the clip after the queued sounds of its priority or higher; it starts when it is
        /// first and delay seconds have passed without a queued sound playing. A missing clip starts
        /// and ends at once.
        /// </summary>
        public QueuedSound QueueSound(AudioClip clip, SoundListener endListener, SoundListener startListener, float delay, int priority)
        {
            QueuedSound sound = new QueuedSound { clip = clip, endListener = endListener, startListener = startListener, delay = delay, priority = priority };
            // With priorities [5, 3, 3], a new 3 finds no lower priority and is appended, while a
            // new 4 goes in at index 1.
            int at = queue.FindIndex(queued => queued.priority < priority);
            queue.Insert(at < 0 ? queue.Count : at, sound);
            return sound;
        }

        private void Update()
        {
            if (playing != null)
            {
                if (playing.playingSound.isPlaying)
                {
                    return;
                }
                QueuedSound ended = playing;
                // Cleared before the listener runs, so a sound the listener queues can start later
                // in this same frame.
                playing = null;
                if (ended.endListener != null)
                {
                    ended.endListener(ended);
                }
            }
            // The head's delay is decremented in place, and only while nothing queued plays, so
            // the countdown carries over frames: 0.5 seconds at 60 frames per second takes about
            // 30 frames.
            if (queue.Count == 0 || (queue[0].delay -= Time.deltaTime) > 0)
            {
                return;
            }
            playing = queue[0];
            queue.RemoveAt(0);
            if (queueSource == null)
            {
                queueSource = gameObject.AddComponent<AudioSource>();
            }
            queueSource.clip = playing.clip;
            // Set before the start listener so the listener can already read the playback.
            playing.playingSound = new QueuedSound.PlayingSound(queueSource);
            if (playing.clip != null)
            {
                queueSource.Play();
            }
            if (playing.startListener != null)
            {
                playing.startListener(playing);
            }
        }
    }
}
