// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode. The host feeds the device's touches and keys
// through HostDevice (stand-in only); as on a phone, a touch is also seen as the left mouse button.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27, O = 111, P = 112 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly List<Touch> s_touches = new List<Touch>();
        internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        internal static Vector3 s_mousePosition;

        public static Vector3 mousePosition { get { return s_mousePosition; } }
        public static int touchCount { get { return s_touches.Count; } }
        public static Touch[] touches { get { return s_touches.ToArray(); } }

        public static Touch GetTouch(int index) { return s_touches[index]; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && s_touches.Exists(t => t.phase == TouchPhase.Began); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_touches.Exists(t => t.phase == TouchPhase.Ended); }
        public static bool GetMouseButton(int button) { return button == 0 && s_touches.Count > 0 && !GetMouseButtonUp(0); }
        public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
    }
}
