// Stand-in for the Unity engine: Time (game time advanced by Engine.Step).
namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;
        private static float _timeScale = 1f;
        private static float _deltaTime = 1f / 30f;

        public static float time
        {
            get { return (float)_time; }
        }

        public static float deltaTime
        {
            get { return _deltaTime; }
            internal set { _deltaTime = value; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            _time = 0;
            _timeScale = 1f;
            deltaTime = 1f / 30f;
        }
    }
}
