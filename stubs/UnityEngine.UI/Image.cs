// Stands in for UnityEngine.UI.Image: its sprite and fill amount, kept as state.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }
}
