// Stand-in for UnityEngine's Time (Unity engine clock; a fixed 1/60 s step per frame).
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly this here, whereas Unity measures the real time each frame
        /// took.
        /// </summary>
        internal const float FrameStep = 1f / 60f;

        private static float _levelLoadTime;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad => time - _levelLoadTime;

        internal static void Reset()
        {
            time = 0f;
            unscaledTime = 0f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            _levelLoadTime = 0f;
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameStep;
            deltaTime = FrameStep * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
        }

        internal static void OnLevelLoaded()
        {
            _levelLoadTime = time;
        }
    }
}
