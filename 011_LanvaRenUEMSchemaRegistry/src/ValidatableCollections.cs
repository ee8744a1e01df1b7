using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace LanvaRen.UEM.SchemaRegistry
{
    /// <summary>
    /// Represents a strong typed collection that implements <see cref="IDictionary{TKey,TValue}"/>. In addition, this dictionary is validatable, i.e. the item <typeparamref name="TValue"/> is validated on add, indexer setter, or when <see cref="Validate"/> is executed. When validation fails, the error is preserved in <see cref="ErrorMap"/>.
    /// </summary>
    /// <typeparam name="TKey">The key type.</typeparam>
    /// <typeparam name="TValue">The value type. For validation to be effective, the values must implement <see cref="IValidatable"/>.</typeparam>
    public sealed class ValidatableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>, IValidatableInternal
    {
        /// <summary>
        /// A private copy is used, so items supplied to the constructor are not shared with the
        /// caller's collection.
        /// </summary>
        private readonly IDictionary<TKey, TValue> target;

        /// <summary>
        /// Gets the internal validation error map.
        /// </summary>
        /// <returns>The error map.</returns>
        public IDictionary<string, object> ErrorMap { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Instantiates a new instance of a validatable dictionary with a pre-load list of items.
        /// </summary>
        /// <param name="target">The initial list of items.</param>
        /// <exception cref="ValidationException"/>
        public ValidatableDictionary(IEnumerable<KeyValuePair<TKey, TValue>> target = null)
        {
            // Initial items go through Add, so each one is validated, and a duplicate key throws
            // ArgumentException.
            this.target = new Dictionary<TKey, TValue>();

            foreach (var item in target ?? Array.Empty<KeyValuePair<TKey, TValue>>())
            {
                this.Add(item);
            }
        }

        /// <inheritdoc />
        public ICollection<TKey> Keys => this.target.Keys;

        /// <inheritdoc />
        public ICollection<TValue> Values => this.target.Values;

        /// <inheritdoc />
        public int Count => this.target.Count;

        /// <inheritdoc />
        public bool IsReadOnly => this.target.IsReadOnly;

        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => this.Keys;

        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => this.Values;

        /// <summary>
        /// Gets the item at the specified key.
        /// </summary>
        /// <param name="key">The key</param>
        /// <returns>The value set at the <paramref name="key"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="key"/> is <c>null</c>.</exception>
        /// <exception cref="KeyNotFoundException"><paramref name="key"/> does not exist.</exception> 
        public TValue this[TKey key]
        {
            get => this.target[key];
            // The value is validated before it is stored. If validation throws, the existing entry
            // stays unchanged.
            set => this.target[key] = this.ValidateAndReturn(key, value);
        }

        /// <inheritdoc />
        public void Add(TKey key, TValue value)
        {
            // Validation runs before the key check, so a duplicate key may still leave an error
            // recorded under its key before Add throws.
            this.target.Add(key, this.ValidateAndReturn(key, value));
        }

        /// <inheritdoc />
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            this.Add(item.Key, item.Value);
        }

        /// <inheritdoc />
        public void Clear()
        {
            this.target.Clear();

            // Errors are cleared together with the items so that no error refers to a missing
            // entry.
            this.ErrorMap.Clear();
        }

        /// <inheritdoc />
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return this.target.Contains(item);
        }

        /// <inheritdoc />
        public bool ContainsKey(TKey key)
        {
            return this.target.ContainsKey(key);
        }

        /// <inheritdoc />
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            this.target.CopyTo(array, arrayIndex);
        }

        /// <inheritdoc />
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return new Enumerator(this.target.GetEnumerator());
        }

        /// <inheritdoc />
        public bool Remove(TKey key)
        {
            // Goes through the pair overload, so the entry's error is dropped in the same place.
            return this.TryGetValue(key, out var value) && this.Remove(new KeyValuePair<TKey, TValue>(key, value));
        }

        /// <inheritdoc />
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            var isRemoved = ((ICollection<KeyValuePair<TKey, TValue>>)this.target).Remove(item);
            if (isRemoved)
            {
                // Error keys are the key's text inside brackets, such as "[name]". Keys with the
                // same ToString share one error slot.
                this.ErrorMap.Remove(GetErrorKey(item.Key));
            }

            return isRemoved;
        }

        /// <inheritdoc />
        public bool TryGetValue(TKey key, out TValue value)
        {
            return this.target.TryGetValue(key, out value);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            // The dictionary's errors are converted from its ErrorMap by Validator. Entries are
            // keyed by "[key]" and have no index ordering.
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private static string GetErrorKey(TKey key)
        {
            return $"[{key}]";
        }

        private TValue ValidateAndReturn(TKey key, TValue value)
        {
            return Validator.ValidateAndReturn(this, GetErrorKey(key), value);
        }

        /// <summary>
        /// Wrapping the inner enumerator hides the backing collection's enumerator type from
        /// callers.
        /// </summary>
        private sealed class Enumerator : IEnumerator<KeyValuePair<TKey, TValue>>
        {
            private readonly IEnumerator<KeyValuePair<TKey, TValue>> target;

            internal Enumerator(IEnumerator<KeyValuePair<TKey, TValue>> target)
            {
                this.target = target;
            }

            public KeyValuePair<TKey, TValue> Current => this.target.Current;

            object IEnumerator.Current => this.Current;

            public void Dispose()
            {
                this.target.Dispose();
            }

            public bool MoveNext() => this.target.MoveNext();

            public void Reset()
            {
                this.target.Reset();
            }
        }
    }

    /// <summary>
    /// Represents a strong typed collection that implements <see cref="IList{T}"/>. In addition, this list is validatable, i.e. the <typeparamref name="T"/> item is validated on add, indexer setter, or when <see cref="Validate"/> is executed. When validation fails, the error is preserved in <see cref="ErrorMap"/>.
    /// </summary>
    /// <typeparam name="T">The type of elements.</typeparam>
    public sealed class ValidatableList<T> : IList<T>, IReadOnlyList<T>, IValidatableInternal
    {
        /// <summary>
        /// Items, errorKeys and errorMap must stay aligned: errorKeys[i] is the stable key for
        /// target[i], and errorMap holds errors by that key.
        /// </summary>
        private readonly IList<T> target;

        /// <summary>
        /// Each slot gets its own key. When items are inserted or removed, the errors move with
        /// their items instead of being tied to a position.
        /// </summary>
        private readonly List<string> errorKeys = new List<string>();

        private readonly Dictionary<string, object> errorMap = new Dictionary<string, object>();

        /// <summary>
        /// Instantiates a new instance of a validatable list with a pre-load list of items.
        /// </summary>
        /// <param name="target">The initial list of items.</param>
        /// <exception cref="ValidationException"/>
        public ValidatableList(IEnumerable<T> target = null)
        {
            this.target = new List<T>();

            foreach (var item in target ?? Array.Empty<T>())
            {
                this.Add(item);
            }
        }

        /// <inheritdoc />
        public int Count => this.target.Count;

        /// <inheritdoc />
        public bool IsReadOnly => this.target.IsReadOnly;

        IDictionary<string, object> IValidatableInternal.ErrorMap => this.errorMap;

        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        /// <param name="index">The index</param>
        /// <returns>The value set at the <paramref name="index"/>.</returns>
        /// <exception cref="IndexOutOfRangeException"><paramref name="index"/> is outside the range of the collection.</exception>
        public T this[int index]
        {
            get => this.target[index];
            set => this.target[index] = this.ValidateAndReturn(index, value);
        }

        /// <inheritdoc />
        public void Add(T item)
        {
            // The key is added before validation, because ValidateAndReturn looks it up by the new
            // index (Count). If validation throws, the key is removed again, so the lists stay in
            // step.
            // Each initial item is validated in turn. A failing item interrupts construction with
            // the exception.
            this.target.Add(this.ValidateWithNewKey(this.target.Count, item));
        }

        /// <inheritdoc />
        public void Clear()
        {
            this.target.Clear();
            this.errorKeys.Clear();
            // All three stores are cleared together to keep them aligned.
            this.errorMap.Clear();
        }

        /// <inheritdoc />
        public bool Contains(T item)
        {
            return this.target.Contains(item);
        }

        /// <inheritdoc />
        public void CopyTo(T[] array, int arrayIndex)
        {
            this.target.CopyTo(array, arrayIndex);
        }

        /// <inheritdoc />
        public IEnumerator<T> GetEnumerator()
        {
            return new Enumerator(this.target.GetEnumerator());
        }

        /// <inheritdoc />
        public int IndexOf(T item)
        {
            return this.target.IndexOf(item);
        }

        /// <inheritdoc />
        public void Insert(int index, T item)
        {
            // Same order as Add: the key must exist at the index before validation reads it.
            this.target.Insert(index, this.ValidateWithNewKey(index, item));
        }

        /// <inheritdoc />
        public bool Remove(T item)
        {
            var index = this.IndexOf(item);
            if (index == -1)
            {
                return false;
            }

            this.RemoveAt(index);

            return true;
        }

        /// <inheritdoc />
        public void RemoveAt(int index)
        {
            // The error entry is removed by the slot's key before the key is dropped, so later
            // items keep their own errors.
            var errorKey = this.errorKeys[index];
            this.errorMap.Remove(errorKey);
            this.errorKeys.RemoveAt(index);
            this.target.RemoveAt(index);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            var immutableDictionaryBuilder = ImmutableDictionary.CreateBuilder<string, object>();
            // Slots are reported by their current position. For example, an error on the item now
            // at index 2 is reported as "[2]", even if that item was added at another position.
            for (var i = 0; i < this.errorKeys.Count; i++)
            {
                var errorKey = this.errorKeys[i];
                if (!this.errorMap.TryGetValue(errorKey, out var error))
                {
                    continue;
                }

                var nextGroupName = $"[{i}]";
                if (error is string value)
                {
                    // A string error is a direct message for that item.
                    immutableDictionaryBuilder.Add(nextGroupName, value);

                    continue;
                }

                if (error is IValidatableInternal nestedValidatable)
                {
                    // Nested errors are included only when they are not empty, so items that
                    // became valid produce no entry.
                    var immutableErrorDictionary = Validator.ConvertErrorMap(nestedValidatable, nextGroupName, groupName);
                    if (immutableErrorDictionary.Count > 0)
                    {
                        immutableDictionaryBuilder.Add(nextGroupName, immutableErrorDictionary);
                    }
                }
            }

            return immutableDictionaryBuilder.ToImmutable();
        }

        /// <summary>
        /// A random GUID key is unique per slot, so it never collides when items are reordered.
        /// </summary>
        private static string CreateErrorKey() => Guid.NewGuid().ToString();

        private T ValidateAndReturn(int index, T item) => Validator.ValidateAndReturn(this, this.errorKeys[index], item);

        private T ValidateWithNewKey(int index, T item)
        {
            this.errorKeys.Insert(index, CreateErrorKey());
            try
            {
                return this.ValidateAndReturn(index, item);
            }
            catch
            {
                this.errorMap.Remove(this.errorKeys[index]);
                this.errorKeys.RemoveAt(index);
                throw;
            }
        }

        private sealed class Enumerator : IEnumerator<T>
        {
            private readonly IEnumerator<T> target;

            internal Enumerator(IEnumerator<T> target)
            {
                this.target = target;
            }

            public T Current => this.target.Current;

            object IEnumerator.Current => this.Current;

            public void Dispose()
            {
                this.target.Dispose();
            }

            public bool MoveNext() => this.target.MoveNext();

            public void Reset()
            {
                this.target.Reset();
            }
        }
    }
}
