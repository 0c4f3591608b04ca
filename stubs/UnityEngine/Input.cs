// Engine stand-in: Input holds the touches, keys, buttons and axes that the host or a test sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Touch[] s_Touches = new Touch[0];
        internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        internal static readonly HashSet<string> s_Buttons = new HashSet<string>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }
        public static bool GetButton(string buttonName) { return s_Buttons.Contains(buttonName); }
        /// <summary>
        /// An unknown axis gives 0 here; Unity throws an ArgumentException.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return s_Axes.TryGetValue(axisName, out var v) ? v : 0f; }
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    /// <summary>
    /// Only None and Escape exist here; Unity's KeyCode has many more.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }
}
