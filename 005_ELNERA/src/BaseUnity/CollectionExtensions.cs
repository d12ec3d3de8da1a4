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
    

        /// <summary>
        /// Calls the action with each element and its index, in order.
        /// </summary>
        public static void IndexedForEach<T>(this IEnumerable<T> source, System.Action<T, int> action)
        {
            var index = 0;
            foreach (var item in source)
            {
                action(item, index++);
            }
        }

        /// <summary>
        /// True when every element equals the first one (an empty sequence counts as all equal).
        /// </summary>
        public static bool AllEquals<T>(this IEnumerable<T> source)
        {
            using var e = source.GetEnumerator();
            if (!e.MoveNext()) return true;
            var first = e.Current;
            while (e.MoveNext())
            {
                if (!Equals(first, e.Current)) return false;
            }

            return true;
        }

        public static IEnumerable<T> WhereNot<T>(this IEnumerable<T> source, System.Func<T, bool> predicate)
        {
            return source.Where(item => !predicate(item));
        }

        /// <summary>
        /// The sequence followed by one more item.
        /// </summary>
        public static IEnumerable<T> Concat<T>(this IEnumerable<T> source, T item)
        {
            foreach (var element in source) yield return element;
            yield return item;
        }

        /// <summary>
        /// Passes the whole value to the function, so a chain can end in a call that takes it.
        /// </summary>
        public static TResult Transform<T, TResult>(this T source, System.Func<T, TResult> function)
        {
            return function(source);
        }

        /// <summary>
        /// The position of the first element equal to the item, or -1.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, T item)
        {
            var index = 0;
            foreach (var element in source)
            {
                if (Equals(element, item)) return index;
                index++;
            }

            return -1;
        }
    }
}
