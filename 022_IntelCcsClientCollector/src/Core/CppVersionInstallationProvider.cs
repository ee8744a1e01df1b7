/*
 * Collects the Visual C++ 14.0 x64 runtime versions recorded in the machine registry, for
 * DependencyManager to compare against its minimum. Each of two HKLM paths, the native view and
 * the WOW6432Node view, is opened in turn. Its Version value is read, stripped of a leading 'v'
 * and parsed, then added to a set, and the key is closed.
 */
using Intel.Ccs.ClientCollector.Interfaces;
using System;
using System.Collections.Generic;

namespace Intel.Ccs.ClientCollector.Core
{
    /// <inheritdoc />
    internal class CppVersionInstallationProvider : ICppVersionInstallationProvider
    {
        private readonly IRegistryHelper _registryHelper;

        public CppVersionInstallationProvider(IRegistryHelper registryHelper)
        {
            _registryHelper = registryHelper ?? throw new ArgumentNullException(nameof(registryHelper));
        }

        /// <inheritdoc />
        public HashSet<Version> GetCppInstalledVersions()
        {
            var vcRedistVersions64bit = new HashSet<Version>();

            var vsRuntimeLocationsForVisualStudio14 = new[]
            {
                @"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\x64", //64bit
                @"SOFTWARE\WOW6432Node\Microsoft\VisualStudio\14.0\VC\Runtimes\x64"
            };

            // Both locations can report the same version, and the set keeps a single entry for it.
            foreach (var baseKey in vsRuntimeLocationsForVisualStudio14)
            {
                var registryKey = _registryHelper.OpenSubKey(baseKey);

                AddVersionFromRegistryKey(vcRedistVersions64bit, registryKey);
            }

            return vcRedistVersions64bit;
        }

        private static void AddVersionFromRegistryKey(
            ISet<Version> vcRedistVersions,
            IRegistryKeyHelper registryKey)
        {
            if (registryKey == null)
            {
                return;
            }

            var versionString = registryKey.GetValue("Version") ?? string.Empty;

            // Example: 'v14.40.33810.00' becomes '14.40.33810.00' and parses to 14.40.33810.0. A
            // missing value, an uppercase 'V' or any other text that fails to parse adds nothing.
            if (!string.IsNullOrEmpty(versionString) && Version.TryParse(CleanVersionString(versionString), out var version))
            {
                vcRedistVersions.Add(version);
            }

            registryKey.Close();
        }

        private static string CleanVersionString(string version)
        {
            if (version.StartsWith("v"))
            {
                version = version.Substring(1);
            }
            return version;
        }
    }
}
