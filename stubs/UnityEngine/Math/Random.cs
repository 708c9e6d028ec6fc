// Stand-in for Unity's UnityEngine.Random: a shared pseudo-random source backed by System.Random.
// Range(int, int) excludes the maximum; Range(float, float) and value span min..max.

namespace UnityEngine
{
    public static class Random
    {
        static readonly object s_Lock = new object();
        static System.Random s_Random = new System.Random();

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
    }
}
