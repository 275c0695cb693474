// Stand-in for Unity's UnityEngine.Time on a simulated 60 frames per second clock: a headless version for the game's scripts.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Time advances by exactly 1/60 s per simulated frame, so unscaledDeltaTime and
        /// realtimeSinceStartup follow frame count rather than wall-clock time, unlike Unity, which
        /// measures real elapsed time.
        /// </summary>
        internal const float FrameTime = 1f / 60f;

        private static double _time;
        private static double _unscaledTime;
        private static double _fixedTime;
        private static double _fixedAccumulator;
        private static float _deltaTime;
        private static bool _inFixedStep;

        internal static double TimeDouble => _inFixedStep ? _fixedTime : _time;
        internal static double UnscaledTimeDouble => _unscaledTime;

        public static float time => (float)TimeDouble;
        public static float realtimeSinceStartup => (float)_unscaledTime;
        public static float deltaTime => _inFixedStep ? fixedDeltaTime : _deltaTime;
        public static float unscaledDeltaTime => frameCount > 0 ? FrameTime : 0f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            _time = 0;
            _unscaledTime = 0;
            _fixedTime = 0;
            _fixedAccumulator = 0;
            _deltaTime = 0f;
            _inFixedStep = false;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }

        internal static void BeginFrame()
        {
            frameCount++;
            _unscaledTime += FrameTime;
            _deltaTime = FrameTime * timeScale;
            _time += _deltaTime;
        }

        /// <summary>How many fixed steps this frame runs (scaled time accumulated against fixedDeltaTime).</summary>
        internal static int TakeFixedSteps()
        {
            _fixedAccumulator += _deltaTime;
            int steps = 0;
            double step = fixedDeltaTime;
            if (step <= 0) return 0;
            while (_fixedAccumulator + 1e-9 >= step)
            {
                _fixedAccumulator -= step;
                steps++;
            }
            return steps;
        }

        internal static void BeginFixedStep()
        {
            _fixedTime += fixedDeltaTime;
            _inFixedStep = true;
        }

        internal static void EndFixedStep() => _inFixedStep = false;
    }
}
