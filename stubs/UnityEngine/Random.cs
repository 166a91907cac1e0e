// Stand-in for UnityEngine's Random: one generator, seeded from the environment variable UNITY_SEED (else 0).
using System;

namespace UnityEngine
{
    /// <summary>The seed is the integer in UNITY_SEED, else 0, so every run repeats unless a seed is given.</summary>
    public static class Random
    {
        private static System.Random msRandom = new System.Random(InitialSeed());

        private static int InitialSeed()
        {
            string s = Environment.GetEnvironmentVariable("UNITY_SEED");
            return int.TryParse(s, out int seed) ? seed : 0;
        }

        /// <summary>0..1, both ends included.</summary>
        public static float value => msRandom.Next(0x1000001) / (float)0x1000000;

        /// <summary>min..max, both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>min..max-1; min when max is not above min.</summary>
        public static int Range(int min, int max) => max > min ? msRandom.Next(min, max) : min;
    }
}
