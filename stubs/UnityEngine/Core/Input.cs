// Stand-in for UnityEngine's Input, KeyCode and Touch (Unity legacy input; keys come from the host).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        S = 115,
        W = 119,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        public static bool anyKey => _down.Count > 0;
        public static Vector3 mousePosition { get; internal set; }
        public static bool mousePresent => false;
        public static int touchCount => 0;
        public static Vector3 acceleration => Vector3.zero;

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);

        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out float v) ? v : 0f;

        /// <summary>
        /// Gives the same stored value as GetAxis, while Unity's raw axis skips the smoothing that
        /// its GetAxis applies.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        public static Touch GetTouch(int index) => throw new System.ArgumentException("Index out of bounds.");

        internal static void PressKey(KeyCode key)
        {
            _down.Add(key);
        }

        // An axis value held for the next frame.
        internal static void SetAxis(string axisName, float value)
        {
            _axes[axisName] = value;
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _axes.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }
}
