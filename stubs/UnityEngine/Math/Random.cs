// Stand-in for UnityEngine's Random (headless engine for this project); seeded so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rng = new System.Random(12345);

        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }
}
