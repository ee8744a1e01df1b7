using System.Collections.Concurrent;
using System.Collections.Generic;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host
{
    /// <summary>
    /// Members of the dictionary types that newer frameworks have and netstandard2.0 lacks.
    /// </summary>
    internal static class KeyValuePairExtensions
    {
        /// <summary>
        /// Lets a key / value pair be taken apart as (key, value).
        /// </summary>
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }

        /// <summary>
        /// Remove the entry only while the key still holds the given value.
        /// </summary>
        public static bool TryRemove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, KeyValuePair<TKey, TValue> item) =>
            ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Remove(item);
    }
}
