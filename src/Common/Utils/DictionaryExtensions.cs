using System;
using System.Collections.Generic;

namespace VaultExplorer.Common.Utils
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value under the key, created by the factory and stored when missing (null too).
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> factory)
        {
            if (!dictionary.TryGetValue(key, out var result))
            {
                result = factory(key);
                dictionary[key] = result;
            }

            return result;
        }

        /// <summary>
        /// The value under the key, or the given value when the key is missing.
        /// </summary>
        public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            return dictionary.TryGetValue(key, out var result) ? result : value;
        }
    }
}
