/*
 * Contract for reading the values under a registry path, filtered by a case-insensitive substring
 * of the value name.
 */
using VELVEREN.Win32.Agent.Entity.RegistryOperation;
using Microsoft.Win32;
using System.Collections.Generic;
 
namespace VELVEREN.Win32.Utilities.RegistryProvider
{
    public interface IRegistryProvider
    {
        IEnumerable<RegistryKeyDetails> GetRegistryDetails(string registryPath, string valueName, RegistryHive hive);
    }
}
