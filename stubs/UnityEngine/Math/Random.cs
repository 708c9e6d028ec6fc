// Stand-in for Unity's UnityEngine.Random: a shared pseudo-random source backed by System.Random.
// Range(int, int) excludes the maximum; Range(float, float) and value span min..max; InitState reseeds.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static readonly object s_Lock = new object();
        static System.Random s_Random = new System.Random();
        static int s_Seed;

        public static void InitState(int seed)
        {
            lock (s_Lock)
            {
                s_Seed = seed;
                s_Random = new System.Random(seed);
            }
        }

        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed
        {
            get => s_Seed;
            set => InitState(value);
        }

        static double NextDouble()
        {
            lock (s_Lock) return s_Random.NextDouble();
        }

        public static float value => (float)NextDouble();

        public static float Range(float minInclusive, float maxInclusive)
            => minInclusive + (maxInclusive - minInclusive) * (float)NextDouble();

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            lock (s_Lock)
            {
                if (minInclusive < maxExclusive) return s_Random.Next(minInclusive, maxExclusive);
                // Reversed bounds: a value in (maxExclusive, minInclusive].
                return s_Random.Next(maxExclusive + 1, minInclusive + 1);
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = insideUnitSphere;
                    float sq = p.sqrMagnitude;
                    if (sq > 1e-6f) return p / MathF.Sqrt(sq);
                }
            }
        }

        public static Quaternion rotation => Quaternion.AngleAxis(Range(0f, 360f), onUnitSphere);
    }
}
