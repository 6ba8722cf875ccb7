// Stand-in of the Unity engine's physics queries, triggers and camera rays (UnityEngine), for running
// these scripts without Unity. Boxes are tested by their world-aligned bounds, spheres exactly.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct LayerMask
    {
        int mask;
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int mask) => new() { mask = mask };
        public static int NameToLayer(string layerName) => Host.Layers.TryGetValue(layerName, out var l) ? l : -1;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public class Collision
    {
        public Collider collider;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Vector3 center;

        internal Vector3 Center => transform.position + transform.rotation * center;
        internal abstract Vector3 Extents { get; }
        internal virtual float Radius => -1;
        internal bool Live => this && m_Enabled && gameObject.activeInHierarchy && !Engine.IsPrefab(gameObject);

        internal Vector3 Closest(Vector3 p)
        {
            Vector3 c = Center, e = Extents;
            return Radius >= 0 ? c + (p - c).normalized * Math.Min(Radius, Vector3.Distance(p, c))
                : new Vector3(Math.Clamp(p.x, c.x - e.x, c.x + e.x), Math.Clamp(p.y, c.y - e.y, c.y + e.y), Math.Clamp(p.z, c.z - e.z, c.z + e.z));
        }

        internal bool Overlaps(Collider other)
        {
            if (Radius >= 0) return Vector3.Distance(other.Closest(Center), Center) <= Radius;
            if (other.Radius >= 0) return other.Overlaps(this);
            Vector3 d = Center - other.Center, e = Extents + other.Extents;
            return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y && Math.Abs(d.z) <= e.z;
        }

        /// <summary>Distance along the ray to where it enters this collider, or -1.</summary>
        internal float Intersect(Ray ray)
        {
            Vector3 c = Center, e = Extents, o = ray.origin - c, d = ray.direction;
            if (Radius >= 0)
            {
                float b = o.x * d.x + o.y * d.y + o.z * d.z, disc = b * b - o.sqrMagnitude + Radius * Radius;
                return disc < 0 ? -1 : -b - MathF.Sqrt(disc);
            }
            float near = float.MinValue, far = float.MaxValue;
            foreach (var (oi, di, ei) in new[] { (o.x, d.x, e.x), (o.y, d.y, e.y), (o.z, d.z, e.z) })
            {
                if (Math.Abs(di) < 1e-8f) { if (Math.Abs(oi) > ei) return -1; continue; }
                float t1 = (-ei - oi) / di, t2 = (ei - oi) / di;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 Extents
        {
            get
            {
                var h = size / 2;
                var r = transform.rotation;
                Vector3 x = r * new Vector3(h.x, 0, 0), y = r * new Vector3(0, h.y, 0), z = r * new Vector3(0, 0, h.z);
                return new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
                    Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
        internal override Vector3 Extents => Vector3.one * radius;
    }

    public static class Physics
    {
        public static Vector3 gravity = new(0, -9.81f, 0);
        internal static HashSet<(Collider, Collider)> contacts = new();

        static IEnumerable<Collider> Live => Engine.objects.SelectMany(o => o.GetComponents<Collider>()).Where(c => c.Live);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var c in Live)
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0 || (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)) continue;
                float t = c.Intersect(ray);
                if (t >= 0 && t <= best) (best, hitInfo) = (t, new RaycastHit { point = ray.GetPoint(t), distance = t, collider = c });
            }
            return hitInfo.collider is not null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Live.Where(c => Vector3.Distance(c.Closest(position), position) <= radius).ToArray();

        /// <summary>OnTriggerEnter and OnTriggerExit for the pairs, one of them a trigger, that start or stop overlapping.</summary>
        internal static void TriggerStep()
        {
            // Pairs that include a trigger get enter and exit messages here with no Rigidbody on
            // either, which Unity requires, and OnTriggerStay is never sent.
            var colliders = Live.ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if ((colliders[i].isTrigger || colliders[j].isTrigger) && colliders[i].Overlaps(colliders[j]))
                        now.Add((colliders[i], colliders[j]));
            // A destroyed or deactivated collider sends no exit.
            var exits = contacts.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live).ToList();
            var enters = now.Where(p => !contacts.Contains(p)).ToList();
            contacts = now;
            foreach (var (a, b) in exits) { Send(a, b, "OnTriggerExit"); Send(b, a, "OnTriggerExit"); }
            foreach (var (a, b) in enters) { Send(a, b, "OnTriggerEnter"); Send(b, a, "OnTriggerEnter"); }
        }

        static void Send(Collider to, Collider other, string message)
        {
            // Only live, enabled behaviours get the message in this stub, while Unity sends
            // trigger messages to disabled MonoBehaviours too.
            foreach (var b in to.gameObject.GetComponents<MonoBehaviour>().ToArray())
                if (b.Live) Engine.Send(b, message, other);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main => Engine.objects.Where(o => o.CompareTag("MainCamera"))
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c && c.Live);

        /// <summary>A perspective ray through a screen pixel, from the camera's position.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            // Unity starts the ray on the near clip plane and sizes it by the camera's pixel rect,
            // while this stub uses the fixed Host screen size.
            float h = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2), w = h * Host.ScreenWidth / Host.ScreenHeight;
            var local = new Vector3((2 * pos.x / Host.ScreenWidth - 1) * w, (2 * pos.y / Host.ScreenHeight - 1) * h, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
