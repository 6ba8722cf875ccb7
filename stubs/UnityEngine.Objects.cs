// Stand-in of the Unity engine's objects, components and messages (UnityEngine), for running these
// scripts without Unity. Plain, by Unity's rules, and only what the scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Engine.Instantiate(original, position, rotation, parent);

        public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add((obj, Time.time + t));
        /// <summary>
        /// This stub keeps the root of whatever hierarchy the object is in, while Unity applies
        /// DontDestroyOnLoad only to root objects and warns for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => Engine.GameObjectOf(target).transform.root.gameObject.kept = true;
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// This stub only runs the constructor, while Unity's CreateInstance also sends Awake and
        /// OnEnable to the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public sealed class GameObject : Object
    {
        public override string name { get; set; }
        public string tag = "Untagged";
        public int layer;
        internal bool active = true, kept, prefab;
        internal readonly List<Component> components = new();
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Engine.objects.Add(this);
            Attach(transform);
            foreach (var type in components.Where(t => t != typeof(RectTransform))) AddComponent(type);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (active == value) return;
            Engine.Toggle(GetComponentsInChildren<Behaviour>(true), () => active = value);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is Behaviour b) Engine.behaviours.Add(b);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is Behaviour b) Engine.Wake(b);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.Where(c => c).OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            includeInactive || activeInHierarchy
                ? GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray()
                : new T[0];
        internal IEnumerable<T> GetComponents<T>() => components.Where(c => c).OfType<T>();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, started;

        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled != value) Engine.Toggle(new[] { this }, () => m_Enabled = value); }
        }

        internal bool Live => this && m_Enabled && awoken && gameObject.activeInHierarchy && !Engine.IsPrefab(gameObject);
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        Transform parentTransform;
        internal readonly List<Transform> children = new();

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public Transform root => parentTransform is null ? this : parentTransform.root;

        public Vector3 position
        {
            // There is no scale here: a child's world position is the parent's position plus the
            // rotated local position, while Unity also scales by the parent's lossy scale.
            get => destroyed ? throw new MissingReferenceException("The Transform has been destroyed") : parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var (pos, rot) = (position, rotation);
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays) (position, rotation) = (pos, rot);
        }

        public Vector3 InverseTransformPoint(Vector3 p) => Quaternion.Inverse(rotation) * (p - position);
    }

    /// <summary>A rectangle of sizeDelta pixels centred on its position, on a screen-space canvas.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>Bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            // Corners ignore rotation here, unlike Unity, which rotates them with the
            // RectTransform.
            float w = sizeDelta.x / 2, h = sizeDelta.y / 2;
            var p = position;
            corners[0] = p + new Vector3(-w, -h);
            corners[1] = p + new Vector3(-w, h);
            corners[2] = p + new Vector3(w, h);
            corners[3] = p + new Vector3(w, -h);
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true, unlike Unity, which casts
            // through cam onto the rectangle's plane when one is given; with no rotation, screen
            // (1000, 600) on a rect at (960, 540) gives (40, 60).
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Thrown, as in Unity, on reading a destroyed object's position.</summary>
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }
}
