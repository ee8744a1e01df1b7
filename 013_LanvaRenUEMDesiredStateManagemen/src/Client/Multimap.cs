using System.Collections;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Client
{
    /// <summary>
    /// A dictionary holding a list of values per key, for query and header parameters.
    /// </summary>
    public class Multimap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, IList<TValue>>>
    {
        private readonly Dictionary<TKey, IList<TValue>> dictionary = new Dictionary<TKey, IList<TValue>>();

        public void Add(TKey key, TValue value)
        {
            if (!dictionary.TryGetValue(key, out IList<TValue> values))
            {
                dictionary[key] = values = new List<TValue>();
            }
            values.Add(value);
        }

        public void Add(Multimap<TKey, TValue> other)
        {
            foreach (var kvp in other)
            {
                foreach (var value in kvp.Value)
                {
                    Add(kvp.Key, value);
                }
            }
        }

        public IEnumerator<KeyValuePair<TKey, IList<TValue>>> GetEnumerator() => dictionary.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
