// Stands in for UnityEngine.Time: the frame clock the host advances.
namespace UnityEngine
{
    /// <summary>
    /// A clock the host sets; deltaTime gives fixedDeltaTime while inFixedStep is set.
    /// </summary>
    public static class Time
    {
        internal static double timeExact;
        internal static double realtime;
        internal static float frameDeltaTime;
        internal static bool inFixedStep;

        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; } }
        public static float time { get { return (float)timeExact; } }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float realtimeSinceStartup { get { return (float)realtime; } }
        public static int frameCount { get; internal set; }
    }
}
