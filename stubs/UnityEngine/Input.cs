// Stands in for UnityEngine.Input: the keys, mouse and touches the host sets for the current frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static Vector3 pendingMousePosition;
        internal static bool pendingMouseDown;
        internal static Touch[] pendingTouches = new Touch[0];
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static bool mouseDown;
        static bool lastMouseDown;

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }

        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always give false here, unlike Unity, which
        /// reports all three.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown && !lastMouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseDown && lastMouseDown; }

        internal static void NextFrame()
        {
            keys = new HashSet<KeyCode>(pendingKeys);
            pendingKeys.Clear();
            lastMouseDown = mouseDown;
            mouseDown = pendingMouseDown;
            pendingMouseDown = false;
            mousePosition = pendingMousePosition;
            touches = pendingTouches;
            pendingTouches = new Touch[0];
        }

        internal static void Reset()
        {
            pendingKeys.Clear();
            keys.Clear();
            pendingMousePosition = Vector3.zero;
            pendingMouseDown = mouseDown = lastMouseDown = false;
            pendingTouches = touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }
}
