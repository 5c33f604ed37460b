// Stands in for the engine's rendering records: Camera, Renderer, Material, Shader, textures (real PNG), Sprite, Font, TextMesh, GUI text sizing, GUITexture, GUILayer.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }

    public class Camera : Behaviour
    {
        public float depth, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, fieldOfView = 60f;
        public int cullingMask = -1;
        public bool orthographic;
        public RenderTexture targetTexture;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        float aspectSet;

        public static Camera[] allCameras
        {
            get { return EngineHost.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<Camera>()).Where(c => c.enabled).ToArray(); } // in the order they were made, not by depth
        }
        public static int allCamerasCount => allCameras.Length;
        public static int GetAllCameras(Camera[] cameras)
        {
            var all = allCameras;
            int n = Math.Min(all.Length, cameras.Length);
            Array.Copy(all, cameras, n);
            return n;
        }
        public static Camera main
        {
            // Falls back to the first enabled camera when none is tagged MainCamera, where Unity
            // returns null.
            get { var all = allCameras; return all.FirstOrDefault(c => c.tag == "MainCamera") ?? all.FirstOrDefault(); }
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect { get => aspectSet > 0f ? aspectSet : (float)pixelWidth / pixelHeight; set => aspectSet = value; }

        // Camera-space point (x right, y up, z forward) for a viewport point at distance z.
        Vector3 ViewToLocal(float vx, float vy, float z)
        {
            float nx = vx * 2f - 1f, ny = vy * 2f - 1f;
            if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, z);
            float t = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector3(nx * t * aspect, ny * t, z);
        }
        Vector3 LocalToWorld(Vector3 l) { return transform.position + transform.rotation * l; }

        public Ray ScreenPointToRay(Vector3 p)
        {
            var near = LocalToWorld(ViewToLocal(p.x / pixelWidth, p.y / pixelHeight, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : near - transform.position);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => LocalToWorld(ViewToLocal(p.x / pixelWidth, p.y / pixelHeight, p.z));
        public Vector3 ViewportToWorldPoint(Vector3 p) => LocalToWorld(ViewToLocal(p.x, p.y, p.z));
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            var unit = ViewToLocal(1f, 1f, orthographic ? l.z : 1f);
            float d = orthographic ? 1f : l.z;
            return new Vector3((l.x / (unit.x * d) + 1f) / 2f, (l.y / (unit.y * d) + 1f) / 2f, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var v = WorldToViewportPoint(w);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingLayerID, sortingOrder;
        Material shared;
        [NonSerialized] bool instanced;

        public Material sharedMaterial { get => shared; set => shared = value; }
        // The renderer's own copy, made at the first get.
        public Material material
        {
            get
            {
                if (!instanced) shared = shared == null ? new Material((Shader)null) : new Material(shared) { name = shared.name + " (Instance)" };
                instanced = true;
                return shared;
            }
            set { shared = value; instanced = true; }
        }
        // A unit cube at the object's position, scaled by its world scale.
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }
    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        internal static readonly List<string> names = new List<string>();
        /// <summary>
        /// Never null here, since any name gives a new Shader, while Unity returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                ids[name] = id = names.Count;
                names.Add(name);
            }
            return id;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props = new Dictionary<string, object>(source.props);
        }
        internal override Object CloneAsset() => new Material(this);

        T Get<T>(string n, T def) { return props.TryGetValue(n, out var v) && v is T t ? t : def; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => Get<Texture>("_MainTex", null); set => props["_MainTex"] = value; }
        /// <summary>
        /// _Color and _MainTex always count as present, and otherwise only properties already set
        /// do, while Unity asks the shader's own property list.
        /// </summary>
        public bool HasProperty(string n) => props.ContainsKey(n) || n == "_Color" || n == "_MainTex";
        public bool HasProperty(int id) => HasProperty(Shader.names[id]);
        public Color GetColor(string n) => Get(n, Color.white);
        public Color GetColor(int id) => GetColor(Shader.names[id]);
        public void SetColor(string n, Color c) { props[n] = c; }
        public void SetColor(int id, Color c) => SetColor(Shader.names[id], c);
        public float GetFloat(string n) => Get(n, 0f);
        public float GetFloat(int id) => GetFloat(Shader.names[id]);
        public void SetFloat(string n, float f) { props[n] = f; }
        public void SetFloat(int id, float f) => SetFloat(Shader.names[id], f);
    }

    public class Texture : Object
    {
        public int width, height;
    }
    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    // Pixels are kept bottom row first, as the engine does; PNG rows run top first. PNG: 8-bit RGB or RGBA, not interlaced.
    public class Texture2D : Texture
    {
        Color32[] pixels;
        public Texture2D(int width, int height) => Resize(width, height);
        internal override Object CloneAsset() { var t = (Texture2D)base.CloneAsset(); t.pixels = (Color32[])pixels.Clone(); return t; }
        void Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; }
        /// <summary>
        /// Empty here, while in Unity Apply uploads the pixel changes to the graphics card.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        public byte[] EncodeToPNG()
        {
            var raw = new byte[(width * 4 + 1) * height];
            for (int y = 0, o = 0; y < height; y++)
            {
                raw[o++] = 0;
                for (int x = 0; x < width; x++)
                {
                    var p = pixels[(height - 1 - y) * width + x];
                    raw[o++] = p.r; raw[o++] = p.g; raw[o++] = p.b; raw[o++] = p.a;
                }
            }
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            using (var d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(raw, 0, raw.Length);
            WriteBE(z, Adler32(raw));
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream();
            WriteBE(ihdr, (uint)width); WriteBE(ihdr, (uint)height);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>
        /// Only the PNG kinds named above load, while Unity also reads JPG and other PNG bit depths
        /// and colour types, for which this returns false.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80) return false;
            int w = 0, h = 0, depth = 0, type = 0, pos = 8;
            var idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int len = (int)ReadBE(data, pos);
                string name = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int s = pos + 8;
                if (name == "IHDR") { w = (int)ReadBE(data, s); h = (int)ReadBE(data, s + 4); depth = data[s + 8]; type = data[s + 9]; if (data[s + 12] != 0) return false; }
                else if (name == "IDAT") idat.Write(data, s, len);
                else if (name == "IEND") break;
                pos = s + len + 4;
            }
            int bpp = type == 2 ? 3 : type == 6 ? 4 : 0;
            if (depth != 8 || bpp == 0 || w <= 0 || h <= 0) return false;
            int stride = w * bpp;
            var raw = new byte[(stride + 1) * h];
            idat.Position = 2;
            using (var d = new DeflateStream(idat, CompressionMode.Decompress))
                for (int n = 0, r; n < raw.Length && (r = d.Read(raw, n, raw.Length - n)) > 0; n += r) { }
            Resize(w, h);
            var prev = new byte[stride];
            for (int y = 0; y < h; y++)
            {
                int f = raw[y * (stride + 1)];
                var cur = new byte[stride];
                Array.Copy(raw, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int add = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    cur[i] = (byte)(cur[i] + add);
                }
                for (int x = 0; x < w; x++)
                {
                    int i = x * bpp;
                    pixels[(h - 1 - y) * w + x] = new Color32(cur[i], cur[i + 1], cur[i + 2], bpp == 4 ? cur[i + 3] : (byte)255);
                }
                prev = cur;
            }
            return true;
        }

        static uint ReadBE(byte[] b, int i) => (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]);
        static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string name, byte[] body)
        {
            var typed = System.Text.Encoding.ASCII.GetBytes(name).Concat(body).ToArray();
            WriteBE(s, (uint)body.Length);
            s.Write(typed, 0, typed.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteBE(s, ~crc);
        }
        static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (var d in data) { a = (a + d) % 65521; b = (b + a) % 65521; }
            return b << 16 | a;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        // pivot is given relative to the rect (0..1) and kept in pixels, as the engine does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    public class Font : Object
    {
        public Material material;
        public int fontSize = 16;
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    // Text size: 0.6 of the font size per character of the longest line, the font size per line.
    public class GUIStyle
    {
        public Font font;
        public int fontSize;
        public Vector2 CalcSize(GUIContent content)
        {
            float fs = fontSize > 0 ? fontSize : font != null ? font.fontSize : 13;
            var lines = (content.text ?? "").Split('\n');
            return new Vector2(lines.Max(l => l.Length) * 0.6f * fs, lines.Length * fs);
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public float characterSize = 1f, offsetZ;
        public TextAnchor anchor = TextAnchor.UpperLeft;
        public TextAlignment alignment = TextAlignment.Left;
        public Color color = Color.white;
    }

    public sealed class GUITexture : Behaviour
    {
        public Texture texture;
        public Color color = Color.gray;
        public Rect pixelInset;
        /// <summary>
        /// Tests pixelInset alone, while Unity also places the rectangle by the transform's
        /// viewport position and scale.
        /// </summary>
        public bool HitTest(Vector3 screenPosition) => pixelInset.Contains(screenPosition);
    }
    // Answers which GUITexture (on a layer the camera renders) lies under a screen point; the nearest to the viewer (highest z) wins.
    public sealed class GUILayer : Behaviour
    {
        public GUITexture HitTest(Vector3 screenPosition)
        {
            var cam = GetComponent<Camera>();
            int mask = cam != null ? cam.cullingMask : -1;
            return Object.FindObjectsOfType<GUITexture>()
                .Where(t => t.enabled && (mask & 1 << t.gameObject.layer) != 0 && t.HitTest(screenPosition))
                .OrderByDescending(t => t.transform.position.z).FirstOrDefault();
        }
    }
}
