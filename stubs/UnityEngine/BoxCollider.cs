// Stands in for UnityEngine.BoxCollider: axis-aligned in world space after position and scale; the object's rotation is ignored.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds Box()
        {
            Vector3 s = Vector3.Scale(size, transform.lossyScale);
            return new Bounds(World(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }
    }
}
