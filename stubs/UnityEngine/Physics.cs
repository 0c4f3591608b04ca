// Engine stand-in: physics without a solver. Colliders keep world bounds from their kind and transform;
// Physics.Raycast and the overlap and cast queries test those boxes against the layer mask; each frame
// (EngineHost.s_PhysicsStep) the pairs of enabled colliders on active objects that overlap and of which
// at least one is a trigger get OnTriggerEnter, OnTriggerStay while they last and OnTriggerExit when they
// end (also when a collider is disabled or destroyed). A CharacterController moves its transform and
// stands on the top of the solid colliders below it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        private static int s_NextId;
        internal readonly int m_Id = ++s_NextId;
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        static Collider()
        {
            EngineHost.s_PhysicsStep += Physics.TriggerStep;
        }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal bool IsLive { get { return this && m_Enabled && gameObject.activeInHierarchy; } }

        internal virtual Bounds WorldBounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // The world box around a local box turned, scaled and moved by the transform.
        internal Bounds BoxBounds(Vector3 center, Vector3 size)
        {
            Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
            for (int i = 0; i < 8; i++)
            {
                var p = transform.TransformPoint(center + new Vector3(((i & 1) - 0.5f) * size.x, (((i >> 1) & 1) - 0.5f) * size.y, (((i >> 2) & 1) - 0.5f) * size.z));
                lo = new Vector3(Mathf.Min(lo.x, p.x), Mathf.Min(lo.y, p.y), Mathf.Min(lo.z, p.z));
                hi = new Vector3(Mathf.Max(hi.x, p.x), Mathf.Max(hi.y, p.y), Mathf.Max(hi.z, p.z));
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        internal float MaxScale
        {
            get
            {
                var s = transform.lossyScale;
                return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            }
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = new Vector3(1f, 1f, 1f);

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds WorldBounds { get { return BoxBounds(m_Center, m_Size); } }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private float m_Radius = 0.5f;

        internal override Bounds WorldBounds
        {
            get
            {
                float d = 2f * m_Radius * MaxScale;
                // The box is centred on the transform's position: this stub has no center offset
                // and no public radius, both of which Unity's SphereCollider has.
                return new Bounds(transform.position, new Vector3(d, d, d));
            }
        }
    }

    public class CharacterController : Collider
    {
        private const float SkinWidth = 0.08f;
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private float m_Radius = 0.5f;
        private bool m_IsGrounded;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public bool isGrounded { get { return m_IsGrounded; } }

        // An upright capsule, whatever the rotation.
        internal override Bounds WorldBounds
        {
            get
            {
                var s = transform.lossyScale;
                float r = m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
                return new Bounds(transform.TransformPoint(m_Center), new Vector3(2f * r, Mathf.Max(m_Height * Mathf.Abs(s.y), 2f * r), 2f * r));
            }
        }

        // Moves freely but for a downward move, which stops on the highest top of a solid collider under
        // the capsule that the move reaches (grounded).
        public CollisionFlags Move(Vector3 motion)
        {
            var b = WorldBounds;
            float bottom = b.min.y, floor = float.NegativeInfinity;
            b.center = b.center + new Vector3(motion.x, 0f, motion.z);
            Vector3 blo = b.min, bhi = b.max;
            if (motion.y <= 0f)
                foreach (var c in Physics.Colliders(~0))
                {
                    if (c.isTrigger || Owns(c)) continue;
                    var cb = c.WorldBounds;
                    Vector3 lo = cb.min, hi = cb.max;
                    if (hi.y > bottom + SkinWidth || hi.y < bottom + motion.y || lo.x > bhi.x || hi.x < blo.x || lo.z > bhi.z || hi.z < blo.z) continue;
                    floor = Mathf.Max(floor, hi.y);
                }
            m_IsGrounded = !float.IsNegativeInfinity(floor);
            if (m_IsGrounded) motion.y = floor - bottom;
            transform.position = transform.position + motion;
            return m_IsGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }

        private bool Owns(Collider c)
        {
            for (var t = c.transform; t != null; t = t.parent)
                if (t == transform) return true;
            return false;
        }
    }

    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4,
    }

    public class Rigidbody : Component
    {
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private bool m_UseGravity = true;

        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }

        /// <summary>
        /// Empty: with no simulation there is nothing to wake, whereas Unity's WakeUp forces a
        /// sleeping body awake.
        /// </summary>
        public void WakeUp() { }
    }

    /// <summary>
    /// Only collider, distance and point; Unity's RaycastHit also gives normal, transform and
    /// rigidbody.
    /// </summary>
    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Collider collider { get { return m_Collider; } }
        public float distance { get; set; }
        public Vector3 point { get; set; }
    }

    public static class Physics
    {
        private static Dictionary<(int, int), (Collider, Collider)> s_Touching = new Dictionary<(int, int), (Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        #region queries

        internal static List<Collider> Colliders(int layerMask)
        {
            var list = new List<Collider>();
            foreach (var go in EngineHost.AllGameObjects())
                if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                    foreach (var c in go.m_Components)
                        if (c is Collider col && col.IsLive) list.Add(col);
            return list;
        }

        private static Vector3 Closest(Bounds b, Vector3 p)
        {
            Vector3 lo = b.min, hi = b.max;
            return new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
        }

        // Whether the ray meets the box grown by grow ahead of its origin; enter is negative when it starts inside.
        private static bool Enter(Bounds b, Vector3 grow, Vector3 origin, Vector3 dir, out float enter)
        {
            Vector3 blo = b.min - grow, bhi = b.max + grow;
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z }, lo = { blo.x, blo.y, blo.z }, hi = { bhi.x, bhi.y, bhi.z };
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) { enter = 0f; return false; }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
                tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
            }
            enter = tmin;
            return tmax >= tmin && tmax >= 0f;
        }

        // The nearest collider whose box, grown by grow, the ray enters from outside within maxDistance.
        private static bool Cast(Vector3 origin, Vector3 grow, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            var dir = direction.normalized;
            bool found = false;
            foreach (var c in Colliders(layerMask))
            {
                var b = c.WorldBounds;
                float enter;
                if (!Enter(b, grow, origin, dir, out enter) || enter < 0f || enter > maxDistance || (found && enter >= hitInfo.distance)) continue;
                found = true;
                hitInfo = new RaycastHit { m_Collider = c, distance = enter, point = Closest(b, origin + dir * enter) };
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, Vector3.zero, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, Vector3.zero, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, new Vector3(radius, radius, radius), direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // Every collider the capsule meets on its way; one it overlaps at the start has distance 0 and point zero.
        public static int CapsuleCastNonAlloc(Vector3 point1, Vector3 point2, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
        {
            var mid = (point1 + point2) * 0.5f;
            var half = point2 - mid;
            var grow = new Vector3(Mathf.Abs(half.x) + radius, Mathf.Abs(half.y) + radius, Mathf.Abs(half.z) + radius);
            var dir = direction.normalized;
            int n = 0;
            foreach (var c in Colliders(layerMask))
            {
                if (n == results.Length) break;
                var b = c.WorldBounds;
                float enter;
                if (!Enter(b, grow, mid, dir, out enter) || enter > maxDistance) continue;
                results[n++] = enter < 0f ? new RaycastHit { m_Collider = c } : new RaycastHit { m_Collider = c, distance = enter, point = Closest(b, mid + dir * enter) };
            }
            return n;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, ~0);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Colliders(layerMask).FindAll(c => (Closest(c.WorldBounds, position) - position).sqrMagnitude <= radius * radius).ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results)
        {
            return OverlapSphereNonAlloc(position, radius, results, ~0);
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            var all = OverlapSphere(position, radius, layerMask);
            int n = Math.Min(all.Length, results.Length);
            Array.Copy(all, results, n);
            return n;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask)
        {
            return OverlapSphere(position, radius, layerMask).Length > 0;
        }

        #endregion

        #region triggers

        internal static void TriggerStep()
        {
            var live = Colliders(~0);
            var now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                var a = live[i];
                var ab = a.WorldBounds;
                for (int j = i + 1; j < live.Count; j++)
                {
                    var b = live[j];
                    // No Rigidbody is needed here; in Unity a trigger pair gets these messages
                    // only when at least one side has a Rigidbody or is a CharacterController.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && ab.Intersects(b.WorldBounds))
                        now[a.m_Id < b.m_Id ? (a.m_Id, b.m_Id) : (b.m_Id, a.m_Id)] = (a, b);
                }
            }
            var before = s_Touching;
            s_Touching = now;
            foreach (var pair in now)
                Send(pair.Value, before.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key)) Send(pair.Value, "OnTriggerExit");
        }

        private static void Send((Collider, Collider) pair, string message)
        {
            SendTo(pair.Item1, pair.Item2, message);
            SendTo(pair.Item2, pair.Item1, message);
        }

        // To the scripts of the collider's object and of its rigidbody's object, with the other collider
        // (or without it, to a message declared without a parameter).
        private static void SendTo(Collider self, Collider other, string message)
        {
            if (!self) return;
            var objects = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) objects.Add(body.gameObject);
            foreach (var go in objects)
                foreach (var c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour m) || !m) continue;
                    if (EngineHost.FindMessage(m.GetType(), message, 1) != null) EngineHost.Call(m, message, other);
                    else EngineHost.Call(m, message);
                }
        }

        #endregion
    }
}
