using System.Linq;
using System.Reflection;
using QuateVia.sound;
using UnityEngine;

namespace QuateVia.Tests.Effects
{
    // Builds the scene objects of the effect and UI tests.
    static class FxScene
    {
        public static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        public static T Add<T>(GameObject parent, string name) where T : Component
        {
            return Child(parent, name).AddComponent<T>();
        }

        // Sets a private [SerializeField] field, as the scene would.
        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        // A one-second clip (the stand-in reads the length from its samples).
        public static AudioClip Clip(string name)
        {
            var clip = new AudioClip { name = name };
            typeof(AudioClip).GetProperty("samples").SetValue(clip, 44100);
            return clip;
        }

        // How many of the sound engine's sources are playing the clip now.
        public static int Playing(AudioClip clip)
        {
            return SoundEngine.Instance.GetComponents<AudioSource>().Count(s => s.clip == clip && s.isPlaying);
        }
    }
}
