// Stand-in for Unity's Mathf.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float NegativeInfinity = float.NegativeInfinity;
        /// <summary>
        /// Always the smallest denormal float here. Unity uses the smallest normal float instead on
        /// platforms that flush denormals to zero.
        /// </summary>
        public static readonly float Epsilon = float.Epsilon;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Log(float f) => (float)Math.Log(f);
        public static float Log10(float f) => (float)Math.Log10(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);

        // Halves go to the even number, as Unity's rounding does.
        public static float Round(float f) => (float)Math.Round(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);

        // Zero counts as positive.
        public static float Sign(float f) => f >= 0f ? 1f : -1f;

        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;

        public static float Min(params float[] values)
        {
            if (values.Length == 0)
            {
                return 0f;
            }
            var result = values[0];
            for (var i = 1; i < values.Length; i++)
            {
                if (values[i] < result)
                {
                    result = values[i];
                }
            }
            return result;
        }

        public static float Max(params float[] values)
        {
            if (values.Length == 0)
            {
                return 0f;
            }
            var result = values[0];
            for (var i = 1; i < values.Length; i++)
            {
                if (values[i] > result)
                {
                    result = values[i];
                }
            }
            return result;
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;

        public static float InverseLerp(float a, float b, float value)
        {
            return a != b ? Clamp01((value - a) / (b - a)) : 0f;
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta)
            {
                return target;
            }
            return current + Sign(target - current) * maxDelta;
        }

        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
        }

        public static float Repeat(float t, float length)
        {
            return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
        }

        // Shortest signed difference between two angles in degrees, in -180..180.
        public static float DeltaAngle(float current, float target)
        {
            var delta = Repeat(target - current, 360f);
            if (delta > 180f)
            {
                delta -= 360f;
            }
            return delta;
        }

        // One-dimensional gradient noise in 0..1, smooth, equal to 0.5 at whole numbers.
        public static float PerlinNoise1D(float x)
        {
            var cell = (int)Math.Floor(x);
            var f = x - cell;
            var g0 = Gradient(cell);
            var g1 = Gradient(cell + 1);
            var fade = f * f * f * (f * (f * 6f - 15f) + 10f);
            var n = g0 * f + (g1 * (f - 1f) - g0 * f) * fade;
            return Clamp01(0.5f + n);
        }

        private static float Gradient(int cell)
        {
            unchecked
            {
                var h = (uint)cell * 0x9E3779B1u;
                h ^= h >> 15;
                h *= 0x85EBCA77u;
                h ^= h >> 13;
                h *= 0xC2B2AE3Du;
                h ^= h >> 16;
                return (h & 0xFFFF) / 32767.5f - 1f;
            }
        }
    }
}
