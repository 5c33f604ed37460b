// Stands in for the engine's player loop: the host that runs frames, sends messages, runs coroutines, copies and destroys objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene, activeScene = "";
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static string NewDataPath()
        {
            var p = Path.Combine(Path.GetTempPath(), "enginehost-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(p);
            return p;
        }

        public static void Reset(string dataPath = null)
        {
            foreach (var g in objects.ToArray()) if (g.transform.parent is null) DestroyNow(g);
            foreach (var p in prefabs.Values) DestroyNow(p);
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            prefabs.Clear();
            Resources.cache.Clear();
            scenes.Clear();
            pendingScene = null;
            activeScene = "";
            Input.Reset();
            Time.Reset();
            Screen.width = 1280;
            Screen.height = 720;
            if (dataPath != null) Directory.CreateDirectory(dataPath);
            Application.dataDir = dataPath ?? NewDataPath();
            PlayerPrefs.Reset();
        }

        public static void Frame(float deltaTime = 1f / 60f)
        {
            if (pendingScene != null) LoadPending();
            Time.Advance(deltaTime);
            Input.Advance();
            foreach (var b in Live<Behaviour>())
                if (!b.started && b.enabled && !b.destroyed && b.go.activeInHierarchy)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            // Rigidbodies step once per frame by that frame's delta and no FixedUpdate message is
            // sent, unlike Unity, which runs physics and FixedUpdate on a fixed timestep that can
            // fire zero, one or several times in a frame.
            foreach (var r in Live<Rigidbody>()) r.Step(Time.deltaTime);
            SendAll("Update");
            foreach (var c in coroutines.ToArray()) c.Tick(false);
            SendAll("LateUpdate");
            foreach (var c in coroutines.ToArray()) c.Tick(true);
            var due = destroyQueue.Where(d => d.Value <= Time.time).ToList();
            destroyQueue.RemoveAll(due.Contains);
            foreach (var d in due) DestroyNow(d.Key);
        }

        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0f; t < seconds - 1e-5f; t += deltaTime) Frame(deltaTime);
        }

        public static void SetMousePosition(Vector2 screenPos) { Input.mousePosition = screenPos; }
        public static void SetMouseButton(int button, bool pressed) { Input.buttons[button] = pressed; }
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) Input.keys.Add(key);
            else Input.keys.Remove(key);
        }
        public static void SetScreenSize(int w, int h) { Screen.width = w; Screen.height = h; }
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void RegisterPrefab(string resourcePath, GameObject prefab) { prefabs[resourcePath] = MakePrefab(prefab); }

        public static GameObject MakePrefab(GameObject go)
        {
            go.transform.SetParent(null, false);
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
            {
                t.go.isAsset = true;
                objects.Remove(t.go);
                foreach (var m in t.go.comps.OfType<MonoBehaviour>()) StopCoroutines(m, c => true);
            }
            return go;
        }

        public static void SendApplicationPause(bool paused) => SendEveryone("OnApplicationPause", paused);
        public static void SendApplicationFocus(bool focused) => SendEveryone("OnApplicationFocus", focused);
        public static void Quit() => SendEveryone("OnApplicationQuit", null);
        static void SendEveryone(string message, object arg)
        {
            foreach (var c in Live<MonoBehaviour>()) Send(c, message, arg);
        }

        static IEnumerable<T> Live<T>()
        {
            var list = new List<T>();
            foreach (var g in objects.ToArray()) if (g.activeInHierarchy) list.AddRange(g.comps.OfType<T>());
            return list;
        }
        static void SendAll(string message)
        {
            foreach (var b in Live<Behaviour>())
                if (b.started && b.enabled && !b.destroyed && b.go.activeInHierarchy) Send(b, message);
        }

        static void LoadPending()
        {
            string n = pendingScene;
            pendingScene = null;
            if (!scenes.TryGetValue(n, out var build))
            {
                Debug.LogError("Scene '" + n + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var g in objects.ToArray()) if (g.transform.parent is null && !g.keep) DestroyNow(g);
            activeScene = n;
            build();
        }

        // Messages: the most-derived method of that name, private or public; with an argument a one-parameter method is preferred.
        internal static bool Send(Object target, string name, object arg = null)
        {
            var m = Method(target.GetType(), name, arg != null);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // including Update; Unity runs Start and some event messages that way but rejects
                // Update as a coroutine.
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            catch (ArgumentException ex) { Debug.LogException(ex); }
            return true;
        }
        static MethodInfo Method(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod).ToList();
                found = ms.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? ms.FirstOrDefault();
            }
            return methods[key] = found;
        }

        internal static void Wake(Component c)
        {
            if (c.destroyed || !c.go.activeInHierarchy) return;
            if (!c.awake)
            {
                c.awake = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b.onEnabled && !c.destroyed && c.go.activeInHierarchy)
            {
                b.onEnabled = true;
                Send(c, "OnEnable");
            }
        }

        // Sends Awake/OnEnable (on) or OnDisable (off) through g and its children whose own flag is set.
        internal static void Propagate(GameObject g, bool on, bool root)
        {
            if (!root && !g.activeField) return;
            foreach (var c in g.comps.ToArray())
            {
                if (on) Wake(c);
                else Disable(c);
            }
            foreach (var ch in g.transform.children.ToArray()) Propagate(ch.go, on, false);
        }

        static void Disable(Component c)
        {
            if (c is Behaviour b && b.onEnabled)
            {
                b.onEnabled = false;
                Send(c, "OnDisable");
            }
            if (c is MonoBehaviour m) StopCoroutines(m, x => true);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == (object)owner && which(c)) c.Finish();
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Propagate(g, false, true);
                g.transform.parentField?.children.Remove(g.transform);
                g.transform.parentField = null;
                foreach (var t in g.GetComponentsInChildren<Transform>(true))
                {
                    foreach (var c in t.go.comps.ToArray())
                    {
                        if (c is MonoBehaviour m) StopCoroutines(m, x => true);
                        if (c.awake && !t.go.isAsset) Send(c, "OnDestroy");
                        c.destroyed = true;
                    }
                    t.go.destroyed = true;
                    objects.Remove(t.go);
                }
            }
            else if (o is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted.");
                    return;
                }
                Disable(c);
                if (c.awake) Send(c, "OnDestroy");
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object wait;
        float resumeAt;
        int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal void Tick(bool endOfFrame)
        {
            if (done || (wait is WaitForEndOfFrame) != endOfFrame) return;
            if (wait is Coroutine c ? !c.done : !endOfFrame && (frame == Time.frameCount || wait is WaitForSeconds && Time.time < resumeAt)) return;
            Advance();
        }

        internal void Advance()
        {
            while (stack.Count > 0 && !done)
            {
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    break;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator inner) stack.Push(inner);
                else if (!(y is Coroutine c && c.done))
                {
                    wait = y;
                    frame = Time.frameCount;
                    if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                    return;
                }
            }
            Finish();
            foreach (var c in EngineHost.coroutines.ToArray()) if (c.wait == this && !c.done) c.Advance();
        }

        internal void Finish()
        {
            done = true;
            EngineHost.coroutines.Remove(this);
        }
    }

    // Copies a GameObject hierarchy: the same components, fields copied the way the engine serializes them, references into the copy remapped.
    static class Cloner
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 pos, Quaternion rot)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                var a = original.CloneAsset();
                a.name = original.name + "(Clone)";
                return a;
            }
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(src, map);
            foreach (var p in map) if (p.Key is Component) CopyFields(p.Key, p.Value, map, 0);
            copy.name = src.name + "(Clone)";
            var t = copy.transform;
            if (!placed && parent is null)
            {
                pos = src.transform.position;
                rot = src.transform.rotation;
                placed = true;
            }
            if (!(parent is null))
            {
                t.parentField = parent;
                parent.children.Add(t);
            }
            if (placed)
            {
                t.position = pos;
                t.rotation = rot;
            }
            foreach (var c in copy.GetComponentsInChildren<Transform>(true)) EngineHost.objects.Add(c.go);
            if (copy.activeInHierarchy) EngineHost.Propagate(copy, true, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, src.transform is RectTransform, false) { activeField = src.activeField, layer = src.layer, tag = src.tag };
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (var sc in src.comps.Skip(1))
            {
                var c = (Component)Activator.CreateInstance(sc.GetType(), true);
                c.go = g;
                g.comps.Add(c);
                map[sc] = c;
            }
            foreach (var ch in src.transform.children)
            {
                var t = CopyTree(ch.go, map).transform;
                t.parentField = g.transform;
                g.transform.children.Add(t);
            }
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(All))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.GetValue(dst), map, depth));
                }
            }
        }

        static object CopyValue(object v, object current, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy, whereas Unity's serializer fills a null field
            // of a serializable class with a new instance when it copies.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var ty = v.GetType();
            if (ty.IsValueType || v is string) return v;
            if (depth > 8) return current;
            if (v is Array a)
            {
                var r = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), null, map, depth + 1), i);
                return r;
            }
            if (ty.IsGenericType && ty.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(ty);
                foreach (var x in (IList)v) l.Add(CopyValue(x, null, map, depth + 1));
                return l;
            }
            if (ty.IsSerializable && !ty.IsGenericType && ty.GetConstructor(Type.EmptyTypes) != null)
            {
                // The copy is built from the value's runtime type, while Unity, for a field
                // without SerializeReference, serializes by the field's declared type, so a
                // subclass instance would come back as the base class there.
                var n = Activator.CreateInstance(ty);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return current;
        }
    }
}
