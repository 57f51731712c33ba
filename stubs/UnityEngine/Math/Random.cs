// Stand-in for Unity's UnityEngine.Random (plain engine replacement; no Unity code).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Static random numbers with Unity's ranges, backed by one System.Random that InitState reseeds
    /// (so a test can make the game's draws repeatable).
    /// </summary>
    public static class Random
    {
        private static System.Random _rng = new System.Random();

        /// <summary>Reseeds the generator; the same seed gives the same sequence of draws.</summary>
        public static void InitState(int seed)
        {
            _rng = new System.Random(seed);
        }

        /// <summary>Random float in [0, 1], both ends inclusive.</summary>
        public static float value => (float)(_rng.Next() / (double)(int.MaxValue - 1));

        /// <summary>Random float in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        /// <summary>
        /// Random int in [minInclusive, maxExclusive); minInclusive when both are equal; when max is smaller
        /// than min, a value in (maxExclusive, minInclusive].
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                long span = (long)maxExclusive - minInclusive;
                return (int)(minInclusive + NextLong(span));
            }
            if (minInclusive > maxExclusive)
            {
                long span = (long)minInclusive - maxExclusive;
                return (int)(minInclusive - NextLong(span));
            }
            return minInclusive;
        }

        private static long NextLong(long exclusiveMax)
        {
            if (exclusiveMax <= int.MaxValue) return _rng.Next((int)exclusiveMax);
            return (long)(_rng.NextDouble() * exclusiveMax);
        }

        /// <summary>Random point inside or on a circle of radius 1 (uniform over the disc).</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = _rng.NextDouble() * Math.PI * 2.0;
                double radius = Math.Sqrt(value);
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        /// <summary>Random point on the surface of a sphere of radius 1.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                double z = _rng.NextDouble() * 2.0 - 1.0;
                double angle = _rng.NextDouble() * Math.PI * 2.0;
                double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }

        /// <summary>Random point inside or on a sphere of radius 1 (uniform over the ball).</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 dir = onUnitSphere;
                float radius = (float)Math.Pow(value, 1.0 / 3.0);
                return dir * radius;
            }
        }

        /// <summary>Random rotation (uniformly distributed).</summary>
        public static Quaternion rotation => rotationUniform;

        /// <summary>Random rotation with uniform distribution.</summary>
        public static Quaternion rotationUniform
        {
            get
            {
                // Shoemake's method for uniform random unit quaternions.
                double u1 = _rng.NextDouble();
                double u2 = _rng.NextDouble() * Math.PI * 2.0;
                double u3 = _rng.NextDouble() * Math.PI * 2.0;
                double a = Math.Sqrt(1.0 - u1);
                double b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)),
                    (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax) => ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f);

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax) =>
            ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) =>
            ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);

        /// <summary>Random colour from ranges of hue, saturation, value and alpha.</summary>
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin,
            float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value);
            float s = Mathf.Lerp(saturationMin, saturationMax, value);
            float v = Mathf.Lerp(valueMin, valueMax, value);
            Color result = Color.HSVToRGB(h, s, v, true);
            result.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return result;
        }
    }
}
