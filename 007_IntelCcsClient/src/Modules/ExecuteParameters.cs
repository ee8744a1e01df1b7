/*
 * Stores per-module execution properties in one string-keyed dictionary that can be addressed by
 * module Guid or by module name. Guid keys are converted with Guid.ToString(), so both overloads
 * of each method read and write the same map. A name equal to a Guid's string form is therefore
 * the same entry. Add rejects empty ids, empty names and null properties, and the indexer setters
 * replace an existing entry before re-adding it. Because the class has IEnumerable plus a public
 * Add, callers can fill it with collection initializer syntax.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Intel.Ccs.Client.Modules
{
    public class ExecuteParameters : IExecuteParameters, IEnumerable
    {
        /// <summary>
        /// Dictionary.Add throws ArgumentException when the key already exists, so use the indexer
        /// to overwrite an entry.
        /// </summary>
        public void Add(Guid moduleId, ModuleExecutionProperties moduleExecutionProperties)
        {
            if(moduleId == Guid.Empty)
                throw new ArgumentNullException(nameof(moduleId));
            if (moduleExecutionProperties == null) 
                throw new ArgumentNullException(nameof(moduleExecutionProperties));
            // Guid keys take the lowercase hyphenated form and lookups are ordinal. A Guid string
            // written in uppercase and passed to the string overloads will not find an entry that
            // was added by Guid.
            _executeParameters.Add(moduleId.ToString(), moduleExecutionProperties);
        }

        public void Add(string moduleName, ModuleExecutionProperties moduleExecutionProperties)
        {
            if (string.IsNullOrEmpty(moduleName))
                throw new ArgumentNullException(nameof(moduleName));
            if (moduleExecutionProperties == null)
                throw new ArgumentNullException(nameof(moduleExecutionProperties));
            _executeParameters.Add(moduleName, moduleExecutionProperties);
        }

        public ModuleExecutionProperties GetProperties(Guid moduleId)
        {
            if(moduleId == Guid.Empty)
                throw new ArgumentNullException(nameof(moduleId));
            // A missing key returns null instead of throwing.
            return _executeParameters.TryGetValue(moduleId.ToString(), out var properties) ? properties : null;
        }

        public ModuleExecutionProperties GetProperties(string moduleName)
        {
            // There is no empty-name check here, and a null name makes the dictionary lookup throw
            // ArgumentNullException.
            return _executeParameters.TryGetValue(moduleName, out var properties) ? properties : null;
        }

        public IEnumerator GetEnumerator()
        {
            // Yields boxed KeyValuePair<string, ModuleExecutionProperties> items, with Guid keys
            // already in string form.
            return _executeParameters.GetEnumerator();
        }

        public bool ContainsKey(Guid moduleId)
        {
            return _executeParameters.ContainsKey(moduleId.ToString());
        }

        public bool ContainsKey(string moduleName)
        {
            return _executeParameters.ContainsKey(moduleName);
        }

        public bool TryGetValue(Guid moduleId, out ModuleExecutionProperties properties)
        {
            return _executeParameters.TryGetValue(moduleId.ToString(), out properties);
        }

        public bool TryGetValue(string moduleName, out ModuleExecutionProperties properties)
        {
            return _executeParameters.TryGetValue(moduleName, out properties);
        }

        public IEnumerable<string> GetKeys()
        {
            return _executeParameters.Keys;
        }
        
        public ModuleExecutionProperties this[Guid moduleId]
        {
            get => GetProperties(moduleId);
            set
            {
                // Removal happens only for valid arguments, which leaves Add as the one place that
                // throws. With an empty Guid or a null value the removal is skipped and Add raises
                // ArgumentNullException.
                if (moduleId != Guid.Empty && value != null)
                    _executeParameters.Remove(moduleId.ToString());
                Add(moduleId, value);
            }
        }

        public ModuleExecutionProperties this[string moduleName]
        {
            get => GetProperties(moduleName);
            set
            {
                if (!string.IsNullOrEmpty(moduleName) && value != null)
                    _executeParameters.Remove(moduleName);
                Add(moduleName, value);
            }
        }
            
        private readonly Dictionary<string, ModuleExecutionProperties> _executeParameters =
            new Dictionary<string, ModuleExecutionProperties>();
    }
}
