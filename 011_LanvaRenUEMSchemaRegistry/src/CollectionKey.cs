using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.SchemaRegistry
{
    /// <summary>
    /// Stands for a list or dictionary in the anonymous key object that Equals and GetHashCode
    /// compare, so that collections holding equal items match; a dictionary's order is ignored.
    /// </summary>
    internal static class CollectionKey
    {
        internal static object Of<T>(IEnumerable<T> items) => items == null ? null : new Key<T>(items, false);

        internal static object Of<TKey, TValue>(IDictionary<TKey, TValue> items) =>
            items == null ? null : new Key<KeyValuePair<TKey, TValue>>(items, true);

        private sealed class Key<T>
        {
            private readonly IEnumerable<T> items;

            private readonly bool anyOrder;

            internal Key(IEnumerable<T> items, bool anyOrder)
            {
                this.items = items;
                this.anyOrder = anyOrder;
            }

            public override bool Equals(object obj) => obj is Key<T> other && (this.anyOrder
                ? this.items.Count() == other.items.Count() && !this.items.Except(other.items).Any()
                : this.items.SequenceEqual(other.items));

            public override int GetHashCode() => this.items.Aggregate(17, (hash, item) => this.anyOrder
                ? hash ^ EqualityComparer<T>.Default.GetHashCode(item)
                : unchecked(hash * 31 + EqualityComparer<T>.Default.GetHashCode(item)));
        }
    }
}
