// Stands in for UnityEngine.Random: one System.Random, reseeded by the seed setter.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static int seed
        {
            set { rng = new System.Random(value); }
        }

        /// <summary>
        /// Unity's value may return 1.0; NextDouble here stays below 1, so float Range also never
        /// reaches max.
        /// </summary>
        public static float value => (float)rng.NextDouble();

        // The upper bound is excluded.
        public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;

        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = value * 2f - 1f;
                double angle = rng.NextDouble() * 2 * Math.PI;
                float r = (float)Math.Sqrt(1f - z * z);
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }
    }
}
