// Stands in for UnityEngine.Screen and QualitySettings: a fixed 1920x1080 screen, settings kept as values.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class QualitySettings
    {
        public static float shadowDistance;
    }
}
