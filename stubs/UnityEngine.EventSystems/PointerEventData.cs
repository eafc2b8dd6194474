// Stands in for UnityEngine.EventSystems.PointerEventData: the pointer's screen position.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) { }
    }
}
