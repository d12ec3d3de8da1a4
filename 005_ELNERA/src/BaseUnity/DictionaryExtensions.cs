using System.Collections.Generic;

namespace ELNERA.BaseUnity
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Removes the key if present; false when it was not there.
        /// </summary>
        public static bool TryRemove<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.Remove(key);
        }
    }
}
