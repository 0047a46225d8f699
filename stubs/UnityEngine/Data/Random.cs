// Stand-in for UnityEngine's Random: one System.Random, re-seeded by InitState so a seeded run repeats.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // The upper bound is excluded; an empty range gives min.
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;

        // Both bounds are included.
        public static float Range(float min, float max) => min + (max - min) * value;

        [Obsolete("Use Random.Range instead")]
        public static int RandomRange(int min, int max) => Range(min, max);

        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);
    }
}
