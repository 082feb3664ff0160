// Stand-in for the game engine's scripting API (headless: no rendering, no sound, no real physics),
// written from what the game's scripts call. This file: Input, whose state the host sets; the
// "Down"/"Up" edges are found at the start of each frame against the frame before.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static HashSet<string> now = new HashSet<string>(), before = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        // host side
        public static void SetKey(KeyCode key, bool down) => Set(key.ToString(), down);
        public static void SetMouseButton(int button, bool down) => Set("Mouse" + button, down);
        public static void SetButton(string buttonName, bool down) => Set("#" + buttonName, down);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        static void Set(string k, bool down) { if (down) held.Add(k); else held.Remove(k); }

        internal static void BeginFrame() { before = now; now = new HashSet<string>(held); }
        internal static void Reset()
        {
            held.Clear(); now.Clear(); before.Clear(); axes.Clear(); mousePosition = Vector3.zero;
        }

        static bool Down(string k) => now.Contains(k) && !before.Contains(k);
        static bool Up(string k) => !now.Contains(k) && before.Contains(k);

        public static bool GetKey(KeyCode key) => now.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => Down(key.ToString());
        public static bool GetKeyUp(KeyCode key) => Up(key.ToString());
        public static bool GetMouseButtonDown(int button) => Down("Mouse" + button);
        public static bool GetMouseButtonUp(int button) => Up("Mouse" + button);
        public static bool GetButton(string buttonName) => now.Contains("#" + buttonName);
        public static bool GetButtonDown(string buttonName) => Down("#" + buttonName);
        /// <summary>
        /// An axis never set reads 0 here, whereas Unity throws an ArgumentException for an axis
        /// name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        /// <summary>
        /// Returns the same value as GetAxis, while in Unity only GetAxis applies smoothing.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
    }

    public enum KeyCode
    {
        None, Escape,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2,
        RightShift, LeftShift, RightAlt, LeftAlt,
        Mouse0
    }
}
