// Plain stand-in for the Unity engine: input that the host sets. GetKeyDown, GetKeyUp,
// GetMouseButtonDown and GetMouseButtonUp report the change since the previous frame; touches last
// one frame.
// Host-only members: Input.SetKey, Input.SetMouseButton, Input.SetTouches, and the setters of
// mousePosition and acceleration.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None,
        D,
        Alpha1,
        Alpha2,
        Alpha3,
        Alpha4,
        UpArrow,
        DownArrow,
        Escape
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
        static HashSet<int> buttons = new HashSet<int>();
        static HashSet<int> previousButtons = new HashSet<int>();
        static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !previousKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && previousKeys.Contains(key); }
        public static bool GetMouseButton(int button) { return buttons.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return buttons.Contains(button) && !previousButtons.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return !buttons.Contains(button) && previousButtons.Contains(button); }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held) keys.Add(key); else keys.Remove(key);
        }

        public static void SetMouseButton(int button, bool held)
        {
            if (held) buttons.Add(button); else buttons.Remove(button);
        }

        // The touches of the next frame.
        public static void SetTouches(params Touch[] frameTouches)
        {
            touches = frameTouches;
        }

        internal static void EndFrame()
        {
            previousKeys = new HashSet<KeyCode>(keys);
            previousButtons = new HashSet<int>(buttons);
            touches = new Touch[0];
        }

        internal static void Reset()
        {
            keys.Clear();
            buttons.Clear();
            EndFrame();
            mousePosition = acceleration = Vector3.zero;
        }
    }
}
