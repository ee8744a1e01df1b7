/*
 * Reads registry values through IRegistryManager and turns each one into a RegistryKeyDetails
 * record with its name, data as text and kind name. GetRegistryDetails opens the hive in the view
 * that matches the OS bitness, then opens the subkey. It either collects every value whose name
 * contains the filter, or reads the key's unnamed value when no filter is given.
 * GetRegistryKeyDetails does the per-value read and converts the data to text by kind.
 */
using VELVEREN.Win32.Agent.Entity.RegistryOperation;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using VELVEREN.Win32.Utilities.Extensions;
 
namespace VELVEREN.Win32.Utilities.RegistryProvider
{
    public class RegistryProvider : IRegistryProvider
    {
        private readonly IRegistryManager registryManager;
        private readonly ILogger<RegistryProvider> logger;
 
        public RegistryProvider(IRegistryManager registryManager, ILogger<RegistryProvider> logger)
        {
            this.registryManager = registryManager;
            this.logger = logger;
        }
 
        public IEnumerable<RegistryKeyDetails> GetRegistryDetails(string registryPath, string valueName, RegistryHive hive)
        {
            try
            {
                // On a 64-bit OS the 64-bit view is used, so paths are not redirected to the
                // WOW6432Node branch.
                using var key2 = this.registryManager.OpenBaseKey(hive, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                using var subkey = this.registryManager.OpenSubKey(key2, registryPath);
                var detailsList = new List<RegistryKeyDetails>();

                // A missing subkey gives null, not an empty list; callers must tell "no key"
                // (null) from "key without matching values" (empty list).
                if (subkey != null)
                {
                    if (!string.IsNullOrEmpty(valueName))
                    {
                        // The match is a case-insensitive substring test, so the filter "path"
                        // picks both "InstallPath" and "PATHEXT".
                        foreach (var keyName in this.registryManager.GetValueNames(subkey).Where(x => x.IndexOf(valueName, StringComparison.InvariantCultureIgnoreCase) >= 0))
                        {
                            var registryDetails = this.GetRegistryKeyDetails(subkey, keyName);
                            detailsList.Add(registryDetails);
                        }
                    }
                    else
                    {
                        // An empty name selects the key's unnamed (default) value, so exactly one
                        // entry is returned even if that value is not set.
                        var detail = this.GetRegistryKeyDetails(subkey, string.Empty);
                        detailsList.Add(detail);
                    }

                    return detailsList;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to fetch registry value for registry - {registryPath}", registryPath);
                // Any failure while opening or reading also gives null, which callers cannot tell
                // apart from a missing subkey.
                return null;
            }

            return null;
        }

        /// <summary>
        /// Builds one entry; if the value does not exist, Data and Type stay unset and only Name is
        /// filled.
        /// </summary>
        private RegistryKeyDetails GetRegistryKeyDetails(RegistryKey subkey, string keyName)
        {
            // DoNotExpandEnvironmentNames is passed, and null is the default when the value is
            // missing, which the check below relies on.
            var keyValue = this.registryManager.GetValue(subkey, keyName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
            // Only the reported name is lowercased ("InstallPath" becomes "installpath"); the
            // lookups here still use the original keyName.
            var details = new RegistryKeyDetails
            {
                Name = keyName.ToLowerInvariant()
            };

            if (keyValue != null)
            {
                var typeInfo = this.registryManager.GetValueKind(subkey, keyName);

                string data;

                switch (typeInfo)
                {
                    case RegistryValueKind.Binary:
                        data = ((byte[])keyValue).ConvertToString();
                        break;
                    case RegistryValueKind.MultiString:
                        // Multi-string entries are joined with '\n', the same separator
                        // RegistryHelper.ConvertDataToRegistryDataType splits on when writing.
                        data = string.Join("\n", (string[])keyValue);
                        break;
                    default:
                        // Other kinds, such as String, ExpandString, DWord and QWord, are turned
                        // into text with Convert.ToString.
                        data = Convert.ToString(keyValue);
                        break;
                }

                details.Data = data;
                details.Type = typeInfo.ToString();
            }

            return details;
        }
    }
}
