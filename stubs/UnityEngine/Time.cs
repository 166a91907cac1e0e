// Stand-in for UnityEngine's Time: simulated time, 1/60 s a frame scaled by timeScale, fixed steps of 0.02 s.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameSeconds = 1f / 60f;

        // Kept in double so that sixty frames make exactly one second.
        internal static double sTime, sUnscaledTime, sFixedTime;
        internal static float sDeltaTime;
        internal static bool sInFixedStep;
        static int sFrameCount;
        static float sTimeScale = 1f;

        /// <summary>The current time, the fixed-step time while FixedUpdate runs.</summary>
        internal static double Now { get { return sInFixedStep ? sFixedTime : sTime; } }

        public static float time { get { return (float)Now; } }

        public static float deltaTime { get { return sInFixedStep ? fixedDeltaTime : sDeltaTime; } }

        public static float fixedDeltaTime { get { return 0.02f; } }

        /// <summary>The time the last fixed step began.</summary>
        public static float fixedTime { get { return (float)sFixedTime; } }

        public static float unscaledTime { get { return (float)sUnscaledTime; } }

        public static float unscaledDeltaTime { get { return FrameSeconds; } }

        public static float realtimeSinceStartup { get { return (float)sUnscaledTime; } }

        public static int frameCount { get { return sFrameCount; } }

        public static float timeScale
        {
            get { return sTimeScale; }
            set { sTimeScale = value < 0f ? 0f : value; }
        }

        /// <summary>Starts a new frame: advances the clocks.</summary>
        internal static void Advance()
        {
            sFrameCount++;
            sUnscaledTime += FrameSeconds;
            sDeltaTime = FrameSeconds * sTimeScale;
            sTime += (double)FrameSeconds * sTimeScale;
        }

        /// <summary>Takes the next fixed step if one is due by the frame's time.</summary>
        internal static bool NextFixedStep()
        {
            if (sFixedTime + 0.02 > sTime + 1e-9)
                return false;
            sFixedTime += 0.02;
            return true;
        }
    }
}
