// Stands in for UnityEngine.Camera: a perspective projection (60 degrees high) onto the screen, nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float scale = Screen.height / 2f / (p.z * Mathf.Tan(30f * Mathf.Deg2Rad));
            return new Vector3(Screen.width / 2f + p.x * scale, Screen.height / 2f + p.y * scale, p.z);
        }
    }
}
