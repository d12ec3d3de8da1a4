using System.Collections.Generic;
using System.Linq;

namespace ELNERA.BaseUnity
{
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
    }
}
