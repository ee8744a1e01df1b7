/*
 * Contract for system queries: MSI product lookups, version data, environment expansion and WoW64
 * environment block conversion, registry tree copies, boot time and update checks. Most calls
 * report success as a bool, with results in out or ref parameters.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace EvviNo.Hub.SfdAgent.Utils
{
    public interface ISys
    {
        /// <summary>
        /// The evaluators take the same dictionary shape that IRuleEvaluator.EvaluateRule accepts
        /// as its properties table.
        /// </summary>
        bool GetSystemProperties(out IDictionary<string, Func<object>> evaluators);
        object GetVersionData(string propertyName);
        bool ExpandEnvVars(IntPtr env, string envString, out string expandedEnvString);
        bool Amd64EnvironmentBlockToWow64(ref IntPtr environment);
        bool GetMsiRelatedProduct(string upgradeCode, int productIndex, out string relatedProduct);
        bool GetMsiProductVersion(string productCode, out Version productVersion, out bool isInstalled);
        bool RegistryCopyTree(RegistryKey source, string sourceKeyName, RegistryKey destination, string destinationKeyName);
        bool RegistryCopyTree(RegistryKey source, string sourceKeyName, RegistryKey destination, string destinationKeyName, RegistrySecurity sa);
        DateTime GetBootTime();
        bool IsUpdateInstalled(string kbNumber, string minVersion);
    }
}
