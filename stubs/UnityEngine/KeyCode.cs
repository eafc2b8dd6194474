// Stands in for UnityEngine.KeyCode: the keys src/ reads.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }
}
