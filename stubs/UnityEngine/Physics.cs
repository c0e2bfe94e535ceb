// Stand-in for the Unity engine: colliders, the character controller, raycasts and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 min
        {
            get { return center - extents; }
        }

        public Vector3 max
        {
            get { return center + extents; }
        }

        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = Vector3.Min(min, point), hi = Vector3.Max(max, point);
            center = (lo + hi) * 0.5f;
            extents = (hi - lo) * 0.5f;
        }

        public bool Intersects(Bounds other)
        {
            return min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y
                && min.z <= other.max.z && max.z >= other.min.z;
        }

        public bool Contains(Vector3 p)
        {
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        }

        /// <summary>Slab test: the entry distance and the normal of the face entered.</summary>
        internal bool IntersectRay(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int a = 0; a < 3; a++)
            {
                if (Math.Abs(dir[a]) < 1e-9f)
                {
                    if (origin[a] < min[a] || origin[a] > max[a])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (min[a] - origin[a]) / dir[a], t2 = (max[a] - origin[a]) / dir[a];
                if (t1 > t2)
                    (t1, t2) = (t2, t1);
                if (t1 > near)
                {
                    near = t1;
                    normal = Vector3.zero;
                    normal[a] = -Math.Sign(dir[a]);
                }
                far = Math.Min(far, t2);
            }
            distance = near;
            return near <= far && near >= 0f;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        internal bool Active
        {
            get { return m_Enabled && !m_Destroyed && gameObject.InScene && gameObject.activeInHierarchy; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        internal virtual bool Raycast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            Bounds b = bounds;
            if (b.Contains(origin))
            {
                distance = 0f;
                normal = Vector3.zero;
                return false;
            }
            return b.IntersectRay(origin, dir, out distance, out normal);
        }

        /// <summary>The solid boxes of this collider that touch the region.</summary>
        internal virtual void Boxes(Bounds region, List<Bounds> into)
        {
            if (bounds.Intersects(region))
                into.Add(bounds);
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
                Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;
        Vector3[] m_Vertices;
        int[] m_Triangles;
        Vector3[] m_World;
        Bounds[] m_TriangleBounds;
        Bounds m_Bounds;
        Vector3 m_BakedPosition;
        Quaternion m_BakedRotation;

        /// <summary>The mesh is copied when it is assigned, so later changes to it do not reach
        /// the collider.</summary>
        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set
            {
                m_Mesh = value;
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.vertices.Clone();
                m_Triangles = value == null ? new int[0] : (int[])value.triangles.Clone();
                m_World = null;
            }
        }

        void Bake()
        {
            if (m_Vertices == null)
                sharedMesh = m_Mesh;
            if (m_World != null && m_BakedPosition == transform.position && m_BakedRotation == transform.rotation)
                return;
            m_BakedPosition = transform.position;
            m_BakedRotation = transform.rotation;
            m_World = m_Vertices.Select(v => transform.TransformPoint(v)).ToArray();
            m_Bounds = new Bounds(m_World.Length > 0 ? m_World[0] : transform.position, Vector3.zero);
            foreach (Vector3 v in m_World)
                m_Bounds.Encapsulate(v);
            m_TriangleBounds = new Bounds[m_Triangles.Length / 3];
            for (int i = 0; i < m_TriangleBounds.Length; i++)
            {
                Bounds tb = new Bounds(m_World[m_Triangles[i * 3]], Vector3.zero);
                tb.Encapsulate(m_World[m_Triangles[i * 3 + 1]]);
                tb.Encapsulate(m_World[m_Triangles[i * 3 + 2]]);
                m_TriangleBounds[i] = tb;
            }
        }

        public override Bounds bounds
        {
            get
            {
                Bake();
                return m_Bounds;
            }
        }

        internal override bool Raycast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            distance = float.MaxValue;
            normal = Vector3.zero;
            Bake();
            Bounds grown = m_Bounds;
            grown.extents += Vector3.one * 1e-3f;
            if (!grown.Contains(origin) && !grown.IntersectRay(origin, dir, out float _, out Vector3 _))
                return false;
            for (int i = 0; i < m_Triangles.Length; i += 3)
            {
                Vector3 a = m_World[m_Triangles[i]], b = m_World[m_Triangles[i + 1]], c = m_World[m_Triangles[i + 2]];
                Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(dir, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-9f)
                    continue;
                Vector3 s = origin - a;
                float u = Vector3.Dot(s, p) / det;
                Vector3 q = Vector3.Cross(s, e1);
                float v = Vector3.Dot(dir, q) / det, t = Vector3.Dot(e2, q) / det;
                if (u < 0f || v < 0f || u + v > 1f || t < 0f || t >= distance)
                    continue;
                distance = t;
                normal = Vector3.Cross(e1, e2).normalized;
                // Both faces of a triangle are hit, and the normal is turned to face the ray;
                // Unity mesh colliders ignore back faces by default, since queriesHitBackfaces is
                // false.
                if (Vector3.Dot(normal, dir) > 0f)
                    normal = -normal;
            }
            return distance < float.MaxValue;
        }

        internal override void Boxes(Bounds region, List<Bounds> into)
        {
            if (!bounds.Intersects(region))
                return;
            foreach (Bounds tb in m_TriangleBounds)
                if (tb.Intersects(region))
                    into.Add(tb);
        }
    }

    /// <summary>
    /// A capsule moved as the box of half extents (radius, height / 2, radius) around its centre,
    /// one axis at a time, stopping at solid colliders.
    /// </summary>
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        [NonSerialized] bool m_Grounded;
        [NonSerialized] Vector3 m_Velocity;

        public bool isGrounded
        {
            get { return m_Grounded; }
        }

        public Vector3 velocity
        {
            get { return m_Velocity; }
        }

        public override Bounds bounds
        {
            get { return new Bounds(transform.position + center, new Vector3(radius * 2f, height, radius * 2f)); }
        }

        /// <summary>
        /// A solid box across the path stops that axis outright; unlike Unity's controller, nothing
        /// here climbs steps up to stepOffset, limits or slides on slopes, or keeps a skin width.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!Active)
                return CollisionFlags.None;
            const float skin = 1e-3f;
            Vector3 start = transform.position;
            Bounds box = bounds;
            Bounds region = box;
            region.extents += new Vector3(Math.Abs(motion.x), Math.Abs(motion.y), Math.Abs(motion.z)) + Vector3.one * 0.01f;
            List<Bounds> solids = new List<Bounds>();
            foreach (Collider c in Host.s_Colliders.ToList())
                if (c != this && !c.isTrigger && c.Active && c.gameObject != gameObject)
                    c.Boxes(region, solids);
            CollisionFlags flags = CollisionFlags.None;
            foreach (int a in new[] { 1, 0, 2 })
            {
                float d = motion[a];
                if (d == 0f)
                    continue;
                float allowed = d;
                foreach (Bounds o in solids)
                {
                    bool across = true;
                    for (int other = 0; other < 3; other++)
                        if (other != a && (o.min[other] >= box.max[other] - skin || o.max[other] <= box.min[other] + skin))
                            across = false;
                    if (!across)
                        continue;
                    if (d > 0f && o.min[a] >= box.max[a] - skin)
                        allowed = Math.Min(allowed, Math.Max(0f, o.min[a] - box.max[a]));
                    else if (d < 0f && o.max[a] <= box.min[a] + skin)
                        allowed = Math.Max(allowed, Math.Min(0f, o.max[a] - box.min[a]));
                }
                if (allowed != d)
                    flags |= a != 1 ? CollisionFlags.Sides : d < 0f ? CollisionFlags.Below : CollisionFlags.Above;
                Vector3 shift = Vector3.zero;
                shift[a] = allowed;
                box.center += shift;
            }
            transform.position = start + (box.center - bounds.center);
            m_Grounded = (flags & CollisionFlags.Below) != 0;
            m_Velocity = (transform.position - start) / Time.deltaTime;
            return flags;
        }
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> s_Overlaps = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            Vector3 dir = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Host.s_Colliders.Where(c => c.Active).ToList())
                if (c.Raycast(origin, dir, out float distance, out Vector3 normal) && distance <= maxDistance)
                    hits.Add(new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = c });
            // The hits are sorted nearest first, whereas Unity leaves the order of RaycastAll
            // results undefined.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>
        /// Sends OnTriggerEnter/OnTriggerExit to both objects for each trigger that starts or
        /// stops overlapping another collider; two mesh colliders (which never move) are not paired.
        /// </summary>
        internal static void Step()
        {
            // No Rigidbody is needed for a pair, and only enter and exit are sent; Unity needs a
            // Rigidbody on one side for trigger messages and also sends OnTriggerStay on each
            // physics step.
            List<Collider> active = Host.s_Colliders.Where(c => c.Active).ToList();
            List<Collider> moving = active.Where(c => !(c is MeshCollider)).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider t in active.Where(c => c.isTrigger))
            {
                Bounds tb = t.bounds;
                foreach (Collider other in t is MeshCollider ? moving : active)
                    if (other != t && other.gameObject != t.gameObject && tb.Intersects(other.bounds))
                        now.Add((t, other));
            }
            foreach (var pair in now.Where(p => !s_Overlaps.Contains(p)).ToList())
                Message(pair, "OnTriggerEnter");
            foreach (var pair in s_Overlaps.Where(p => !now.Contains(p)).ToList())
                Message(pair, "OnTriggerExit");
            s_Overlaps = now;
        }

        static void Message((Collider trigger, Collider other) pair, string name)
        {
            if (!pair.trigger.m_Destroyed)
                foreach (MonoBehaviour mb in pair.trigger.gameObject.GetComponents<MonoBehaviour>())
                    Host.Send(mb, name, pair.other);
            if (!pair.other.m_Destroyed)
                foreach (MonoBehaviour mb in pair.other.gameObject.GetComponents<MonoBehaviour>())
                    Host.Send(mb, name, pair.trigger);
        }
    }
}
