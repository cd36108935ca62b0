// Stand-in for the Unity engine (UnityEngine): box physics with no solver (colliders as axis-aligned boxes, ray casts, trigger and collision events).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                // The world box around the turned box: half extents |R| x half size x scale.
                Vector3 s = transform.lossyScale, h = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
                Quaternion r = transform.rotation;
                Vector3 x = r * Vector3.right, y = r * Vector3.up, z = r * Vector3.forward;
                return new Bounds(transform.TransformPoint(center), 2 * new Vector3(
                    Mathf.Abs(x.x) * h.x + Mathf.Abs(y.x) * h.y + Mathf.Abs(z.x) * h.z,
                    Mathf.Abs(x.y) * h.x + Mathf.Abs(y.y) * h.y + Mathf.Abs(z.y) * h.z,
                    Mathf.Abs(x.z) * h.x + Mathf.Abs(y.z) * h.y + Mathf.Abs(z.z) * h.z));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2 * r));
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1;
        internal Vector3 force;

        public void AddRelativeForce(Vector3 relativeForce) { force += transform.rotation * relativeForce; }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float contactOffset = 0.01f;
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();
        internal static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
            else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
        }

        // Layers the project's physics settings keep apart: their pairs get no trigger or collision events.
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignoredLayers.Add((layer1, layer2)); ignoredLayers.Add((layer2, layer1)); }
            else { ignoredLayers.Remove((layer1, layer2)); ignoredLayers.Remove((layer2, layer1)); }
        }

        static IEnumerable<Collider> Live()
        {
            return Engine.sceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled && !c.destroyed);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = ~0)
        {
            return Raycast(origin, direction, out RaycastHit hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = ~0)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return false;
            float best = maxDistance;
            bool any = false;
            foreach (Collider c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // Unity tests the collider's real shape, but this stub tests each collider's world
                // axis-aligned bounds. A sphere or a turned box is therefore hit where its
                // enclosing box is, and the normal always lies along a world axis.
                if (Slab(c.bounds, origin, d, out float t, out Vector3 n) && t <= best)
                {
                    best = t;
                    any = true;
                    hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
                }
            }
            return any;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = ~0)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = ~0)
        {
            return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
        }

        // Entry distance of a ray into a box; a ray that starts inside the box does not hit it.
        static bool Slab(Bounds b, Vector3 o, Vector3 d, out float tHit, out Vector3 normal)
        {
            tHit = 0;
            normal = Vector3.zero;
            Vector3 min = b.min, max = b.max;
            if (o.x > min.x && o.x < max.x && o.y > min.y && o.y < max.y && o.z > min.z && o.z < max.z) return false;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ds[i]) < 1e-9f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return false;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0 || float.IsInfinity(tmin)) return false;
            tHit = tmin;
            float[] nv = new float[3];
            nv[axis] = ds[axis] > 0 ? -1 : 1;
            normal = new Vector3(nv[0], nv[1], nv[2]);
            return true;
        }

        internal static void Clear() { ignored.Clear(); touching.Clear(); }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x + contactOffset && b.min.x <= a.max.x + contactOffset
                && a.min.y <= b.max.y + contactOffset && b.min.y <= a.max.y + contactOffset
                && a.min.z <= b.max.z + contactOffset && b.min.z <= a.max.z + contactOffset;
        }

        // Moves the bodies, then compares bounds and sends the trigger and collision messages.
        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Engine.sceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>().ToList())
            {
                if (rb.isKinematic) { rb.force = Vector3.zero; continue; }
                rb.velocity += rb.force * (dt / rb.mass);
                rb.force = Vector3.zero;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.transform.position += rb.velocity * dt;
            }
            List<Collider> all = Live().ToList();
            Rigidbody[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
            Bounds[] boxes = all.Select(c => c.bounds).ToArray();
            // Only pairs where one side has a body can touch: each is visited once, in list order.
            var pairs = new List<(int, int)>();
            for (int i = 0; i < all.Count; i++)
                if (bodies[i] != null)
                    for (int j = 0; j < all.Count; j++)
                        if (j != i && (bodies[j] == null || j > i) && bodies[j] != bodies[i] && Overlap(boxes[i], boxes[j]))
                            pairs.Add((Math.Min(i, j), Math.Max(i, j)));
            pairs.Sort();
            var now = new Dictionary<(Collider, Collider), bool>();
            foreach (var (i, j) in pairs)
            {
                Collider a = all[i], b = all[j];
                if (!ignored.Contains((a, b)) && !ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer))) now[(a, b)] = a.isTrigger || b.isTrigger;
            }
            var live = new HashSet<Collider>(all);
            foreach (var p in touching)
                if ((!now.TryGetValue(p.Key, out bool trig) || trig != p.Value) && live.Contains(p.Key.Item1) && live.Contains(p.Key.Item2) && !ignored.Contains(p.Key))
                    Send(p.Key, p.Value, "Exit");
            foreach (var p in now)
                Send(p.Key, p.Value, touching.TryGetValue(p.Key, out bool was) && was == p.Value ? "Stay" : "Enter");
            touching.Clear();
            foreach (var p in now) touching[p.Key] = p.Value;
        }

        static void Send((Collider a, Collider b) pair, bool trigger, string phase)
        {
            if (trigger)
            {
                Deliver(pair.a, "OnTrigger" + phase, pair.b);
                Deliver(pair.b, "OnTrigger" + phase, pair.a);
            }
            else
            {
                Deliver(pair.a, "OnCollision" + phase, Make(pair.a, pair.b));
                Deliver(pair.b, "OnCollision" + phase, Make(pair.b, pair.a));
            }
        }

        // The contact normal points from the other box toward this one, along the axis of least overlap.
        static Collision Make(Collider self, Collider other)
        {
            Bounds a = self.bounds, b = other.bounds;
            float ox = Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x);
            float oy = Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);
            float oz = Mathf.Min(a.max.z, b.max.z) - Mathf.Max(a.min.z, b.min.z);
            Vector3 d = a.center - b.center, n;
            if (ox <= oy && ox <= oz) n = new Vector3(d.x >= 0 ? 1 : -1, 0, 0);
            else if (oy <= oz) n = new Vector3(0, d.y >= 0 ? 1 : -1, 0);
            else n = new Vector3(0, 0, d.z >= 0 ? 1 : -1);
            // Unity reports the real contact points. This stub always gives exactly one contact:
            // the midpoint of the two box centres, with an axis-aligned normal.
            return new Collision { collider = other, contacts = new[] { new ContactPoint { point = (a.center + b.center) * 0.5f, normal = n } } };
        }

        static void Deliver(Collider to, string message, object arg)
        {
            var targets = new List<GameObject> { to.gameObject };
            Rigidbody rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject g in targets)
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed && mb.enabled && mb.awoken && g.activeInHierarchy) Engine.Call(mb, message, arg);
        }
    }
}
