// Stand-in for the Unity engine: Time (game time advanced by Engine.Step).
namespace UnityEngine
{
    public static class Time
    {
        internal static double _time, _realtime;
        private static float _timeScale = 1f;

        public static float time { get { return (float)_time; } }
        public static float deltaTime { get; internal set; } = 1f / 30f;
        public static float timeScale { get { return _timeScale; } set { _timeScale = value < 0f ? 0f : value; } }
        public static float realtimeSinceStartup { get { return (float)_realtime; } }

        internal static void Reset() { _time = _realtime = 0; _timeScale = 1f; deltaTime = 1f / 30f; }
    }
}
