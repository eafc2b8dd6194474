// Stands in for UnityEngine.Rigidbody: a velocity the physics step moves the object by, with gravity; no collision response.
namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse = 1
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;

        // Impulse, the only mode used: an instant change of momentum.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += force / mass;
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            AddForce(transform.rotation * force, mode);
        }
    }
}
