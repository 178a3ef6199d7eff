// Stand-in for Unity's engine (UnityEngine): Mathf and Random. Not the real engine; plain and small.
using System;

namespace UnityEngine
{
    // Unity's float math helpers, with Unity's formulas.
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI * 2f / 360f;
        public const float Rad2Deg = 1f / Deg2Rad;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }

        // 1 for zero and positive values, as Unity.
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

        // Math.Round's default rounds halves to even, as Unity's Mathf.Round does.
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }
            return value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }
            return value;
        }

        public static float Clamp01(float value)
        {
            if (value < 0f)
            {
                return 0f;
            }
            return value > 1f ? 1f : value;
        }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

        public static bool Approximately(float a, float b)
        {
            return Abs(b - a) < Max(0.000001f * Max(Abs(a), Abs(b)), Epsilon * 8);
        }

        public static float Repeat(float t, float length)
        {
            return Clamp(t - Floor(t / length) * length, 0f, length);
        }

        // Shortest difference between two angles in degrees, in (-180, 180].
        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            if (delta > 180f)
            {
                delta -= 360f;
            }
            return delta;
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Abs(target - current) <= maxDelta)
            {
                return target;
            }
            return current + Sign(target - current) * maxDelta;
        }

        public static float MoveTowardsAngle(float current, float target, float maxDelta)
        {
            float deltaAngle = DeltaAngle(current, target);
            if (-maxDelta < deltaAngle && deltaAngle < maxDelta)
            {
                return target;
            }
            target = current + deltaAngle;
            return MoveTowards(current, target, maxDelta);
        }
    }

    // Unity's random numbers: the float Range includes max, the int Range excludes it.
    public static class Random
    {
        static System.Random generator = new System.Random();

        // A float in [0, 1].
        public static float value
        {
            // System.Random.NextDouble stays below 1, so 1 appears here only when the float cast
            // rounds a value just under 1 upward, whereas Unity's value treats 1 as an ordinary
            // part of its inclusive range; the float Range below inherits this, reaching max only
            // through that rounding.
            get { return (float)generator.NextDouble(); }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // As Unity: [min, max) when min < max, (max, min] when min > max, min when equal.
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return min + generator.Next(max - min);
            }
            if (min > max)
            {
                return min - generator.Next(min - max);
            }
            return min;
        }
    }
}
