// Stands in for UnityEngine.Mathf.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp01(float f) => f < 0f ? 0f : f > 1f ? 1f : f;
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Max(float x, float y) => x > y ? x : y;
        public static int Max(int x, int y) => x > y ? x : y;
        public static int Min(int x, int y) => x < y ? x : y;

        public static float LerpAngle(float x, float y, float t)
        {
            // At a difference of exactly -180 (mod 360) this stub turns by -180, while Unity's
            // LerpAngle turns by +180.
            float delta = (y - x) % 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return x + delta * Clamp01(t);
        }
    }
}
