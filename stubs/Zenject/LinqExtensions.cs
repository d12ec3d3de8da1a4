// Stand-in for ModestTree.LinqExtensions (shipped with Zenject): the few sequence helpers the project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModestTree
{
    public static partial class LinqExtensions
    {
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        public static bool IsEmpty<T>(this IEnumerable<T> source) { return !source.Any(); }

        public static int IndexOf<T>(this IList<T> list, T item) { return list.IndexOf(item); }

        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var index = 0;
            foreach (var item in source)
            {
                if (predicate(item)) return index;
                index++;
            }
            return -1;
        }
    }
}
