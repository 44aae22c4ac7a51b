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
                CoreRuntime.RunPhase("FixedUpdate");
            }
            Time.time = (float)s_time;
            Time.deltaTime = dt;
            CoreRuntime.RunPhase("Update");
            CoreRuntime.RunCoroutines();
            CoreRuntime.RunPhase("LateUpdate");
            CoreRuntime.RunPendingDestroys();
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
        static readonly Dictionary<KeyCode, int> s_down = new Dictionary<KeyCode, int>();

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.TryGetValue(key, out int f) && f == Time.frameCount;

        // Host hook (not Unity API): press or release a key. GetKeyDown answers true during the next frame run.
        public static void SetKey(KeyCode key, bool down)
        {
            if (!down) s_held.Remove(key);
            else if (s_held.Add(key)) s_down[key] = Time.frameCount + 1;
        }

        internal static void Clear()
        {
            s_held.Clear();
            s_down.Clear();
        }
    }

    // The keys the game and the jobs press, with Unity's values.
    public enum KeyCode { None = 0, Tab = 9, Escape = 27, E = 101, J = 106, U = 117, LeftControl = 306, Mouse0 = 323 }

    public static class Application
    {
        public static void OpenURL(string url) => System.Console.WriteLine("Application.OpenURL: " + url);
    }

    // Unity's log, printed to the console.
    public static class Debug
    {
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
