// Stands in for UnityEngine.TrailRenderer: settings only, no trail is drawn.
namespace UnityEngine
{
    public class TrailRenderer : Renderer
    {
        Gradient gradient = new Gradient();

        public float time = 5f;

        public Gradient colorGradient
        {
            get { return gradient.Copy(); }
            set { gradient = value.Copy(); }
        }

        public void Clear() { }
    }
}
