/*
 * Wraps Microsoft.Win32 registry access behind one interface, covering opening base keys and
 * subkeys, reading, writing and deleting values and subkeys, and existence checks. Most operations
 * come in two forms: one acts on an already open RegistryKey and one takes a key path string.
 * Where a RegistryView parameter has a default, that default is the 64-bit view.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace VELVEREN.Win32.Utilities.RegistryManager
{
    public interface IRegistryManager
    {
        /// <summary>
        /// The int overload exists alongside the string one, and both take the subkey and the value
        /// name as separate arguments.
        /// </summary>
        void AddOrUpdateToRegistry(string subKeyName, string keyName, string value);
        void AddOrUpdateToRegistry(string subKeyName, string keyName, int value);
        void DeleteFromRegistry(string registryKeyName, string value);
        void DeleteSubTree(string keyName);
        /// <summary>
        /// The overloads go from no arguments, to a hive, to a hive plus a view; RegistryKey
        /// implements IDisposable.
        /// </summary>
        RegistryKey OpenBaseKey();
        RegistryKey OpenBaseKey(RegistryHive hive);
        RegistryKey OpenBaseKey(RegistryHive hive, RegistryView view);
        RegistryKey LocalMachineOpenSubKey(string key);
        RegistryKey LocalMachineOpenSubKey(string key, RegistryView registryView);
        RegistryKey HkeyUsersOpenSubKey(string key);
        RegistryKey OpenSubKey(RegistryKey key, string name);
        RegistryKey OpenSubKey(RegistryKey key, string name, bool writable);
        RegistryKey OpenSubKey(string key, bool writable);
        string GetName(RegistryKey key);
        string[] GetSubKeyNames(RegistryKey key); 
        object GetValue(RegistryKey key, string name);
        object GetValue(RegistryKey key, string name, object defaultValue, RegistryValueOptions options);
        object GetValue(string keyName, string name, object defaultValue);
        /// <summary>
        /// When defaultValue is omitted it is default(T), for example 0 for int or null for string.
        /// </summary>
        T GetValue<T>(string keyPath, string name, T defaultValue = default(T));
        T GetValue<T>(RegistryKey key, string name, T defaultValue = default(T));
        string GetValueFromRegistry(string subKeyPath, string keyName);
        string GetLocalMachineRegistrySettingValue(string key, string settingName);
        string GetLocalMachineSettingValueWith64Bit(string key, string settingName);
        /// <summary>
        /// Returns an IEnumerable rather than the string[] given by GetSubKeyNames, and reads the
        /// 64-bit view unless another view is passed.
        /// </summary>
        IEnumerable<string> GetLocalMachineSubKeyNames(string key, RegistryView registryView = RegistryView.Registry64);
        bool CheckKeyExists(string key, RegistryView registryView = RegistryView.Registry64);
        void SetValue(RegistryKey key, string name, object value);
        /// <summary>
        /// These generic overloads still take value as object, so T appears only as a type
        /// argument.
        /// </summary>
        void SetValue<T>(RegistryKey key, string name, object value);
        void SetValue<T>(string key, string name, object value);
        /// <summary>
        /// This is the only SetValue overload that names the RegistryValueKind explicitly.
        /// </summary>
        void SetValue(RegistryKey key, string name, object value, RegistryValueKind valueKind);
        RegistryKey CreateSubKey(RegistryKey key, string subkey);
        RegistryKey CreateSubKey(RegistryKey key, string subkey, bool writable);
        RegistryKey CreateSubKey(string key, bool writable = true);
        string[] GetValueNames(RegistryKey key);
        /// <summary>
        /// Every DeleteSubKey, DeleteSubKeyTree and DeleteValue overload takes
        /// throwOnMissingSubKey, which is true when omitted.
        /// </summary>
        void DeleteSubKey(RegistryKey key, string name, bool throwOnMissingSubKey = true);
        void DeleteSubKey(string key, bool throwOnMissingSubKey = true);
        void DeleteSubKeyTree(RegistryKey key, string name, bool throwOnMissingSubKey = true);
        void DeleteSubKeyTree(string key, bool throwOnMissingSubKey = true);
        void DeleteValue(RegistryKey key, string name, bool throwOnMissingSubKey = true);
        void DeleteValue(string key, string name, bool throwOnMissingSubKey = true);
        bool HasValue(RegistryKey key, string name);
        /// <summary>
        /// The path-based check takes a view, which is the 64-bit view when omitted; the
        /// RegistryKey overload takes no view parameter.
        /// </summary>
        bool HasValue(string key, string name, RegistryView registryView = RegistryView.Registry64);
        RegistryValueKind GetValueKind(RegistryKey key, string name);
    }
}
