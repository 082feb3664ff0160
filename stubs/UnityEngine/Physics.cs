// Stand-in for the game engine's scripting API (headless: no rendering, no sound, no real physics),
// written from what the game's scripts call. This file: plain physics. Colliders are spheres or
// upright capsules; the ground is the plane y = 0; rigidbodies just follow their velocity
// (no gravity). Trigger events need a Rigidbody or CharacterController on one side, as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only the Below bit exists here, with Unity's value of 4; Unity's CollisionFlags also has
    /// Sides and Above, which this Move never reports.
    /// </summary>
    [Flags]
    public enum CollisionFlags { None = 0, CollidedBelow = 4 }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Rigidbody attachedRigidbody
        {
            get { for (var t = transform; !(t is null); t = t.parent) { var r = t.gameObject.GetComponent<Rigidbody>(); if (!(r is null)) return r; } return null; }
        }

        internal bool Live => !destroyed && m_Enabled && gameObject.activeInHierarchy;
        /// The shape in world space as a segment a-b swept by radius r (a sphere when a == b).
        internal virtual void Shape(out Vector3 a, out Vector3 b, out float r) { a = b = transform.position; r = 0f; }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override void Shape(out Vector3 a, out Vector3 b, out float r)
        {
            a = b = transform.TransformPoint(m_Center);
            var s = transform.lossyScale;
            r = m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }
    }

    public class CharacterController : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f, m_Height = 2f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }

        internal override void Shape(out Vector3 a, out Vector3 b, out float r)
        {
            var c = transform.TransformPoint(m_Center);
            var s = transform.lossyScale;
            r = m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
            float half = Math.Max(m_Height * Math.Abs(s.y) * 0.5f, r);
            a = c - Vector3.up * (half - r);
            b = c + Vector3.up * (half - r);
        }

        /// Moves by motion; stops on the ground (y = 0) or on top of another solid collider below
        /// it, and then reports CollidedBelow.
        public CollisionFlags Move(Vector3 motion)
        {
            // Sideways and upward motion passes straight through other colliders here, whereas
            // Unity's CharacterController stops and slides against them; there is no slope limit
            // or step offset either.
            var old = transform.position;
            transform.position = old + motion;
            Shape(out var a, out _, out var r);
            float bottom = a.y - r, oldBottom = bottom - motion.y;
            float ground = 0f;
            Collider on = null;
            foreach (var c in Physics.Colliders())
            {
                if (ReferenceEquals(c, this) || c.isTrigger || ReferenceEquals(c.gameObject, gameObject)) continue;
                c.Shape(out var ca, out var cb, out var cr);
                float dx = a.x - cb.x, dz = a.z - cb.z, d2 = dx * dx + dz * dz;
                if (d2 >= cr * cr) continue;
                float top = Math.Max(ca.y, cb.y) + (float)Math.Sqrt(cr * cr - d2);
                if (top <= oldBottom + 0.3f && top > ground) { ground = top; on = c; }
            }
            var flags = CollisionFlags.None;
            if (ground > bottom + 1e-5f || (motion.y < 0f && ground >= bottom - 1e-5f))
            {
                transform.position += Vector3.up * (ground - bottom);
                flags = CollisionFlags.CollidedBelow;
                // Unity sends OnControllerColliderHit for each collider touched during Move,
                // sideways too; here it is sent only when landing on another collider, and the hit
                // carries only moveDirection.
                if (!(on is null))
                    SendMessage("OnControllerColliderHit", new ControllerColliderHit(motion), SendMessageOptions.DontRequireReceiver);
            }
            return flags;
        }
    }

    public class ControllerColliderHit
    {
        internal ControllerColliderHit(Vector3 motion) { moveDirection = motion.normalized; }
        public Vector3 moveDirection { get; }
    }

    public class Rigidbody : Component
    {
        [SerializeField] bool m_FreezeRotation;

        /// Moves the object each frame (no gravity, no collisions).
        public Vector3 velocity { get; set; }
        public bool freezeRotation { get => m_FreezeRotation; set => m_FreezeRotation = value; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        internal static readonly Dictionary<(int, int), (Collider a, Collider b)> pairs = new Dictionary<(int, int), (Collider, Collider)>();

        internal static List<Collider> Colliders()
        {
            var r = new List<Collider>();
            foreach (var go in Engine.objects)
                if (go.activeInHierarchy)
                    foreach (var c in go.comps) if (c is Collider col && col.Live) r.Add(col);
            return r;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        /// The nearest collider (triggers too) on the layers of the mask; one the ray starts inside is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            var d = direction.normalized;
            if (d.sqrMagnitude == 0f) return false;
            float best = maxDistance;
            bool any = false;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                c.Shape(out var a, out var b, out var r);
                if (!RayCapsule(origin, d, a, b, r, out var t) || t > best) continue;
                best = t; any = true;
                var p = origin + d * t;
                hitInfo = new RaycastHit { point = p, distance = t, collider = c };
            }
            return any;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);

        static Vector3 Closest(Vector3 p, Vector3 a, Vector3 b)
        {
            var ab = b - a;
            float l = ab.sqrMagnitude;
            return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            var oc = o - c;
            float b = Vector3.Dot(oc, d), h = b * b - (oc.sqrMagnitude - r * r);
            t = h < 0f ? -1f : -b - (float)Math.Sqrt(h);
            return t >= 0f;
        }

        static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t)
        {
            t = float.MaxValue;
            if ((o - Closest(o, a, b)).sqrMagnitude <= r * r) return false;
            if (RaySphere(o, d, a, r, out var ta)) t = ta;
            if (RaySphere(o, d, b, r, out var tb) && tb < t) t = tb;
            var ba = b - a;
            float baba = ba.sqrMagnitude;
            if (baba > 1e-8f)
            {
                var oa = o - a;
                float bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa), rdoa = Vector3.Dot(d, oa);
                float qa = baba - bard * bard, qb = baba * rdoa - baoa * bard, qc = baba * oa.sqrMagnitude - baoa * baoa - r * r * baba;
                float h = qb * qb - qa * qc;
                if (qa > 1e-8f && h >= 0f)
                {
                    float tc = (-qb - (float)Math.Sqrt(h)) / qa, y = baoa + tc * bard;
                    if (tc >= 0f && y > 0f && y < baba && tc < t) t = tc;
                }
            }
            return t < float.MaxValue;
        }

        static float SegDist2(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = d1.sqrMagnitude, e = d2.sqrMagnitude, f = Vector3.Dot(d2, r), s, t;
            if (a < 1e-9f && e < 1e-9f) return r.sqrMagnitude;
            if (a < 1e-9f) { s = 0f; t = Mathf.Clamp01(f / e); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e < 1e-9f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                else
                {
                    float b = Vector3.Dot(d1, d2), den = a * e - b * b;
                    s = den > 1e-9f ? Mathf.Clamp01((b * f - c * e) / den) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            return ((p1 + d1 * s) - (p2 + d2 * t)).sqrMagnitude;
        }

        static bool HasBody(Collider c) => c is CharacterController || !(c.attachedRigidbody is null);

        /// One physics step: rigidbodies follow their velocity, then trigger enter/exit.
        internal static void Step(float dt)
        {
            foreach (var go in Engine.objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.comps)
                        if (c is Rigidbody rb) go.transform.position += rb.velocity * dt;

            var cols = Colliders();
            var now = new Dictionary<(int, int), (Collider, Collider)>();
            var shapes = new (Vector3 a, Vector3 b, float r)[cols.Count];
            for (int i = 0; i < cols.Count; i++) { cols[i].Shape(out var a, out var b, out var r); shapes[i] = (a, b, r); }
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider x = cols[i], y = cols[j];
                    // Pairs of two solid colliders are skipped, so OnCollisionEnter and
                    // OnCollisionExit are never sent, unlike Unity, where solid contacts involving
                    // a Rigidbody send them.
                    if (!x.isTrigger && !y.isTrigger || ReferenceEquals(x.gameObject, y.gameObject)) continue;
                    if (!HasBody(x) && !HasBody(y)) continue;
                    float rr = shapes[i].r + shapes[j].r;
                    if (SegDist2(shapes[i].a, shapes[i].b, shapes[j].a, shapes[j].b) <= rr * rr)
                        now[x.id < y.id ? (x.id, y.id) : (y.id, x.id)] = (x, y);
                }
            var events = new List<(string, Collider, Collider)>();
            foreach (var kv in now)
                if (!pairs.ContainsKey(kv.Key)) events.Add(("OnTriggerEnter", kv.Value.Item1, kv.Value.Item2));
            foreach (var kv in pairs)
                if (!now.ContainsKey(kv.Key) && kv.Value.a.Live && kv.Value.b.Live) events.Add(("OnTriggerExit", kv.Value.a, kv.Value.b));
            pairs.Clear();
            foreach (var kv in now) pairs[kv.Key] = kv.Value;
            // Only enter and exit messages are sent; Unity also sends OnTriggerStay on each
            // physics step while a pair overlaps.
            foreach (var (msg, x, y) in events)
            {
                Send(x, msg, y);
                Send(y, msg, x);
            }
        }

        static void Send(Collider to, string msg, Collider other)
        {
            if (to.destroyed) return;
            foreach (var c in to.gameObject.comps.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) Engine.Call(b, msg, true, other);
        }
    }
}
