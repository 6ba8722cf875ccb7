// Stand-in of the Unity engine's running parts (UnityEngine), for running these scripts without Unity:
// frames, messages, coroutines, Instantiate and Destroy, scene loading, input, log and files.
// Host holds the few members that only the program hosting the scripts calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>What the host program does in Unity's place: the build's scenes, frames, input, layers and quit.</summary>
    public static class Host
    {
        public const int ScreenWidth = 1920, ScreenHeight = 1080;
        public static TextWriter Out = Console.Out;
        public static string PersistentDataPath;
        public static bool QuitRequested;
        public static readonly Dictionary<int, Action> Scenes = new();
        public static readonly Dictionary<string, int> Layers = new() { ["Default"] = 0 };
        public static IEnumerable<GameObject> Objects => Engine.objects.Where(o => !Engine.IsPrefab(o));

        /// <summary>Marks a built object as a prefab: an asset outside the scene, sent no messages and no physics.</summary>
        public static T Prefab<T>(T obj) where T : Object { Engine.GameObjectOf(obj).prefab = true; return obj; }

        public static void SetInput(Vector3 mousePosition, KeyCode? key = null, bool buttonDown = false, bool buttonUp = false)
        {
            Input.mouse = mousePosition;
            Input.key = key;
            (Input.down, Input.up) = (buttonDown, buttonUp);
        }

        /// <summary>Runs one frame of dt seconds; the input set before it counts for this frame only.</summary>
        public static void Frame(float dt)
        {
            Engine.Frame(dt);
            SetInput(Input.mouse);
        }

        public static void LoadScene(int index) => Engine.Load(index);

        /// <summary>Drops every object, kept ones included, and all engine state.</summary>
        public static void Reset()
        {
            foreach (var o in Engine.objects.ToArray()) Engine.DestroyNow(o);
            Engine.destroys.Clear();
            Engine.coroutines.Clear();
            Physics.contacts.Clear();
            Engine.pendingScene = null;
            QuitRequested = false;
            Time.time = 0;
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Behaviour> behaviours = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<(Object obj, float at)> destroys = new();
        internal static int? pendingScene;
        internal static int activeScene, frame, loading;
        static readonly List<Behaviour> toWake = new();

        internal static GameObject GameObjectOf(Object o) => o as GameObject ?? ((Component)o).gameObject;
        internal static bool IsPrefab(GameObject go) => go.transform.root.gameObject.prefab;

        internal static void Send(Behaviour b, string message, params object[] args)
        {
            var method = FindMethod(b.GetType(), message, args.Length);
            if (method is null) return;
            // A returned IEnumerator is dropped here, so the body of an IEnumerator Start never
            // runs, while Unity runs it as a coroutine; errors print only type and message.
            try { method.Invoke(b, args); }
            catch (TargetInvocationException e) { Log(e.InnerException); }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m is null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            return methods[(type, name)] = m;
        }

        static void Log(Exception e) => Host.Out.WriteLine($"{e.GetType().Name}: {e.Message}");

        /// <summary>Awake and OnEnable, at once or, while a scene or a copy is being built, once it is whole.</summary>
        internal static void Wake(Behaviour b)
        {
            if (loading > 0) { toWake.Add(b); return; }
            if (!b || b.awoken || IsPrefab(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            b.awoken = true;
            Send(b, "Awake");
            if (b.Live) Send(b, "OnEnable");
        }

        static void WakeAll()
        {
            if (loading > 0) return;
            var list = toWake.ToList();
            toWake.Clear();
            list.ForEach(Wake);
        }

        /// <summary>Applies an enable or activation change, sending OnEnable and OnDisable to the behaviours it turns on or off.</summary>
        internal static void Toggle(IEnumerable<Behaviour> affected, Action change)
        {
            var list = affected.ToList();
            var before = list.Select(b => b.Live).ToList();
            change();
            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].awoken) Wake(list[i]);
                else if (before[i] != list[i].Live) Send(list[i], list[i].Live ? "OnEnable" : "OnDisable");
            }
        }

        internal static void Frame(float dt)
        {
            // Each frame sends only Start, trigger messages and Update, with no FixedUpdate or
            // LateUpdate as in Unity.
            frame++;
            Time.deltaTime = dt;
            Time.time += dt;

            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (!b.started && b.Live) { b.started = true; Send(b, "Start"); }
            }

            Physics.TriggerStep();

            foreach (var b in behaviours.ToArray())
                if (b.started && b.Live) Send(b, "Update");

            foreach (var c in coroutines.ToArray())
                if (!c.done && c.owner && frame >= c.resumeFrame && Time.time >= c.resumeTime) Step(c);
            coroutines.RemoveAll(c => c.done || !c.owner);

            foreach (var d in destroys.Where(d => Time.time >= d.at).ToArray())
            {
                destroys.Remove(d);
                // Destroyed objects and components get no OnDestroy here, unlike Unity, and a
                // component destroyed on its own gets no OnDisable either.
                if (d.obj is GameObject go) DestroyNow(go);
                else if (d.obj is Component c && c) { c.destroyed = true; c.gameObject.components.Remove(c); }
            }

            if (pendingScene is int scene) { pendingScene = null; Load(scene); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            try { c.done = !c.routine.MoveNext(); }
            catch (Exception e) { Log(e); c.done = true; }
            c.resumeFrame = frame + 1;
            // Any yield other than WaitForSeconds, a nested coroutine included, waits one frame
            // here, while Unity waits for a yielded coroutine to finish.
            c.resumeTime = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        internal static void DestroyNow(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (var b in go.components.OfType<Behaviour>().Where(b => b.Live).ToArray()) Send(b, "OnDisable");
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            objects.Remove(go);
            behaviours.RemoveAll(b => b.gameObject == go || b.destroyed);
            go.transform.parent?.children.Remove(go.transform);
        }

        internal static void Load(int index)
        {
            foreach (var go in objects.Where(o => o.transform.parent is null && !o.kept).ToArray()) DestroyNow(go);
            activeScene = index;
            loading++;
            try { Host.Scenes[index](); }
            finally { loading--; WakeAll(); }
        }

        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            loading++;
            try
            {
                var copy = CopyTree(GameObjectOf(original), parent, map);
                foreach (var (from, to) in map.Where(p => p.Key is Component).ToArray()) CopyFields(from, to, map);
                if (position is Vector3 p) copy.transform.position = p;
                if (rotation is Quaternion r) copy.transform.rotation = r;
            }
            finally { loading--; }
            WakeAll();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(from.name, from.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0])
                { tag = from.tag, layer = from.layer, active = from.active };
            go.transform.SetParent(parent, false);
            map[from] = go;
            map[from.transform] = go.transform;
            foreach (var c in from.components.Where(c => c && c is not Transform))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (copy is Behaviour b) toWake.Add(b);
                map[c] = copy;
            }
            foreach (var child in from.transform.children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        // The fields Unity serializes: public ones and [SerializeField] ones, declared below Component.
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute))) || f.IsDefined(typeof(SerializeField)))
                        yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case Events.UnityEvent e: return e.Copy(target => target is Object o && map.TryGetValue(o, out var c) ? c : target);
                case string or ValueType: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            // A value of a class without [Serializable] is shared by original and copy, while
            // Unity does not serialize such a field, so Unity's copy keeps its own initial value.
            if (!value.GetType().IsDefined(typeof(SerializableAttribute))) return value;
            var instance = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, instance, map);
            return instance;
        }
    }

    public enum KeyCode { E, O, P }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static KeyCode? key;
        internal static bool down, up;
        public static Vector3 mousePosition => mouse;
        public static bool GetKeyDown(KeyCode k) => key == k;
        /// <summary>
        /// Only button 0 is simulated here; any other button reads false.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Out.WriteLine(message);
        public static void LogWarning(object message) => Host.Out.WriteLine(message);
    }

    public static class Application
    {
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string persistentDataPath => Host.PersistentDataPath ?? dataPath;
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new() { IncludeFields = true };
        /// <summary>
        /// System.Text.Json writes public fields and properties but not private [SerializeField]
        /// fields, while Unity's JsonUtility writes serialized fields only, private ones with
        /// [SerializeField] included.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
