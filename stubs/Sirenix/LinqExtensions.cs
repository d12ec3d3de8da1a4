// Stand-in for Odin Inspector's Sirenix.Utilities: the collection helpers the project calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static partial class LinqExtensions
    {
        /// <summary>
        /// Runs the action on every item at once and hands the source on.
        /// </summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }

            return source;
        }

        /// <summary>
        /// The items that are of type T, as T.
        /// </summary>
        public static IEnumerable<T> FilterCast<T>(this IEnumerable source)
        {
            foreach (var item in source)
            {
                if (item is T t)
                {
                    yield return t;
                }
            }
        }

        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }

        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                set.Add(item);
            }
        }
    }
}
