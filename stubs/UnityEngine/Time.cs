// Stands in for UnityEngine.Time: game time advanced by the EngineLoop, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_time, s_deltaTime, s_unscaledTime, s_unscaledDeltaTime, s_fixedTime;
        internal static int s_frameCount;
        internal static bool s_inFixedStep;
        static float s_timeScale = 1f;

        internal static void Reset()
        {
            s_time = s_deltaTime = s_unscaledTime = s_unscaledDeltaTime = s_fixedTime = 0f;
            s_frameCount = 0;
            s_inFixedStep = false;
            s_timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        // Inside FixedUpdate, time and deltaTime are the fixed step's, as in Unity.
        public static float time { get { return s_inFixedStep ? s_fixedTime : s_time; } }
        public static float deltaTime { get { return s_inFixedStep ? fixedDeltaTime : s_deltaTime; } }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0 ? 0 : value; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return s_fixedTime; } }
        public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
        public static float unscaledTime { get { return s_unscaledTime; } }
        // The loop's clock, not the wall clock, so runs are repeatable.
        public static float realtimeSinceStartup { get { return s_unscaledTime; } }
        public static float timeSinceLevelLoad { get { return s_time; } }
        public static int frameCount { get { return s_frameCount; } }
    }
}
