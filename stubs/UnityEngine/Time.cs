// Stand-in for UnityEngine.Time: the clock of EngineLoop's simulated frames (no wall-clock time is read).
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_deltaTime, s_unscaledDeltaTime, s_time, s_unscaledTime, s_fixedTime, s_levelLoadTime;
        internal static bool s_inFixedUpdate;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        public static float deltaTime { get { return s_inFixedUpdate ? fixedDeltaTime : s_deltaTime; } }
        public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
        public static float time { get { return s_inFixedUpdate ? s_fixedTime : s_time; } }
        public static float realtimeSinceStartup { get { return s_unscaledTime; } }
        public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }
        public static int frameCount { get; internal set; }
    }
}
