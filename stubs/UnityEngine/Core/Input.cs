// Stand-in for Unity's Input: no key is down unless a test or the player presses one (StandIn.Frames.PressKey).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Key queries are fed only by presses queued between frames; each press reads as down and held
    /// for one frame only.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Pause = 19, Space = 32,
        Alpha0 = 48, Alpha2 = 50, Alpha5 = 53, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, L = 108, N = 110,
        O = 111, P = 112, S = 115, T = 116, U = 117, V = 118, X = 120, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282,
        LeftShift = 304, LeftControl = 306
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();

        internal static void Press(KeyCode k) { lock (s_Pressed) s_Pressed.Add(k); }
        internal static void BeginFrame()
        {
            s_Down.Clear(); s_Held.Clear();
            lock (s_Pressed) { foreach (var k in s_Pressed) { s_Down.Add(k); s_Held.Add(k); } s_Pressed.Clear(); }
            inputString = "";
            foreach (var k in s_Down) if (k >= KeyCode.A && k <= KeyCode.Z || k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) inputString += (char)(int)k;
        }
        internal static void ResetAll() { lock (s_Pressed) s_Pressed.Clear(); s_Down.Clear(); s_Held.Clear(); inputString = ""; }

        public static string inputString { get; private set; } = "";
        public static bool anyKey => s_Held.Count > 0;
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        /// <summary>
        /// Always 0, whatever the axis.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
    }
}
