// Stands in for UnityEngine.UI.ToggleGroup: of its toggles one is on; another one going on switches
// it off, and it is not switched off by itself.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }
}
