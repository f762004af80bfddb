// Stand-in for UnityEngine.Collider2D, BoxCollider2D, CircleCollider2D and PolygonCollider2D: world-space boxes and circles (rotation ignored).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> s_all = new List<Collider2D>();

        public bool isTrigger;
        public Vector2 offset;

        public Collider2D() { s_all.Add(this); }

        // The body that moves this collider: on its own object or the nearest parent.
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal bool Live => (Object)this != null && enabled && !gameObject.m_isAsset && gameObject.activeInHierarchy;

        internal Vector2 Scale2 { get { Vector3 s = transform.lossyScale; return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }

        internal Vector2 WorldCenter
        {
            get { Vector3 p = transform.position; Vector3 s = transform.lossyScale; return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y); }
        }

        // Centre of the world box or circle.
        internal virtual Vector2 Center => WorldCenter;

        // Half extents of the world box (for a circle, of its bounding box).
        internal virtual Vector2 HalfSize => Vector2.zero;

        internal virtual bool IsCircle => false;
        internal float WorldRadius => HalfSize.x;

        public Bounds bounds
        {
            // Unlike Unity, whose bounds enclose the collider's rotated shape, a turned box keeps
            // its unrotated extents here.
            get { Vector2 c = Center, h = HalfSize; return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(h.x * 2f, h.y * 2f, 0f)); }
        }

        /// <summary>
        /// Unlike Unity, which tests the collider's rotated shape, a turned box is tested here as
        /// if unrotated, so a point at the corner of a box turned 45 degrees still counts as
        /// inside.
        /// </summary>
        public virtual bool OverlapPoint(Vector2 point)
        {
            Vector2 d = point - Center, h = HalfSize;
            if (IsCircle) return d.sqrMagnitude <= WorldRadius * WorldRadius;
            return Mathf.Abs(d.x) <= h.x && Mathf.Abs(d.y) <= h.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 HalfSize { get { Vector2 s = Scale2; return new Vector2(size.x * s.x * 0.5f, size.y * s.y * 0.5f); } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool IsCircle => true;

        internal override Vector2 HalfSize { get { Vector2 s = Scale2; float r = radius * Mathf.Max(s.x, s.y); return new Vector2(r, r); } }
    }

    // Overlaps are tested on the polygon's bounding box; OverlapPoint tests the polygon itself.
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        Vector2 Min { get { var m = new Vector2(float.MaxValue, float.MaxValue); foreach (var p in points) { m.x = Mathf.Min(m.x, p.x); m.y = Mathf.Min(m.y, p.y); } return m; } }
        Vector2 Max { get { var m = new Vector2(float.MinValue, float.MinValue); foreach (var p in points) { m.x = Mathf.Max(m.x, p.x); m.y = Mathf.Max(m.y, p.y); } return m; } }

        internal override Vector2 HalfSize
        {
            get { if (points.Length == 0) return Vector2.zero; Vector2 s = Scale2, e = (Max - Min) * 0.5f; return new Vector2(e.x * s.x, e.y * s.y); }
        }

        // The world centre is the middle of the points' box (points are local, around the offset).
        internal override Vector2 Center
        {
            get { Vector2 c = WorldCenter; if (points.Length == 0) return c; Vector2 m = (Max + Min) * 0.5f; Vector3 s = transform.lossyScale; return new Vector2(c.x + m.x * s.x, c.y + m.y * s.y); }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            Vector2 c = WorldCenter; Vector3 s = transform.lossyScale;
            if (s.x == 0f || s.y == 0f) return false;
            var q = new Vector2((point.x - c.x) / s.x, (point.y - c.y) / s.y);
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i], b = points[j];
                if ((a.y > q.y) != (b.y > q.y) && q.x < (b.x - a.x) * (q.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }
    }
}
