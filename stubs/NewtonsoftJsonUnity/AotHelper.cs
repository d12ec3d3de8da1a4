// Stand-in for the Unity build of Newtonsoft.Json (its AotHelper): under ahead-of-time compilation it makes
// sure the generic collection types Json.NET creates exist; with a JIT they are created on demand, so this
// only instantiates them once.
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
    public static partial class AotHelper
    {
        public static void EnsureDictionary<TKey, TValue>()
        {
            _ = new Dictionary<TKey, TValue>();
        }

        public static void EnsureList<T>()
        {
            _ = new List<T>();
        }
    }
}
