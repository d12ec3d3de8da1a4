using System.Collections.Generic;
using System.Linq;

namespace ELNERA.BaseUnity
{
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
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
