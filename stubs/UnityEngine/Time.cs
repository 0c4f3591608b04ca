// Engine stand-in: Time advances a fixed step each frame, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly this long, where Unity measures each frame's real duration.
        /// </summary>
        internal const float FrameStep = 1f / 30f;
        private static float s_Time, s_Unscaled, s_DeltaTime;

        public static float deltaTime { get { return s_DeltaTime; } }
        public static float smoothDeltaTime { get { return s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return FrameStep; } }
        public static float time { get { return s_Time; } }
        public static float realtimeSinceStartup { get { return s_Unscaled; } }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance()
        {
            s_DeltaTime = FrameStep * timeScale;
            s_Time += s_DeltaTime;
            s_Unscaled += FrameStep;
        }

        internal static void ResetClock()
        {
            s_Time = s_Unscaled = s_DeltaTime = 0f;
            timeScale = 1f;
        }
    }
}
