// Stands in for the engine's runtime services: Time, Input, KeyCode, Screen, Application, Debug, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // The stub's `realtimeSinceStartup` advances only by the `dt` the host passes in, so
            // it tracks simulated frames; Unity reads it from the wall clock.
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    // Input state the host sets; Down/Up are the changes seen at the start of the current frame.
    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
        internal static bool[] buttons = new bool[3];
        static bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static HashSet<KeyCode> heldKeys = new HashSet<KeyCode>(), downKeys = new HashSet<KeyCode>(), upKeys = new HashSet<KeyCode>();

        internal static void Advance()
        {
            for (int i = 0; i < 3; i++)
            {
                down[i] = buttons[i] && !held[i];
                up[i] = !buttons[i] && held[i];
                held[i] = buttons[i];
            }
            downKeys = new HashSet<KeyCode>(keys);
            downKeys.ExceptWith(heldKeys);
            upKeys = new HashSet<KeyCode>(heldKeys);
            upKeys.ExceptWith(keys);
            heldKeys = new HashSet<KeyCode>(keys);
        }
        internal static void Reset()
        {
            mousePosition = Vector3.zero;
            buttons = new bool[3];
            held = new bool[3]; down = new bool[3]; up = new bool[3];
            keys.Clear(); heldKeys.Clear(); downKeys.Clear(); upKeys.Clear();
        }

        public static bool GetMouseButton(int b) => held[b];
        public static bool GetMouseButtonDown(int b) => down[b];
        public static bool GetMouseButtonUp(int b) => up[b];
        public static bool GetKey(KeyCode k) => heldKeys.Contains(k);
        public static bool GetKeyDown(KeyCode k) => downKeys.Contains(k);
        public static bool GetKeyUp(KeyCode k) => upKeys.Contains(k);
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived, logMessageReceivedThreaded;
        /// <summary>
        /// The stub's `platform` is always `LinuxPlayer` and `isPlaying` is always true, whatever
        /// the host; Unity reports the actual platform and gives false for `isPlaying` in the
        /// editor outside play mode.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        internal static string dataDir;
        public static string persistentDataPath => dataDir ?? (dataDir = EngineHost.NewDataPath());
        public static bool isPlaying => true;

        internal static void RaiseLog(string msg, string stack, LogType type)
        {
            logMessageReceived?.Invoke(msg, stack, type);
            logMessageReceivedThreaded?.Invoke(msg, stack, type);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// The stub's `isDebugBuild` is fixed at false, while Unity gives true in the editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild => false;

        static void Write(object message, LogType type, string stack = null)
        {
            string msg = message == null ? "Null" : message.ToString();
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine((type == LogType.Log ? "" : type + ": ") + msg);
            Application.RaiseLog(msg, stack ?? (type == LogType.Log ? "" : Environment.StackTrace), type);
        }
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception e) => Write(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace ?? "");
    }

    // Key/value settings kept in a file "playerprefs.txt" under persistentDataPath (one "type|key|value" a line).
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string File => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        internal static void Reset() { values = null; }
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (System.IO.File.Exists(File))
                    foreach (var line in System.IO.File.ReadAllLines(File))
                    {
                        var p = line.Split(new[] { '|' }, 3);
                        if (p.Length < 3) continue;
                        string v = Uri.UnescapeDataString(p[2]);
                        values[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return values;
            }
        }
        static T Get<T>(string key, T def) => Values.TryGetValue(key, out var v) && v is T t ? t : def;
        /// <summary>
        /// The stub rewrites the whole file on every `Set` call; Unity keeps changes in memory
        /// until `Save` is called or the application quits.
        /// </summary>
        static void Set(string key, object v) { Values[key] = v; Save(); }

        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void Save()
        {
            var lines = new List<string>();
            foreach (var p in Values)
            {
                string t = p.Value is int ? "i" : p.Value is float ? "f" : "s";
                string v = p.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : p.Value.ToString();
                lines.Add(t + "|" + Uri.EscapeDataString(p.Key) + "|" + Uri.EscapeDataString(v));
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, lines);
        }
    }
}
