// Stand-in for the Unity engine (UnityEngine): Time (a fixed 1/60 s frame step, driven by Engine).
namespace UnityEngine
{
    public partial class Time
    {
        internal const float FrameStep = 1f / 60f;

        private static float s_TimeScale = 1f;
        /// <summary>
        /// This starts at 1/60 s, where Unity's default fixed step is 0.02 s.
        /// </summary>
        private static float s_FixedDeltaTime = FrameStep;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Unity smooths this over recent frames; here it is just deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float time { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        public static float fixedDeltaTime
        {
            get => s_FixedDeltaTime;
            set => s_FixedDeltaTime = value <= 0f ? 0.0001f : value;
        }

        internal static void ResetAll()
        {
            s_TimeScale = 1f;
            s_FixedDeltaTime = FrameStep;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            fixedTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }
}
