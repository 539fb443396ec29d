// Stand-in for Unity's Random: one shared generator for random numbers and points.
namespace UnityEngine
{
    public static class Random
    {
        const int kSteps = 1 << 24;

        static System.Random s_Generator = new System.Random();

        /// <summary>Restarts the generator from a seed, so that the numbers that follow repeat.</summary>
        internal static void InitState(int seed)
        {
            s_Generator = new System.Random(seed);
        }

        /// <summary>A random float in 0..1, both ends included.</summary>
        public static float value
        {
            get { return s_Generator.Next(kSteps + 1) / (float)kSteps; }
        }

        /// <summary>A random float between min and max, both included.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>
        /// A random int from min up to but not including max; min when they are equal. When max is
        /// below min the result is above max and at most min.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
                return minInclusive;
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + NextLong((long)maxExclusive - minInclusive));
            return (int)(maxExclusive + 1 + NextLong((long)minInclusive - maxExclusive));
        }

        static long NextLong(long count)
        {
            return s_Generator.NextInt64(count);
        }

        /// <summary>A random point inside or on the sphere of radius 1.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                        return p;
                }
            }
        }
    }
}
