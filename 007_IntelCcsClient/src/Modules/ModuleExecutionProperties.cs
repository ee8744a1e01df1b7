/*
 * Wraps a string-to-string dictionary of execution properties for one module, with IEnumerable and
 * Add so it can be built with a collection initializer.
 */
using System.Collections;
using System.Collections.Generic;
using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Modules
{
    public class ModuleExecutionProperties : IModuleExecutionProperties, IEnumerable
    {
        /// <summary>
        /// Throws on a duplicate key, whereas the indexer setter overwrites.
        /// </summary>
        public void Add(string key, string value)
        {
            _properties.Add(key, value);
        }
        
        public bool ContainsKey(string key)
        {
            return _properties.ContainsKey(key);
        }

        public string GetValue(string key)
        {
            // Throws KeyNotFoundException for a missing key; TryGetValue is the non-throwing path.
            return _properties[key];
        }

        public bool TryGetValue(string key, out string myValue)
        {
            return _properties.TryGetValue(key, out myValue);
        }

        public IReadOnlyDictionary<string, string> GetAll()
        {
            // Returns the inner dictionary itself, so later additions appear in the returned view.
            return _properties;
        }
        
        public string this[string key]
        {
            get => GetValue(key);
            set => _properties[key] = value;
        }

        public IEnumerator GetEnumerator()
        {
            return GetAll().GetEnumerator();
        }
        
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
    }
}
