// Stand-in for UnityEngine.Time (Unity engine, not served by any registry): simulated clocks advanced by Engine.Step, one fixed-length frame at a time.
namespace UnityEngine
{
    public class Time
    {
        private static float s_DeltaTime, s_UnscaledDeltaTime;
        private static bool s_InFixed;

        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void BeginFrame(float frameTime)
        {
            frameCount++;
            s_UnscaledDeltaTime = frameTime;
            s_DeltaTime = frameTime * timeScale;
            time += s_DeltaTime;
            unscaledTime += frameTime;
            // Unlike Unity, where realtimeSinceStartup follows the wall clock, this stub advances
            // it only by each simulated frame's time, so it matches unscaledTime.
            realtimeSinceStartup += frameTime;
        }

        internal static void BeginFixed()
        {
            fixedTime += fixedDeltaTime;
            s_InFixed = true;
        }

        internal static void EndFixed() { s_InFixed = false; }

        internal static void ResetClock()
        {
            s_DeltaTime = s_UnscaledDeltaTime = 0;
            time = unscaledTime = realtimeSinceStartup = fixedTime = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            s_InFixed = false;
        }
    }
}
