// Stands in for UnityEngine.Collider: a shape in world space that the physics queries and steps test.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // Sphere and capsule are a segment a-b swept by radius r; a box answers false and uses its bounds.
        internal virtual bool Segment(out Vector3 a, out Vector3 b, out float r)
        {
            a = b = Vector3.zero;
            r = 0f;
            return false;
        }

        internal virtual Bounds Box() { return new Bounds(); }

        public Bounds bounds
        {
            get
            {
                if (!Segment(out Vector3 a, out Vector3 b, out float r))
                    return Box();
                Vector3 min = new Vector3(Mathf.Min(a.x, b.x) - r, Mathf.Min(a.y, b.y) - r, Mathf.Min(a.z, b.z) - r);
                Vector3 max = new Vector3(Mathf.Max(a.x, b.x) + r, Mathf.Max(a.y, b.y) + r, Mathf.Max(a.z, b.z) + r);
                return new Bounds((min + max) / 2f, max - min);
            }
        }

        internal Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        // The point of the shape nearest to p; p itself when it is inside.
        internal Vector3 Closest(Vector3 p)
        {
            if (!Segment(out Vector3 a, out Vector3 b, out float r))
                return Box().ClosestPoint(p);
            Vector3 q = Physics.ClosestOnSegment(p, a, b);
            Vector3 d = p - q;
            float m = d.magnitude;
            return m <= r ? p : q + d * (r / m);
        }

        // Whether the segment a-b swept by radius r touches this shape (the distance along it is convex, so a ternary search finds its least).
        internal bool Touches(Vector3 a, Vector3 b, float r)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++)
            {
                float t1 = lo + (hi - lo) / 3f, t2 = hi - (hi - lo) / 3f;
                if (Gap(a + (b - a) * t1) < Gap(a + (b - a) * t2))
                    hi = t2;
                else
                    lo = t1;
            }
            return Gap(a + (b - a) * ((lo + hi) / 2f)) <= r;
        }

        float Gap(Vector3 p) { return (p - Closest(p)).magnitude; }

        internal bool Touches(Collider other)
        {
            if (other.Segment(out Vector3 a, out Vector3 b, out float r))
                return Touches(a, b, r);
            if (Segment(out a, out b, out r))
                return other.Touches(a, b, r);
            return Box().Intersects(other.Box());
        }

        // The distance along the unit direction d at which a ray from o enters this shape; a ray starting inside misses, as in Unity.
        internal bool Cast(Vector3 o, Vector3 d, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            if (Gap(o) <= 0f)
                return false;
            if (!Segment(out Vector3 a, out Vector3 b, out float r))
                return Box().Cast(o, d, out distance, out normal);
            distance = Mathf.Min(Physics.CastSphere(o, d, a, r), Physics.CastSphere(o, d, b, r));
            Vector3 axis = b - a;
            float length = axis.magnitude;
            if (length > 1e-5f)
            {
                Vector3 u = axis / length;
                Vector3 dp = d - u * Vector3.Dot(d, u);
                Vector3 mp = (o - a) - u * Vector3.Dot(o - a, u);
                float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(mp, dp), qc = Vector3.Dot(mp, mp) - r * r;
                float disc = qb * qb - qa * qc;
                if (qa > 1e-10f && disc >= 0f)
                {
                    float t = (-qb - (float)System.Math.Sqrt(disc)) / qa;
                    float s = Vector3.Dot(o + d * t - a, u);
                    if (t >= 0f && s >= 0f && s <= length && t < distance)
                        distance = t;
                }
            }
            if (float.IsPositiveInfinity(distance))
                return false;
            Vector3 point = o + d * distance;
            normal = (point - Physics.ClosestOnSegment(point, a, b)).normalized;
            return true;
        }

        // The world center of a local point, scaled and turned with the object.
        internal Vector3 World(Vector3 local)
        {
            return transform.position + transform.rotation * Vector3.Scale(local, transform.lossyScale);
        }
    }
}
