/*
 * Wraps an open registry key so that its values can be read as strings and the caller can close
 * the key.
 */
using Intel.Ccs.ClientCollector.Interfaces;
using Microsoft.Win32;
using System;

namespace Intel.Ccs.ClientCollector.Utils
{
    internal class RegistryKeyHelper : IRegistryKeyHelper
    {
        private readonly RegistryKey _registryKey;

        public RegistryKeyHelper(RegistryKey registryKey)
        {
            _registryKey = registryKey ?? throw new ArgumentNullException(nameof(registryKey));
        }
        public string GetValue(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException($"Value cannot be null or whitespace.", nameof(name));
            }

            // Returns null when the value is absent, and other value types come back as their
            // ToString text.
            return _registryKey.GetValue(name)?.ToString();
        }

        public void Close()
        {
            _registryKey?.Close();
        }
    }
}
