/*
 * Minimal registry access by subkey path and value name. Writes have string and int overloads, and
 * reads return a string.
 */
namespace VELVEREN.Win32.Utilities.GenericHelper
{
    public interface IGenericRegistryHelper
    {
        void AddOrUpdateToRegistry(string subKeyName, string keyName, string value);
        void AddOrUpdateToRegistry(string subKeyName, string keyName, int value);
        void DeleteFromRegistry(string registryKeyName, string value);
        string GetValueFromRegistry(string subKeyPath, string keyName);
    }
}
