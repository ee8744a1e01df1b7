using System.Collections.Generic;
using VELVEREN.Win32.Agent.Entity.RegistryOperation;
using Microsoft.Win32;

namespace VELVEREN.Win32.Utilities.RegistryProvider
{
    public interface IRegistryProvider
    {
        IEnumerable<RegistryKeyDetails> GetRegistryDetails(string registryPath, string valueName, RegistryHive hive);
    }
}
