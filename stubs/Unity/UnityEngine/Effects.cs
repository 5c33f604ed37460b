// Stands in for the engine's effect and sound records: ParticleSystem, Animation, Animator, AudioClip, AudioSource, AnimationCurve.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float startDelay, startLifetime = 5f;
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }

        ParticleSystem[] All(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play(bool withChildren = true) { foreach (var p in All(withChildren)) p.isPlaying = true; }
        public void Stop(bool withChildren = true) { foreach (var p in All(withChildren)) p.isPlaying = false; }
        public void Clear(bool withChildren = true) { foreach (var p in All(withChildren)) p.particleCount = 0; }
        /// <summary>
        /// Emitted particles stay counted until Clear in this stub; Unity's particles die when
        /// their lifetime runs out.
        /// </summary>
        public void Emit(int count) { particleCount += count; }
    }

    // Plays a clip by name until stopped; the last played name stays readable.
    public class Animation : Behaviour
    {
        public string playingClip { get; private set; }
        public string lastPlayed { get; private set; }
        public bool isPlaying => playingClip != null;
        public bool IsPlaying(string name) => playingClip == name;
        /// <summary>
        /// With no name this replays the last name played, or an empty one, and Play(name) succeeds
        /// for any name; Unity plays the default clip and returns false when a clip cannot be
        /// played.
        /// </summary>
        public bool Play() => Play(lastPlayed ?? "");
        public bool Play(string name)
        {
            playingClip = lastPlayed = name;
            return true;
        }
        public void Stop() { playingClip = null; }
    }

    // Keeps its parameters; triggers stay set until reset and read back through GetBool.
    public class Animator : Behaviour
    {
        static readonly Dictionary<string, int> hashes = new Dictionary<string, int>();
        readonly Dictionary<int, object> values = new Dictionary<int, object>();

        /// <summary>
        /// Ids are handed out 1, 2, 3 in first-use order here; Unity's StringToHash computes them
        /// from the string itself.
        /// </summary>
        public static int StringToHash(string name)
        {
            if (!hashes.TryGetValue(name, out int h)) hashes[name] = h = hashes.Count + 1;
            return h;
        }
        T Get<T>(int id) { return values.TryGetValue(id, out var v) && v is T t ? t : default; }
        public void SetTrigger(int id) { values[id] = true; }
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void ResetTrigger(int id) { values[id] = false; }
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public bool GetBool(string name) => GetBool(StringToHash(name));
    }

    public class AudioClip : Object
    {
        public int samples { get; internal set; }
        public int frequency { get; internal set; } = 44100;
        public int channels { get; internal set; } = 1;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
    }

    // Its time runs on while playing (scaled by pitch) and it stops at the clip's end unless it loops.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, time;
        public bool loop, mute, playOnAwake = true;
        [System.NonSerialized] bool playing, paused;
        [System.NonSerialized] float oneShotsEnd = -1f;
        public AudioClip lastOneShot { get; private set; }

        public bool isPlaying => playing && !paused || Time.time < oneShotsEnd;
        public void Play() { if (clip == null) return; playing = true; paused = false; time = 0f; }
        public void Stop() { playing = paused = false; time = 0f; oneShotsEnd = -1f; }
        public void Pause() { paused = playing; }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f)
        {
            if (c == null) return;
            lastOneShot = c;
            oneShotsEnd = Mathf.Max(oneShotsEnd, Time.time + c.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
        }
        void OnEnable() { if (playOnAwake && clip != null && !playing) Play(); }
        void OnDisable() { Stop(); }
        void Update()
        {
            if (!playing || paused || clip == null) return;
            time += Time.deltaTime * pitch;
            if (time < clip.length) return;
            if (loop && clip.length > 0f) time %= clip.length;
            else { playing = false; time = 0f; }
        }
    }
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    // Straight lines between the keys; the end values hold outside them.
    [System.Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }
        public AnimationCurve() : this(new Keyframe[0]) { }
        /// <summary>
        /// Key tangents are ignored here; Unity's curves follow each key's in and out tangents
        /// between keys.
        /// </summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return b.time > a.time ? Mathf.LerpUnclamped(a.value, b.value, (t - a.time) / (b.time - a.time)) : b.value;
                }
            return keys[keys.Length - 1].value;
        }
    }
}
