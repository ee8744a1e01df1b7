/*
 * Opens a subkey of HKEY_LOCAL_MACHINE read-only and wraps it for CppVersionInstallationProvider.
 */
using Intel.Ccs.ClientCollector.Interfaces;
using Microsoft.Win32;
using System;

namespace Intel.Ccs.ClientCollector.Utils
{
    internal class RegistryHelper : IRegistryHelper
    {
        public IRegistryKeyHelper OpenSubKey(string baseKey)
        {
            if (string.IsNullOrWhiteSpace(baseKey))
            {
                throw new ArgumentException($"Value cannot be null or whitespace.", nameof(baseKey));
            }

            var registryKey = Registry.LocalMachine.OpenSubKey(baseKey);
            if (registryKey == null)
            {
                // A missing key yields null, which the caller skips, while a blank name throws
                // instead.
                return null;
            }

            return new RegistryKeyHelper(registryKey);
        }
    }
}
