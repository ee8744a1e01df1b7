/*
 * Groups registry operations. It updates encryption and install-directory values and runs general
 * set, read and delete calls. Current-user variants return a bool, and helpers turn text into a
 * typed registry value or a hive name into a RegistryHive.
 */
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;

namespace VELVEREN.Win32.Utilities.RegistryManager
{
    public interface IRegistryHelper
    {
        void UpdateFileEncryptionRegistry(string key, string value);

        void UpdateSystemEncryptionRegistry(string key, string value);

        /// <summary>
        ///     Get's a particular value from:
        ///     HKCU\SOFTWARE\Wow6432Node\LanvaRen
        /// </summary>
        string GetFileEncryptionRegistry(string key);

        void UpdateInstallDirRegistry(string installPath);

        /// <summary>
        /// Two overloads write either a string or an int under the given subkey and key.
        /// </summary>
        void UpdateRegistry(string subkeyGeneral, string key, string value);
        void UpdateRegistry(string subkeyGeneral, string key, int value);

        /// <summary>
        /// dataType defaults to RegistryValueKind.Unknown; ConvertDataToRegistryDataType produces
        /// the object form that a given kind needs from a string.
        /// </summary>
        void SetValueRegistry(string subkeyGeneral,
            string key,
            object value,
            RegistryValueKind dataType = RegistryValueKind.Unknown);

        string GetValueFromRegistry(string keyPath, string keyName);

        void DeleteRegistryKey(string registryName, string value);

        bool DeleteUpgradeStatusKey();

        bool UpdateRegistryForCurrentUser(string subkeyGeneral,
            string key,
            string value,
            RegistryValueKind type = RegistryValueKind.Unknown);

        object ConvertDataToRegistryDataType(string data, RegistryValueKind dataType);
        string GetRegistryValueForCurrentUser(string keyPath, string keyName);
        bool DeleteRegistryValueFromHkcu(string subkeyGeneral, string key);
        bool DeleteRegistryKeyFromHkcu(string subkeyName);

        /// <summary>
        /// Maps a hive given as text to the RegistryHive enum value used to open base keys.
        /// </summary>
        RegistryHive GetRegistryHive(string hive);
    }
}
