using System.Collections.Generic;
using System.Linq;

namespace ELNERA.BaseUnity
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Takes any sequence, so that where Sirenix.Utilities is imported too, its collection
        /// overload is the closer match and the call is not ambiguous.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        /// <summary>
        /// True when at least one of the items is in the source. A null source or item list
        /// contains nothing.
        /// </summary>
        public static bool ContainsAny<T>(this IEnumerable<T> source, IEnumerable<T> items)
        {
            if (source == null || items == null)
            {
                return false;
            }

            var set = new HashSet<T>(source);
            return items.Any(set.Contains);
        }
    }
}
