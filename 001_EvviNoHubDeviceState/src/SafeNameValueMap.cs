/*
 * Wraps a case-insensitive string-keyed dictionary so that reading a missing key returns default
 * instead of throwing, and writing null removes the key instead of storing it. Every write,
 * including both Add overloads and the constructor's copy, goes through one shared setter chosen
 * once per TValue, so Add overwrites a duplicate key instead of throwing. Reads, removal, counting
 * and enumeration go straight to the inner dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvviNo.Hub.DeviceState
{
    public sealed class SafeNameValueMap<TValue> : IDictionary<string, TValue>, IReadOnlyDictionary<string, TValue>
    {
        /// <summary>
        /// InvariantCultureIgnoreCase makes "Name" and "NAME" the same key, so a write in either
        /// casing replaces the same entry.
        /// </summary>
        private readonly IDictionary<string, TValue> _inner = new Dictionary<string, TValue>(StringComparer.InvariantCultureIgnoreCase);
        
        /// <summary>
        /// This is a static field of a generic class, so each closed TValue builds its setter once
        /// and all instances share it.
        /// </summary>
        private static readonly Action<SafeNameValueMap<TValue>, string, TValue> SetValue = CreateSetValueAction();

        public SafeNameValueMap() {}

        public SafeNameValueMap(IEnumerable<KeyValuePair<string, TValue>> source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            // Entries pass through the setter, so null values are dropped and later duplicates
            // win; for example, "a"=1 then "A"=2 leaves one entry with value 2.
            foreach (var entry in source) SetValue(this, entry.Key, entry.Value);
        }

        public ICollection<string> Keys => _inner.Keys;
        
        public ICollection<TValue> Values => _inner.Values;
        
        public int Count => _inner.Count;
        
        public bool IsReadOnly => _inner.IsReadOnly;

        IEnumerable<string> IReadOnlyDictionary<string, TValue>.Keys => _inner.Keys;
        
        IEnumerable<TValue> IReadOnlyDictionary<string, TValue>.Values => _inner.Values;

        /// <summary>
        /// Reading a missing key gives default(TValue), for example 0 for int or null for string,
        /// and not KeyNotFoundException.
        /// </summary>
        public TValue this[string key] { get => GetValue(key); set => SetValue(this, key, value); }

        public void Add(string key, TValue value) { SetValue(this, key, value); }
            
        public void Add(KeyValuePair<string, TValue> item) { SetValue(this, item.Key, item.Value); }

        public void Clear() { _inner.Clear(); }

        public bool Contains(KeyValuePair<string, TValue> item) => _inner.Contains(item);

        public bool ContainsKey(string key) => _inner.ContainsKey(key);

        public void CopyTo(KeyValuePair<string, TValue>[] array, int arrayIndex) { _inner.CopyTo(array, arrayIndex); }

        public IEnumerator<KeyValuePair<string, TValue>> GetEnumerator() => _inner.GetEnumerator();

        public bool Remove(string key) => _inner.Remove(key);

        public bool Remove(KeyValuePair<string, TValue> item) => _inner.Remove(item);

        public bool TryGetValue(string key, out TValue value) => _inner.TryGetValue(key, out value);

        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)_inner).GetEnumerator();

        private static Action<SafeNameValueMap<TValue>, string, TValue> CreateSetValueAction()
        {
            // A non-nullable value type can never be null, so it takes a plain assignment; int?
            // and reference types take the null-removing path.
            if (typeof(TValue).IsValueType && Nullable.GetUnderlyingType(typeof(TValue)) == null)
            {
                return static (self, key, value) => self._inner[key] = value;
            }
            
            return static (self, key, value) =>
            {
                // Object.Equals handles both references and boxed nullables; an int? with no value
                // boxes to null and so removes the key.
                if (Equals(value, null))
                {
                    self.Remove(key);
                    return;
                }

                self._inner[key] = value;
            };
        }
        
        private TValue GetValue(string key)
        {
            _inner.TryGetValue(key, out var value);
            return value;
        }
    }
}
