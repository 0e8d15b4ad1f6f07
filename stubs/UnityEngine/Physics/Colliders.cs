// Stand-in for UnityEngine.Collider and its shapes (Unity engine is not here): box, sphere and capsule volumes for ray casts and overlap messages.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal override void EngineAwake() { PhysicsWorld.Register(this); }

        // Rounded shapes are a core segment (a point for a sphere) grown by a radius; a box has no radius.
        internal virtual float CoreRadius { get { return 0f; } }
        internal virtual Vector3 CoreClosest(Vector3 p) { return transform.position; }

        // Outward normal at a point on (or inside) the shape.
        internal virtual Vector3 NormalAt(Vector3 p)
        {
            Vector3 d = p - CoreClosest(p);
            return d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up;
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds;
            Vector3 lo = b.min, hi = b.max;
            return new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z));
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 q = CoreClosest(position);
            Vector3 d = position - q;
            float r = CoreRadius;
            return d.magnitude <= r ? position : q + d.normalized * r;
        }

        // Rounded shapes: the first point along the ray within CoreRadius of the core; a ray starting inside misses.
        internal virtual bool Cast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float r = CoreRadius;
            Vector3 o = ray.origin, dir = ray.direction;
            if ((o - CoreClosest(o)).magnitude <= r)
                return false;
            float t = 0f;
            for (int i = 0; i < 24; i++)
                t = Mathf.Clamp(Vector3.Dot(CoreClosest(o + dir * t) - o, dir), 0f, maxDistance);
            Vector3 p = o + dir * t;
            if ((p - CoreClosest(p)).magnitude > r)
                return false;
            float lo = 0f, hi = t;
            for (int i = 0; i < 40; i++)
            {
                float mid = (lo + hi) * 0.5f;
                Vector3 m = o + dir * mid;
                if ((m - CoreClosest(m)).magnitude > r)
                    lo = mid;
                else
                    hi = mid;
            }
            distance = hi;
            normal = NormalAt(o + dir * hi);
            return true;
        }

        internal float MaxScale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        Vector3 HalfSize { get { return Vector3.Scale(size * 0.5f, Abs(transform.lossyScale)); } }

        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        // Box space: origin at the box centre, unit axes along the box, no scale.
        Vector3 ToBox(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - transform.TransformPoint(center)); }
        Vector3 FromBox(Vector3 p) { return transform.TransformPoint(center) + transform.rotation * p; }

        public override Bounds bounds
        {
            get
            {
                Vector3 h = HalfSize;
                Quaternion r = transform.rotation;
                Vector3 e = Abs(r * new Vector3(h.x, 0f, 0f)) + Abs(r * new Vector3(0f, h.y, 0f)) + Abs(r * new Vector3(0f, 0f, h.z));
                return new Bounds(transform.TransformPoint(center), e * 2f);
            }
        }

        internal override Vector3 CoreClosest(Vector3 p)
        {
            Vector3 l = ToBox(p), h = HalfSize;
            return FromBox(new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z)));
        }

        internal override Vector3 NormalAt(Vector3 p)
        {
            Vector3 l = ToBox(p), h = HalfSize;
            Vector3 gap = new Vector3(h.x - Math.Abs(l.x), h.y - Math.Abs(l.y), h.z - Math.Abs(l.z));
            Vector3 n = gap.x <= gap.y && gap.x <= gap.z ? new Vector3(Math.Sign(l.x), 0f, 0f)
                : gap.y <= gap.z ? new Vector3(0f, Math.Sign(l.y), 0f) : new Vector3(0f, 0f, Math.Sign(l.z));
            if (n.sqrMagnitude == 0f)
                n = Vector3.up;
            return transform.rotation * n;
        }

        internal override bool Cast(Ray ray, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 lo = ToBox(ray.origin), ld = Quaternion.Inverse(transform.rotation) * ray.direction, lh = HalfSize;
            float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, h = { lh.x, lh.y, lh.z };
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -h[i] || o[i] > h[i])
                        return false;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2)
                    (t1, t2) = (t2, t1);
                if (t1 > tNear)
                {
                    tNear = t1;
                    axis = i;
                }
                tFar = Math.Min(tFar, t2);
            }
            if (axis < 0 || tNear > tFar || tNear < 0f || tNear > maxDistance)
                return false;
            float s = -Math.Sign(d[axis]);
            var n = axis == 0 ? new Vector3(s, 0f, 0f) : axis == 1 ? new Vector3(0f, s, 0f) : new Vector3(0f, 0f, s);
            distance = tNear;
            normal = transform.rotation * n;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override float CoreRadius { get { return radius * MaxScale; } }
        internal override Vector3 CoreClosest(Vector3 p) { return transform.TransformPoint(center); }

        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * CoreRadius)); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override float CoreRadius { get { return radius * MaxScale; } }

        void Segment(out Vector3 a, out Vector3 b)
        {
            float half = Math.Max(0f, height * 0.5f - radius);
            var axis = direction == 0 ? new Vector3(half, 0f, 0f) : direction == 2 ? new Vector3(0f, 0f, half) : new Vector3(0f, half, 0f);
            a = transform.TransformPoint(center - axis);
            b = transform.TransformPoint(center + axis);
        }

        internal override Vector3 CoreClosest(Vector3 p)
        {
            Segment(out Vector3 a, out Vector3 b);
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            return len2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        public override Bounds bounds
        {
            get
            {
                Segment(out Vector3 a, out Vector3 b);
                float r = CoreRadius;
                Vector3 lo = new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)) - Vector3.one * r;
                Vector3 hi = new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)) + Vector3.one * r;
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }
}
