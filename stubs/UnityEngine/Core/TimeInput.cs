// Stand-in for UnityEngine (engine core): Time (stepped by EngineHost) and Input (values set by the host or tests).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_FixedTime, s_Unscaled, s_LevelLoad;
        internal static float s_Delta, s_UnscaledDelta;
        internal static bool s_InFixed;
        internal static int s_Frame;
        static float s_TimeScale = 1f, s_FixedDelta = 0.02f;

        internal static double timeAsDouble { get { return s_InFixed ? s_FixedTime : s_Time; } }
        public static float time { get { return (float)timeAsDouble; } }
        public static float deltaTime { get { return s_InFixed ? s_FixedDelta : s_Delta; } }
        public static float fixedDeltaTime { get { return s_FixedDelta; } set { s_FixedDelta = value; } }
        public static float fixedTime { get { return (float)s_FixedTime; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
        /// <summary>
        /// This gives the stepped unscaled time that BeginFrame adds up, not wall-clock time as in
        /// Unity, so it does not advance between frames or while a frame runs.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
        public static float timeSinceLevelLoad { get { return (float)(timeAsDouble - s_LevelLoad); } }
        public static int frameCount { get { return s_Frame; } }

        internal static void Reset()
        {
            s_Time = s_FixedTime = s_Unscaled = s_LevelLoad = 0; s_Delta = s_UnscaledDelta = 0;
            s_InFixed = false; s_Frame = 0; s_TimeScale = 1f; s_FixedDelta = 0.02f;
        }
        internal static void BeginFrame(float step)
        {
            s_Frame++;
            s_UnscaledDelta = step; s_Unscaled += step;
            s_Delta = step * s_TimeScale; s_Time += s_Delta;
        }
        // One more fixed step is due while fixed time lags game time by a whole fixedDeltaTime.
        internal static bool BeginFixedStep()
        {
            if (s_FixedDelta <= 0 || s_FixedTime + s_FixedDelta > s_Time + 1e-6) return false;
            s_FixedTime += s_FixedDelta;
            s_InFixed = true;
            return true;
        }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key) && !s_PrevKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !s_Keys.Contains(key) && s_PrevKeys.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        /// <summary>
        /// An axis name that was never set gives 0 here, while Unity throws an ArgumentException
        /// for an axis that is not set up in the input settings.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return s_Axes.TryGetValue(axisName, out v) ? v : 0f; }
        /// <summary>
        /// This returns the same value GetAxis does; Unity smooths GetAxis and leaves GetAxisRaw
        /// unsmoothed, but here neither is smoothed, so both return exactly what SetAxis stored.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static bool anyKey { get { return s_Keys.Count > 0; } }
        public static bool anyKeyDown { get { foreach (var k in s_Keys) if (!s_PrevKeys.Contains(k)) return true; return false; } }
        public static Vector3 mousePosition { get; set; }   // the setter is the stand-in's

        // Stand-in only: the host and tests press keys and move axes; Down/Up hold for the next frame only.
        public static void SetKey(KeyCode key, bool down) { if (down) s_Keys.Add(key); else s_Keys.Remove(key); }
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        internal static void EndFrame() { s_PrevKeys.Clear(); s_PrevKeys.UnionWith(s_Keys); }
        internal static void Reset() { s_Keys.Clear(); s_PrevKeys.Clear(); s_Axes.Clear(); mousePosition = Vector3.zero; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
