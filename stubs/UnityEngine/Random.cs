// Stand-in for UnityEngine.Random: random numbers from System.Random.
namespace UnityEngine
{
    public static partial class Random
    {
        private static readonly System.Random Source = new System.Random();

        /// <summary>
        /// An integer from min (included) to max (excluded), as Unity's integer overload.
        /// </summary>
        public static int Range(int min, int max) => max <= min ? min : Source.Next(min, max);
    }
}
