// Stands in for UnityEngine.Collision: what OnCollisionEnter gets, the other collider.
namespace UnityEngine
{
    public class Collision
    {
        public readonly Collider collider;

        internal Collision(Collider collider) { this.collider = collider; }

        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }
}
