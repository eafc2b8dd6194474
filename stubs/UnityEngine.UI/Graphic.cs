// Stands in for UnityEngine.UI.Graphic: the tint that Text and Image share; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
