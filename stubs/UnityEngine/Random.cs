// Stand-in for UnityEngine.Random: Unity's ranges (float max inclusive, int max exclusive) over System.Random.
namespace UnityEngine
{
    public static partial class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed) { _random = new System.Random(seed); }

        /// <summary>
        /// Never returns 1 here, nor float Range its max; Unity includes both.
        /// </summary>
        public static float value => (float)_random.NextDouble();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : _random.Next(minInclusive, maxExclusive);
    }
}
