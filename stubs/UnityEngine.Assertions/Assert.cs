// Stands in for UnityEngine.Assertions, which src/ imports but does not call.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
