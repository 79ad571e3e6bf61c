/*
 * Treats two dictionaries as equal when their counts match and every key of the first maps, in the
 * second, to an Equals-equal value.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElraBex.Helper
{
    public static class DictionaryHelper
    {
        public static bool DictionariesEqual<TKey, TValue>(IReadOnlyDictionary<TKey, TValue> d1, IReadOnlyDictionary<TKey, TValue> d2)
        {
            return d1.Count == d2.Count && d1.Keys.All(k => d2.ContainsKey(k) && Equals(d1[k], d2[k]));
        }
    }
}
