// Stands in for UnityEngine.EventSystems.EventSystem: only a component to name; no input is routed.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}
