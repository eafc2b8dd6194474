// Stands in for UnityEngine.RaycastHit: where a ray met a collider.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        // As in Unity: the rigidbody's transform when the collider has one, else the collider's.
        public Transform transform
        {
            get
            {
                if (collider == null)
                    return null;
                Rigidbody body = collider.attachedRigidbody;
                return body != null ? body.transform : collider.transform;
            }
        }
    }
}
