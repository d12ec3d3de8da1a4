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

        /// <summary>True when the sequence has no items.</summary>
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }

        /// <summary>The items as text, separated by commas, e.g. "a, b, c".</summary>
        public static string ListString<T>(this IEnumerable<T> source)
        {
            return string.Join(", ", source);
        }

        /// <summary>
        /// Maps each item and keeps the results that are not null; a destroyed Unity object counts
        /// as null.
        /// </summary>
        public static IEnumerable<TResult> FilterSelect<T, TResult>(this IEnumerable<T> source, System.Func<T, TResult> selector)
        {
            foreach (var item in source)
            {
                var result = selector(item);
                if (result is UnityEngine.Object unityObject ? unityObject != null : result != null)
                    yield return result;
            }
        }
    

        /// <summary>The value under the key, or the type's default when the key is missing.</summary>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return key != null && dictionary.TryGetValue(key, out var value) ? value : default;
        }

        /// <summary>TryGetValue that takes a null key, which is never found.</summary>
        public static bool TryGetValueNullable<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, out TValue value)
        {
            if (key == null)
            {
                value = default;
                return false;
            }
            return dictionary.TryGetValue(key, out value);
        }
    }
}
