using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using AuthorizationRuleCollection = System.Security.AccessControl.AuthorizationRuleCollection;
using RegistryAccessRule = System.Security.AccessControl.RegistryAccessRule;
namespace VELVEREN.Win32.Utilities.RegistryManager
{
    /// <summary>
    /// Exposes the Windows registry as a .Net interface
    /// </summary>
    public interface IRegistryManager
    {
        /// <summary>
        /// Adds or updates a registry entry with a string value in <paramref key="subKeyName"/> under the given <paramref key="keyName"/> as the name
        /// </summary>
        void AddOrUpdateToRegistry(string subKeyName, string keyName, string value);

        /// <summary>
        /// Adds or updates a registry entry with a DWORD value in<paramref key="subKeyName"/> under the given <paramref key="keyName"/> as the name
        /// </summary>
        void AddOrUpdateToRegistry(string subKeyName, string keyName, int value);

        #region Registry Key Retrieval

        /// <summary>
        /// Deletes a subkey in HKLM\Software\<paramref key="registryKeyName"/> having the provided <paramref key="value"/>
        /// </summary>
        void DeleteFromRegistry(string registryKeyName, string value);

        /// <summary>
        /// Deletes subkey from registry based on key name
        /// </summary>
        void DeleteSubTree(string keyName);

        /// <summary>
        /// Opens the base key.
        /// </summary>
        /// <returns>A RegistryKey instance that represents HKLM</returns>
        RegistryKey OpenBaseKey();

        /// <summary>
        /// Opens the base key.
        /// </summary>
        /// <returns>A RegistryKey instance that represents the hive provided in <paramref name="hive"/></returns>
        RegistryKey OpenBaseKey(RegistryHive hive);

        /// <summary>
        /// Opens the base key.
        /// </summary>
        /// <returns>A RegistryKey instance that represents the hive provided in <paramref name="hive"/></returns>
        RegistryKey OpenBaseKey(RegistryHive hive, RegistryView view);

        /// <summary>
        /// Opens a registry sub key in hive:HKLM
        /// </summary>
        /// <param name="key">the sub key to be opened</param>
        RegistryKey LocalMachineOpenSubKey(string key);

        /// <summary>
        /// Opens a sub key under registry location HKLM with the given <paramref name="registryView"/>
        /// </summary>
        /// <returns>the registry key instance</returns>
        RegistryKey LocalMachineOpenSubKey(string key, RegistryView registryView);

        /// <summary>
        /// Gets a sub key in hive:HKEY_USERS
        /// </summary>
        RegistryKey HkeyUsersOpenSubKey(string key);

        /// <summary>
        /// Retrieves a new Registry key that represents the requested sub key with default writable value as false.
        /// </summary>
        RegistryKey OpenSubKey(RegistryKey key, string name);

        /// <summary>
        /// Retrieves a new Registry key that represents the requested sub key.
        /// </summary>
        RegistryKey OpenSubKey(RegistryKey key, string name, bool writable);

        /// <summary>
        /// Retrieves a new Registry key that represents the requested sub key.
        /// </summary>
        RegistryKey OpenSubKey(string key, bool writable);

        /// <summary>
        /// Retrieves the name of the key input.
        /// </summary>
        string GetName(RegistryKey key);

        /// <summary>
        /// Retrieves an array of strings that contain all the subkey names.
        /// </summary>
        string[] GetSubKeyNames(RegistryKey key);

        /// <summary>
        /// Retrieves the value associated with the specified name. Returns null if the name/value pair does not exist in the registry.
        /// </summary>
        object GetValue(RegistryKey key, string name);

        /// <summary>
        /// Retrieves the value associated with the specified name, using the given retrieval options.
        /// </summary>
        object GetValue(RegistryKey key, string name, object defaultValue, RegistryValueOptions options);

        /// <summary>
        /// Retrieves the value associated with the specified name, in the specified registry key. If the value does not exist, returns <paramref name="defaultValue"/>.
        /// </summary>
        object GetValue(string keyName, string name, object defaultValue);

        /// <summary>
        /// Retrieves the value associated with the specified name, in the specified registry key path.
        /// </summary>
        T GetValue<T>(string keyPath, string name, T defaultValue = default(T));

        /// <summary>
        /// Retrieves the value associated with the specified name, in the specified registry key.
        /// </summary>
        T GetValue<T>(RegistryKey key, string name, T defaultValue = default(T));

        /// <summary>
        /// Gets value data for specified subkey and keyName from the registry.
        /// </summary>
        string GetValueFromRegistry(string subKeyPath, string keyName);

        /// <summary>
        /// Gets the value of a specific registry sub key by using the provided key path and registry setting name.
        /// </summary>
        string GetLocalMachineRegistrySettingValue(string key, string settingName);

        /// <summary>
        /// Gets the setting value under HKLM\SOFTWARE\Wow6432Node.
        /// </summary>
        string GetLocalMachineSettingValueWith64Bit(string key, string settingName);

        /// <summary>
        /// Gets the names of the sub keys of a key in hive:HKLM
        /// </summary>
        IEnumerable<string> GetLocalMachineSubKeyNames(string key, RegistryView registryView = RegistryView.Registry64);

        /// <summary>
        /// Check whether a key is exists in the registry hive
        /// </summary>
        bool CheckKeyExists(string key, RegistryView registryView = RegistryView.Registry64);

        /// <summary>
        /// set the specified value associated with the name into the specificed key.
        /// </summary>
        void SetValue(RegistryKey key, string name, object value);

        /// <summary>
        /// set the specified value associated with the name into the specificed key.
        /// </summary>
        void SetValue<T>(RegistryKey key, string name, object value);
        /// <summary>
        /// set the specified value associated with the name into the specificed key.
        /// </summary>
        void SetValue<T>(string key, string name, object value);

        /// <summary>
        /// set the specified value associated with the name into the specificed key with the given value kind.
        /// </summary>
        void SetValue(RegistryKey key, string name, object value, RegistryValueKind valueKind);
        #endregion

        #region Registry Key Operation Methods

        /// <summary>
        /// Creates a new subkey to the specified registry key.
        /// </summary>
        RegistryKey CreateSubKey(RegistryKey key, string subkey);

        /// <summary>
        /// Creates a new subkey with write permissions to the specified registry key.
        /// </summary>
        RegistryKey CreateSubKey(RegistryKey key, string subkey, bool writable);

        /// <summary>
        /// Creates a new subkey with write permissions to the specified registry key.
        /// </summary>
        RegistryKey CreateSubKey(string key, bool writable = true);

        /// <summary>
        /// Retrieves an array of strings that contain all the value names of the specified key
        /// </summary>
        string[] GetValueNames(RegistryKey key);

        /// <summary>
        /// Deletes a specified subkey from the registry of the specified key.
        /// </summary>
        void DeleteSubKey(RegistryKey key, string name, bool throwOnMissingSubKey = true);

        /// <summary>
        /// Deletes a specified subkey from the registry of the specified key.
        /// </summary>
        void DeleteSubKey(string key, bool throwOnMissingSubKey = true);

        /// <summary>
        /// Deletes the specified subkey and any child subkeys recursively followed by the values under all subkeys.
        /// </summary>
        void DeleteSubKeyTree(RegistryKey key, string name, bool throwOnMissingSubKey = true);

        /// <summary>
        /// Deletes the specified subkey and any child subkeys recursively followed by the values under all subkeys.
        /// </summary>
        void DeleteSubKeyTree(string key, bool throwOnMissingSubKey = true);

        /// <summary>
        /// Deletes the specified value from this key.
        /// </summary>
        void DeleteValue(RegistryKey key, string name, bool throwOnMissingSubKey = true);

        /// <summary>
        /// Deletes the specified value from this key.
        /// </summary>
        void DeleteValue(string key, string name, bool throwOnMissingSubKey = true);

        /// <summary>
        /// Checks whether the key holds a value with the given name.
        /// </summary>
        bool HasValue(RegistryKey key, string name);

        /// <summary>
        /// Checks whether the key holds a value with the given name.
        /// </summary>
        bool HasValue(string key, string name, RegistryView registryView = RegistryView.Registry64);

        /// <summary>
        /// Gets the type of the specified value.
        /// </summary>
        RegistryValueKind GetValueKind(RegistryKey key, string name);
        #endregion
    }
}
