// Stands in for the engine's asset loading and scenes: Resources, TextAsset, SceneManagement.SceneManager and Scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] data) { this.data = data; }
        /// <summary>
        /// The stub's `Font` is a new, empty `Font` made without reading the file, whereas Unity
        /// returns the imported font asset with its glyph data.
        /// </summary>
        public byte[] bytes => (byte[])data.Clone();
        public string text
        {
            get
            {
                bool bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(data, 3, data.Length - 3) : Encoding.UTF8.GetString(data);
            }
        }
        public override string ToString() => text;
    }

    // Reads the "Resources" folder beside this assembly: the path without extension, any extension; one object per path.
    public static class Resources
    {
        static readonly string[] textExt = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root => Path.Combine(Path.GetDirectoryName(new Uri(typeof(Resources).Assembly.CodeBase).LocalPath), "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (EngineHost.prefabs.TryGetValue(path, out var prefab) && prefab)
                return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : type.IsInstanceOfType(prefab) ? prefab : null;
            string key = path + "|" + type.FullName;
            if (cache.TryGetValue(key, out var found) && found) return found;
            string file = Find(path);
            if (file == null) return null;
            var o = Read(file, path, type);
            if (o == null || !type.IsInstanceOfType(o)) return null;
            o.name = Path.GetFileName(path);
            return cache[key] = o;
        }

        static string Find(string path)
        {
            string dir = Root;
            var parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir)) return null;
                dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta"))
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase));
        }

        static Object Read(string file, string path, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (path.StartsWith("fonts/", StringComparison.OrdinalIgnoreCase) && type.IsAssignableFrom(typeof(Font))) return new Font();
            if (textExt.Contains(ext)) return new TextAsset(File.ReadAllBytes(file));
            if (ext == ".png")
            {
                var tex = new Texture2D(2, 2);
                if (!tex.LoadImage(File.ReadAllBytes(file))) return null;
                if (type != typeof(Sprite)) return tex;
                tex.name = Path.GetFileName(path);
                return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            // A `.wav` gives an `AudioClip` that holds only channels, frequency and sample count,
            // with no decoded audio, unlike Unity's imported clip. For example, a 4000-byte data
            // chunk with a block align of 4 gives 1000 samples.
            if (ext == ".wav") return ReadWav(File.ReadAllBytes(file));
            // Another asset type the caller asks for by name (a font asset, a settings object): an empty one of that type.
            if (type != typeof(Object) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Component).IsAssignableFrom(type))
                return typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type);
            return null;
        }

        // RIFF/WAVE: the "fmt " chunk gives channels, rate and block size; the "data" chunk's size gives the samples.
        static AudioClip ReadWav(byte[] b)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return null;
            var clip = new AudioClip();
            int block = 2;
            for (int p = 12; p + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, p, 4);
                int size = BitConverter.ToInt32(b, p + 4);
                if (id == "fmt ")
                {
                    clip.channels = BitConverter.ToInt16(b, p + 10);
                    clip.frequency = BitConverter.ToInt32(b, p + 12);
                    block = Math.Max(1, (int)BitConverter.ToInt16(b, p + 20));
                }
                else if (id == "data") clip.samples = Math.Min(size, b.Length - p - 8) / block;
                p += 8 + size + (size & 1);
            }
            return clip;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    // Loads happen at the start of the next frame (see EngineHost.Frame).
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { EngineHost.pendingScene = sceneName; }
        public static Scene GetActiveScene() { return new Scene { name = EngineHost.activeScene }; }
    }
}
