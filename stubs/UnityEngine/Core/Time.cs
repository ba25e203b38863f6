// Stand-in for UnityEngine's Time (headless engine for this project): 60 frames per second of game time.
namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        public static float timeScale = 1f;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
    }
}
