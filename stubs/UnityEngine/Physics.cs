// Stands in for UnityEngine.Physics: ray and overlap queries over the scene's colliders, and the fixed step that moves rigidbodies and sends trigger and collision messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit hit in Hits(origin, direction, maxDistance, layerMask))
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            return found;
        }

        // In the scene's order, not by distance: Unity leaves the order undefined too.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Hits(origin, direction, maxDistance, layerMask).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            return OverlapCapsule(position, position, radius, layerMask);
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = -1)
        {
            return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.Touches(point0, point1, radius)).ToArray();
        }

        static IEnumerable<RaycastHit> Hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 d = direction.normalized;
            if (d == Vector3.zero)
                yield break;
            foreach (Collider c in Colliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Cast(origin, d, out float distance, out Vector3 normal) && distance <= maxDistance)
                    yield return new RaycastHit { point = origin + d * distance, normal = normal, distance = distance, collider = c };
        }

        // Enabled colliders on active scene objects; triggers included, as Unity's queries hit triggers by default.
        static List<Collider> Colliders()
        {
            var found = new List<Collider>();
            foreach (GameObject go in GameObject.SceneObjects)
                if (go.activeInHierarchy)
                    found.AddRange(go.GetComponents<Collider>().Where(c => c.enabled));
            return found;
        }

        // Moves the rigidbodies, then compares the overlapping pairs with the last step's: a new pair gets
        // OnTriggerEnter (one side a trigger) or OnCollisionEnter (two solids, one with a Rigidbody), a kept
        // trigger pair OnTriggerStay, a trigger pair gone apart, disabled, deactivated or destroyed OnTriggerExit.
        internal static void Step(float dt)
        {
            foreach (GameObject go in GameObject.SceneObjects)
                if (go.activeInHierarchy)
                    foreach (Rigidbody body in go.GetComponents<Rigidbody>())
                        if (!body.isKinematic)
                        {
                            if (body.useGravity)
                                body.velocity += gravity * dt;
                            body.transform.position += body.velocity * dt;
                        }

            List<Collider> colliders = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (a.gameObject == b.gameObject || (ra != null && ra == rb) || (!a.isTrigger && !b.isTrigger && ra == null && rb == null))
                        continue;
                    if (a.bounds.Intersects(b.bounds) && a.Touches(b))
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }

            foreach ((Collider a, Collider b) in now)
            {
                bool trigger = a.isTrigger || b.isTrigger;
                if (!touching.Contains((a, b)))
                {
                    if (trigger)
                        SendBoth(a, b, "OnTriggerEnter");
                    else
                    {
                        Send(a, "OnCollisionEnter", new Collision(b));
                        Send(b, "OnCollisionEnter", new Collision(a));
                    }
                }
                else if (trigger)
                    SendBoth(a, b, "OnTriggerStay");
            }
            foreach ((Collider a, Collider b) in touching)
                if (!now.Contains((a, b)) && (a.isTrigger || b.isTrigger))
                    SendBoth(a, b, "OnTriggerExit");
            touching = now;
        }

        static void SendBoth(Collider a, Collider b, string message)
        {
            Send(a, message, b);
            Send(b, message, a);
        }

        // To the collider's object and, when the rigidbody sits on another object, to that one too; never to destroyed or inactive objects.
        static void Send(Collider to, string message, object arg)
        {
            if (to == null || !to.gameObject.activeInHierarchy)
                return;
            to.gameObject.SendMessageNamed(message, arg);
            Rigidbody body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject)
                body.gameObject.SendMessageNamed(message, arg);
        }

        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            return len2 < 1e-10f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        // Distance along the unit direction d from o to the sphere (c, r), infinity for a miss.
        internal static float CastSphere(Vector3 o, Vector3 d, Vector3 c, float r)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), q = Vector3.Dot(m, m) - r * r;
            float disc = b * b - q;
            if (disc < 0f || (q > 0f && b > 0f))
                return float.PositiveInfinity;
            float t = -b - (float)System.Math.Sqrt(disc);
            return t >= 0f ? t : float.PositiveInfinity;
        }
    }
}
