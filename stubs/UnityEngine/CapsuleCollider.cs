// Stands in for UnityEngine.CapsuleCollider: always along the object's up axis (Unity's default direction, Y).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;

        internal override bool Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            Vector3 half = transform.up * Mathf.Max(0f, height * Mathf.Abs(s.y) / 2f - r);
            Vector3 c = World(center);
            a = c - half;
            b = c + half;
            return true;
        }
    }
}
