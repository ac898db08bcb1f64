// Stand-in for Unity's engine (UnityEngine): Random. Written from the game's calls; not Unity's code.
namespace UnityEngine
{
    public static class Random
    {
        // Stand-in only: tests may replace it with a seeded generator.
        public static System.Random Generator = new System.Random();

        // In [0, 1], both ends included.
        public static float value { get { return Generator.Next(0x1000001) / (float)0x1000000; } }

        // max excluded.
        public static int Range(int min, int max) { return Generator.Next(min, max); }

        // max included.
        public static float Range(float min, float max) { return min + (max - min) * value; }
    }
}
