// Stand-in for UnityEngine's Time, Input, KeyCode, Application, Debug, PlayerPrefs and GUIUtility, plus StandInLoop:
// the host's hooks (not Unity API) that run one frame, reset the world and press keys. Not Unity's code.

namespace UnityEngine
{
    using System;
    using System.Collections.Generic;

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        // Host time: advances with each frame the host runs, not with the wall clock.
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    // Host hooks: the example and the tests drive the game loop through these.
    public static class StandInLoop
    {
        internal static double s_time, s_fixedTime, s_unscaled;

        // One frame: time advances, then Start (for new behaviours), FixedUpdate (per fixedDeltaTime of game time),
        // Update, coroutines, LateUpdate, and the Destroys that are due.
        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            s_unscaled += deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime = Time.realtimeSinceStartup = (float)s_unscaled;
            float dt = deltaTime * Time.timeScale;
            s_time += dt;

            CoreRuntime.RunPhase(null);
            float step = Time.fixedDeltaTime;
            while (step > 0f && s_fixedTime + step <= s_time + 1e-6)
            {
                s_fixedTime += step;
                Time.time = (float)s_fixedTime;
                Time.deltaTime = step;
                CoreRuntime.RunPhase(m => m.FixedUpdate);
            }
            Time.time = (float)s_time;
            Time.deltaTime = dt;
            CoreRuntime.RunPhase(m => m.Update);
            CoreRuntime.RunCoroutines();
            CoreRuntime.RunPhase(m => m.LateUpdate);
            CoreRuntime.RunPendingDestroys(false);
            CoreRuntime.Compact();
        }

        // Runs frames of deltaTime until 'seconds' of unscaled time have passed.
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            for (double end = s_unscaled + seconds - 1e-6; s_unscaled < end;) Step(deltaTime);
        }

        // Destroys every object at once (OnDisable/OnDestroy run) and sets input, Random and PlayerPrefs back to the start.
        // The clock goes on, as the game's does from one world to the next.
        public static void Reset()
        {
            CoreRuntime.ResetAll();
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Input.Clear();
            Random.InitState(1);
            PlayerPrefs.s_values.Clear();
            GUIUtility.systemCopyBuffer = "";
        }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> s_down = new Dictionary<KeyCode, int>(), s_up = new Dictionary<KeyCode, int>();

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.TryGetValue(key, out int f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => s_up.TryGetValue(key, out int f) && f == Time.frameCount;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        // Host hook (not Unity API): press or release a key. GetKeyDown/GetKeyUp answer true during the next frame run.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && s_held.Add(key)) s_down[key] = Time.frameCount + 1;
            else if (!down && s_held.Remove(key)) s_up[key] = Time.frameCount + 1;
        }

        internal static void Clear()
        {
            s_held.Clear();
            s_down.Clear();
            s_up.Clear();
        }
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
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        CapsLock = 301, RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public static class Application
    {
        public static void OpenURL(string url) => System.Console.WriteLine("Application.OpenURL: " + url);
    }

    // Unity's log, printed to the console.
    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
        public static void LogWarning(object message) => System.Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => System.Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => System.Console.WriteLine("Exception: " + exception);
    }

    // In memory only.
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();
        public static string GetString(string key, string defaultValue) => s_values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => s_values[key] = value;
    }

    // The clipboard: a plain string the host sets.
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
