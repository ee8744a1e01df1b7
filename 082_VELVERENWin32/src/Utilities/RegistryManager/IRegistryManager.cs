// ReSharper disable BuiltInTypeReferenceStyle
namespace VELVEREN.Win32.Utilities.RegistryManager
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;

    public interface IRegistryManager
    {
        /// <summary>
        /// Add or Update a value
        /// </summary>
        void AddOrUpdateToRegistry(string subKeyName, string keyName, string value);

        /// <summary>
        /// Add or Update a value
        /// </summary>
        void AddOrUpdateToRegistry(string subKeyName, string keyName, int value);

        void DeleteFromRegistry(string registryKeyName, string value);

        void DeleteSubTree(string keyName);

        /// <summary>
        /// Retrieves a new instance of LocalMachine hive in the HKLM\SOFTWARE\Wow6432Node\LanvaRen key.
        /// </summary>
        RegistryKey OpenBaseKey();

        /// <summary>
        /// Retrieves a new instance of specified hive in the HKLM\SOFTWARE\Wow6432Node\LanvaRen key.
        /// </summary>
        RegistryKey OpenBaseKey(RegistryHive hive);

        /// <summary>
        /// Retrieves a new instance of specified hive in the HKLM\SOFTWARE\Wow6432Node\LanvaRen key.
        /// </summary>
        RegistryKey OpenBaseKey(RegistryHive hive, RegistryView view);

        /// <summary>
        /// Call to open subkey with base set as Local Machine hive in the Registry view as 64 bit.
        /// </summary>
        /// <param name="key">i.e LanvaRen, LanvaRen\Providers(\SOFTWARE\LanvaRen is implicitly added to the key).</param>
        /// <returns>Returns the registry key corresponding to the specified sub key with specified options.</returns>
        RegistryKey LocalMachineOpenSubKey(string key);

        /// <summary>
        /// /// Call to open subkey with base set as local machine hive in the Registry view as 64 bit.
        /// </summary>
        /// <param name="key">i.e LanvaRen, LanvaRen\Providers(\SOFTWARE\LanvaRen is implicitly added to the key).</param>
        /// <param name="registryView">View Type i.e Registry64, Registry32</param>
        /// <returns>Returns the registry key corresponding to the specified sub key with specified options.</returns>
        RegistryKey LocalMachineOpenSubKey(string key, RegistryView registryView);

        /// <summary>
        /// Call to open subkey with base set as HKEY_Users hive.
        /// </summary>
        /// <param name="key">User Sid with path</param>
        /// <returns>Returns the registry key corresponding to the specified sub key with specified options.</returns>
        RegistryKey HkeyUsersOpenSubKey(string key);

        /// <summary>
        /// Call to retrieve the subkey from base sub key .
        /// </summary>
        RegistryKey OpenSubKey(RegistryKey key, string name);

        /// <summary>
        /// Call to retrieve the subkey of base key key.
        /// </summary>
        RegistryKey OpenSubKey(RegistryKey key, string name, bool writable);

        /// <summary>
        /// Call to retrieve the subkey from local machine.
        /// </summary>
        RegistryKey OpenSubKey(string key, bool writable);

        /// <summary>
        /// Retrieves the name of the key.
        /// </summary>
        /// <param name="key">Key path.</param>
        string GetName(RegistryKey key);

        /// <summary>
        ///  Retrieves an array of strings containing the names of the subkeys for a key.
        /// </summary>
        /// <param name="key">Key path.</param>
        /// <returns>An array of strings that contains the names of the subkeys for a key.
        /// --The array is empty when there are no subkeys.
        /// </returns>
        string[] GetSubKeyNames(RegistryKey key);

        /// <summary>
        /// Call to retrieve the value associated with the key(Eg: HKLM\SOFTWARE\LanvaRen\sa2_ServerSettings)
        /// </summary>
        object GetValue(RegistryKey key, string name);

        /// <summary>
        /// Call to retrieve the value associated with the key(Eg: HKLM\SOFTWARE\LanvaRen\sa2_ServerSettings).
        /// </summary>
        object GetValue(RegistryKey key, string name, object defaultValue, RegistryValueOptions options);

        /// <summary>
        /// Call to retrieve the value associated with the key(Eg: HKLM\SOFTWARE)
        /// </summary>
        object GetValue(string keyName, string name, object defaultValue);

        /// <summary>
        /// Gets the value data for the specified value name of the specified key path
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="keyPath">Key path as string</param>
        /// <param name="name">Key name</param>
        /// <param name="defaultValue">Default return value</param>
        /// <returns>Value data or default value</returns>
        T GetValue<T>(string keyPath, string name, T defaultValue = default(T));

        /// <summary>
        /// Gets the value data for the specified value name of the specified registry key
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">Registry key</param>
        /// <param name="name">Key name</param>
        /// <param name="defaultValue">Default return value</param>
        /// <returns>Value data as <typeparamref name="T"/> or default value</returns>
        T GetValue<T>(RegistryKey key, string name, T defaultValue = default(T));

        /// <summary>
        /// Retrieves the value associated with the specified name/ value pair in subkey.
        /// </summary>
        /// <param name="subKeyPath">Registry path.</param>
        /// <param name="keyName">Key Name(Eg: Version)</param>
        /// <returns>value associated with the specified name/ value pair in subkey.</returns>
        string GetValueFromRegistry(string subKeyPath, string keyName);
     
        /// <summary>
        /// Get the Registry Setting Value under the path "HKLM\SOFTWARE\LanvaRen\"
        /// </summary>
        string GetLocalMachineRegistrySettingValue(string key, string settingName);

        /// <summary>
        /// Get the Value under the Registry path "HKLM\SOFTWARE\LanvaRen\" in 64 bit mode
        /// </summary>
        string GetLocalMachineSettingValueWith64Bit(string key, string settingName);

        /// <summary>
        /// Get the Sub key names associated with the specified Registry path under HKLM
        /// </summary>
        IEnumerable<string> GetLocalMachineSubKeyNames(string key, RegistryView registryView = RegistryView.Registry64);

        /// <summary>
        /// To check whether Key is present or not
        /// </summary>
        /// <param name="key">Key Path</param>
        /// <returns>Bool</returns>
        bool CheckKeyExists(string key, RegistryView registryView = RegistryView.Registry64);

        /// <summary>
        /// To set the Value associated with the given registry path and key as string value kind
        /// </summary>
        /// <param name="key">Key path</param>
        /// <param name="name">Key Name</param>
        /// <param name="value">Value to be set</param>
        void SetValue(RegistryKey key, string name, object value);

        /// <summary>
        /// To set the Value associated with the given registry path and key
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">Key path</param>
        /// <param name="name">Key Name</param>
        /// <param name="value">Value to be set</param>
        void SetValue<T>(RegistryKey key, string name, object value);

        /// <summary>
        /// To set the Value associated with the given registry path and key
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">Key path</param>
        /// <param name="name">Key Name</param>
        /// <param name="value">Value to be set</param>
        void SetValue<T>(string key, string name, object value);

        /// <summary>
        /// To set the Value associated with the given registry path, key and value kind 
        /// </summary>
        /// <param name="key">Key path</param>
        /// <param name="name">Key Name</param>
        /// <param name="value">Value to be set</param>
        /// <param name="valueKind">Value Kind</param>
        void SetValue(RegistryKey key, string name, object value, RegistryValueKind valueKind);

        /// <summary>
        /// To create new key 
        /// </summary>
        /// <param name="key">subkey base</param>
        /// <param name="subkey">new sub key name </param>
        RegistryKey CreateSubKey(RegistryKey key, string subkey);

        /// <summary>
        /// To create new key 
        /// </summary>
        /// <param name="key">subkey base</param>
        /// <param name="subkey">new sub key name </param>
        RegistryKey CreateSubKey(RegistryKey key, string subkey, bool writable);

        /// <summary>
        /// To create new key with base key as local machine.
        /// <remarks>In this Operation registry view is set to Registry64 view always.</remarks>
        /// </summary>
        /// <param name="key">base key as local machine</param>
        /// <param name="writable">bool to set editable under registry key.</param>
        RegistryKey CreateSubKey(string key, bool writable = true);

        /// <summary>
        /// Returns values name for a given Registry key 
        /// </summary>
        string[] GetValueNames(RegistryKey key);

        /// <summary>
        /// To delete sub key from the key
        /// </summary>
        void DeleteSubKey(RegistryKey key, string name, bool throwOnMissingSubKey = true);

        /// <summary>
        /// To delete sub key from the key
        /// </summary>
        void DeleteSubKey(string key, bool throwOnMissingSubKey = true);

        /// <summary>
        /// To Delete SubKey tree
        /// </summary>
        void DeleteSubKeyTree(RegistryKey key, string name, bool throwOnMissingSubKey = true);

        /// <summary>
        /// To Delete SubKey tree
        /// </summary>
        void DeleteSubKeyTree(string key, bool throwOnMissingSubKey = true);

        /// <summary>
        /// To delete a value
        /// </summary>
        void DeleteValue(RegistryKey key, string name, bool throwOnMissingSubKey = true);

        /// <summary>
        /// To delete a value
        /// </summary>
        void DeleteValue(string key, string name, bool throwOnMissingSubKey = true);
        
        /// <summary>
        /// To get whether registry key has value with given name
        /// </summary>
        /// <param name="key">An opened registry key</param>
        /// <param name="name">Value name</param>
        /// <returns>An output whether value with given name exists</returns>
        bool HasValue(RegistryKey key, string name);

        /// <summary>
        /// To get whether registry key has value with given name
        /// </summary>
        /// <param name="key">A string reference to a registry key</param>
        /// <param name="name">Value name</param>
        /// <returns>An output whether value with given name exists</returns>
        bool HasValue(string key, string name, RegistryView registryView = RegistryView.Registry64);

        /// <summary>
        /// To get registry value kind
        /// </summary>
        /// <param name="key">Registry key</param>
        /// <param name="name">Value name</param>
        /// <returns>The registry value kind for the given value</returns>
        RegistryValueKind GetValueKind(RegistryKey key, string name);
    }
}
