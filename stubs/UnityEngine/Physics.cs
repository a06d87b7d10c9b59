// Stand-in for the Unity engine's physics: box and sphere colliders, Rigidbody moved by its velocity,
// raycasts and overlap queries with layer masks, push-out and trigger/collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        internal bool Touch(Bounds b, float eps) => Math.Abs(center.x - b.center.x) <= extents.x + b.extents.x + eps
            && Math.Abs(center.y - b.center.y) <= extents.y + b.extents.y + eps && Math.Abs(center.z - b.center.z) <= extents.z + b.extents.z + eps;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public struct RaycastHit
    {
        internal Collider c;
        public Vector3 point, normal;
        public float distance;
        public Collider collider => c;
        public Transform transform => c != null ? c.transform : null;
    }

    public struct ContactPoint { public Vector3 point, normal; }

    public class Collision
    {
        /// <summary>
        /// Each collision here carries a single contact at the middle of the overlap of the two
        /// world boxes, while Unity may report several points on the real shapes.
        /// </summary>
        internal Collision(Collider c, ContactPoint p) { collider = c; contacts = new[] { p }; }
        public Collider collider { get; }
        public ContactPoint[] contacts { get; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
    }

    public class Collider : Component
    {
        public bool isTrigger, enabled = true;
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; t != null; t = t.p) { var r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; }
        }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>Where the ray (unit d) enters; false if it misses or starts inside.</summary>
        internal virtual bool Ray(Vector3 o, Vector3 d, out float dist, out Vector3 normal) { dist = 0; normal = default; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var t = transform; var r = t.rotation; var e = Vector3.Scale(size * 0.5f, t.lossyScale);
                return new Bounds(t.TransformPoint(center), 2 * (Abs(r * new Vector3(e.x, 0, 0)) + Abs(r * new Vector3(0, e.y, 0)) + Abs(r * new Vector3(0, 0, e.z))));
            }
        }
        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        internal override bool Ray(Vector3 o, Vector3 d, out float dist, out Vector3 normal)
        {
            // In box space (unit axes, scaled), where the box spans -size/2..size/2: a slab test.
            var t = transform; var inv = Quaternion.Inverse(t.rotation); var s = t.lossyScale;
            Vector3 lo = Transform.Div(inv * (o - t.TransformPoint(center)), s), ld = Transform.Div(inv * d, s);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sign = 0;
            int axis = -1;
            dist = 0; normal = default;
            for (int i = 0; i < 3; i++)
            {
                float h = Math.Abs(size[i]) * 0.5f;
                if (Math.Abs(ld[i]) < 1e-12f) { if (Math.Abs(lo[i]) > h) return false; continue; }
                float a = (-h - lo[i]) / ld[i], b = (h - lo[i]) / ld[i], sg = -1;
                if (a > b) { var x = a; a = b; b = x; sg = 1; }
                if (a > tmin) { tmin = a; axis = i; sign = sg; }
                if (b < tmax) tmax = b;
            }
            if (axis < 0 || tmin > tmax || tmin < 0) return false;
            var n = Vector3.zero;
            n[axis] = sign;
            normal = (t.rotation * Transform.Div(n, s)).normalized;
            dist = tmin;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        float R { get { var s = transform.lossyScale; return Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2 * R));

        internal override bool Ray(Vector3 o, Vector3 d, out float dist, out Vector3 normal)
        {
            var c = transform.TransformPoint(center); var m = o - c;
            float r = R, b = Vector3.Dot(m, d), q = m.sqrMagnitude - r * r, disc = b * b - q;
            dist = 0; normal = default;
            if (q <= 0 || b > 0 || disc < 0) return false;
            dist = -b - (float)Math.Sqrt(disc);
            normal = (o + d * dist - c).normalized;
            return true;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        internal static HashSet<long> pairs = new HashSet<long>();

        static List<Collider> Colliders(int mask)
        {
            var l = new List<Collider>();
            foreach (var c in EngineLoop.comps)
                if (c is Collider k && !k.dying && k.enabled && (mask & 1 << k.go.layer) != 0 && k.go.activeInHierarchy && !k.go.IsAsset) l.Add(k);
            return l;
        }

        static List<RaycastHit> Cast(Vector3 o, Vector3 d, float max, int mask)
        {
            var l = new List<RaycastHit>();
            d = d.normalized;
            if (d.sqrMagnitude == 0) return l;
            foreach (var c in Colliders(mask))
                if (c.Ray(o, d, out var t, out var n) && t <= max) l.Add(new RaycastHit { c = c, point = o + d * t, normal = n, distance = t });
            return l;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool any = false;
            foreach (var h in Cast(origin, direction, maxDistance, layerMask)) if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
            return any;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, direction, maxDistance, layerMask).ToArray();

        /// <summary>
        /// Tests the sphere against each collider's world axis-aligned box rather than its real
        /// shape, so a rotated box or a sphere collider can count as overlapping where Unity would
        /// not.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var l = new List<Collider>();
            foreach (var c in Colliders(layerMask))
            {
                var b = c.bounds;
                if ((Vector3.Max(b.min, Vector3.Min(b.max, position)) - position).sqrMagnitude <= radius * radius) l.Add(c);
            }
            return l.ToArray();
        }

        /// <summary>One physics step: bodies move by velocity, overlaps are pushed apart (world AABBs) and reported.</summary>
        internal static void Step(float dt)
        {
            foreach (var c in EngineLoop.comps)
                if (c is Rigidbody r && !r.dying && !r.isKinematic && r.go.activeInHierarchy && !r.go.IsAsset) r.transform.position += r.velocity * dt;
            var cs = Colliders(AllLayers);
            int n = cs.Count;
            var rb = new Rigidbody[n];
            var bb = new Bounds[n];
            for (int i = 0; i < n; i++) { rb[i] = cs[i].attachedRigidbody; bb[i] = cs[i].bounds; }
            var now = new HashSet<long>();
            for (int i = 0; i < n; i++)
            {
                if (rb[i] == null) continue;
                for (int j = 0; j < n; j++)
                {
                    if (j == i || rb[j] != null && j < i || rb[j] == rb[i] || !bb[i].Touch(bb[j], 1e-4f)) continue;
                    Collider a = cs[i], b = cs[j];
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    long key = (long)Math.Min(ia, ib) << 32 | (uint)Math.Max(ia, ib);
                    now.Add(key);
                    bool fresh = !pairs.Contains(key);
                    if (a.isTrigger || b.isTrigger)
                    {
                        // Only OnTriggerEnter is sent, while Unity also sends OnTriggerStay and
                        // OnTriggerExit; this stub likewise never sends OnCollisionExit.
                        if (fresh) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
                        continue;
                    }
                    bool da = !rb[i].isKinematic, db = rb[j] != null && !rb[j].isKinematic;
                    if (!da && !db) continue;
                    Vector3 d = bb[i].center - bb[j].center, pen = bb[i].extents + bb[j].extents - new Vector3(Math.Abs(d.x), Math.Abs(d.y), Math.Abs(d.z));
                    int k = pen.x <= pen.z ? 0 : 2; // pushed apart on the ground plane only (no gravity here)
                    var normal = Vector3.zero;
                    normal[k] = d[k] < 0 ? -1 : 1;
                    var point = (Vector3.Max(bb[i].min, bb[j].min) + Vector3.Min(bb[i].max, bb[j].max)) * 0.5f;
                    if (pen[k] > 0)
                    {
                        // Two dynamic bodies take half the push each, with no mass ratio, while
                        // Unity's solver weighs the push by mass.
                        float share = da && db ? 0.5f : 1;
                        if (da) Push(rb[i], normal * (pen[k] * share), cs, rb, bb);
                        if (db) Push(rb[j], normal * (-pen[k] * share), cs, rb, bb);
                    }
                    string msg = fresh ? "OnCollisionEnter" : "OnCollisionStay";
                    Send(a, msg, new Collision(b, new ContactPoint { point = point, normal = normal }));
                    Send(b, msg, new Collision(a, new ContactPoint { point = point, normal = -normal }));
                }
            }
            pairs = now;
        }

        static void Push(Rigidbody r, Vector3 delta, List<Collider> cs, Rigidbody[] rb, Bounds[] bb)
        {
            r.transform.position += delta;
            for (int i = 0; i < cs.Count; i++) if (rb[i] == r) bb[i] = cs[i].bounds;
        }

        /// <summary>A message to the collider's object and, if another, its Rigidbody's object.</summary>
        static void Send(Collider c, string msg, object arg)
        {
            var r = c.attachedRigidbody;
            To(c.go, msg, arg);
            if (r != null && r.go != c.go) To(r.go, msg, arg);
        }

        static void To(GameObject g, string msg, object arg)
        {
            foreach (var m in g.GetComponents<MonoBehaviour>()) if (!m.dying && !m.deferred) EngineLoop.Send(m, msg, arg);
        }
    }
}
