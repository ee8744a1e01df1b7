// ReSharper disable BuiltInTypeReferenceStyle
namespace VELVEREN.Win32.Utilities.RegistryManager
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// The agent's access to the registry. Key paths given as strings are under HKEY_LOCAL_MACHINE in
    /// its 64-bit view (e.g. "SOFTWARE\LANVAREN"), unless a view is given.
    /// </summary>
    public class RegistryManager : IRegistryManager
    {
        public void AddOrUpdateToRegistry(string subKeyName, string keyName, string value)
        {
            using (var key = CreateSubKey(subKeyName))
            {
                key.SetValue(keyName, value, RegistryValueKind.String);
            }
        }

        public void AddOrUpdateToRegistry(string subKeyName, string keyName, int value)
        {
            using (var key = CreateSubKey(subKeyName))
            {
                key.SetValue(keyName, value, RegistryValueKind.DWord);
            }
        }

        public void DeleteFromRegistry(string registryKeyName, string value) => DeleteValue(registryKeyName, value, false);

        public void DeleteSubTree(string keyName) => DeleteSubKeyTree(keyName, false);

        public RegistryKey OpenBaseKey() => OpenBaseKey(RegistryHive.LocalMachine);

        public RegistryKey OpenBaseKey(RegistryHive hive) => OpenBaseKey(hive, RegistryView.Registry64);

        public RegistryKey OpenBaseKey(RegistryHive hive, RegistryView view) => RegistryKey.OpenBaseKey(hive, view);

        public RegistryKey LocalMachineOpenSubKey(string key) => LocalMachineOpenSubKey(key, RegistryView.Registry64);

        public RegistryKey LocalMachineOpenSubKey(string key, RegistryView registryView)
        {
            using (var baseKey = OpenBaseKey(RegistryHive.LocalMachine, registryView))
            {
                return baseKey.OpenSubKey(key);
            }
        }

        public RegistryKey HkeyUsersOpenSubKey(string key)
        {
            using (var baseKey = OpenBaseKey(RegistryHive.Users))
            {
                return baseKey.OpenSubKey(key, true);
            }
        }

        public RegistryKey OpenSubKey(RegistryKey key, string name) => key?.OpenSubKey(name);

        public RegistryKey OpenSubKey(RegistryKey key, string name, bool writable) => key?.OpenSubKey(name, writable);

        public RegistryKey OpenSubKey(string key, bool writable)
        {
            using (var baseKey = OpenBaseKey())
            {
                return baseKey.OpenSubKey(key, writable);
            }
        }

        public string GetName(RegistryKey key) => key?.Name;

        public string[] GetSubKeyNames(RegistryKey key) => key?.GetSubKeyNames() ?? new string[0];

        public object GetValue(RegistryKey key, string name) => key?.GetValue(name);

        public object GetValue(RegistryKey key, string name, object defaultValue, RegistryValueOptions options) =>
            key == null ? defaultValue : key.GetValue(name, defaultValue, options);

        public object GetValue(string keyName, string name, object defaultValue)
        {
            using (var key = OpenSubKey(keyName, false))
            {
                return key == null ? defaultValue : key.GetValue(name, defaultValue);
            }
        }

        public T GetValue<T>(string keyPath, string name, T defaultValue = default(T))
        {
            using (var key = OpenSubKey(keyPath, false))
            {
                return GetValue(key, name, defaultValue);
            }
        }

        public T GetValue<T>(RegistryKey key, string name, T defaultValue = default(T))
        {
            var value = key?.GetValue(name);
            if (value == null)
            {
                return defaultValue;
            }

            try
            {
                return (T)ConvertTo(value, typeof(T));
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException || ex is NotSupportedException)
            {
                return defaultValue;
            }
        }

        public string GetValueFromRegistry(string subKeyPath, string keyName) => GetValue(subKeyPath, keyName, null)?.ToString();

        public string GetLocalMachineRegistrySettingValue(string key, string settingName) => GetValueFromRegistry(key, settingName);

        public string GetLocalMachineSettingValueWith64Bit(string key, string settingName)
        {
            using (var subKey = LocalMachineOpenSubKey(key, RegistryView.Registry64))
            {
                return subKey?.GetValue(settingName)?.ToString();
            }
        }

        public IEnumerable<string> GetLocalMachineSubKeyNames(string key, RegistryView registryView = RegistryView.Registry64)
        {
            using (var subKey = LocalMachineOpenSubKey(key, registryView))
            {
                return subKey?.GetSubKeyNames() ?? Enumerable.Empty<string>();
            }
        }

        public bool CheckKeyExists(string key, RegistryView registryView = RegistryView.Registry64)
        {
            using (var subKey = LocalMachineOpenSubKey(key, registryView))
            {
                return subKey != null;
            }
        }

        public void SetValue(RegistryKey key, string name, object value) => key.SetValue(name, value);

        public void SetValue<T>(RegistryKey key, string name, object value)
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(int) || type == typeof(uint) || type == typeof(short) || type == typeof(byte))
            {
                key.SetValue(name, Convert.ToInt32(value, CultureInfo.InvariantCulture), RegistryValueKind.DWord);
            }
            else if (type == typeof(long) || type == typeof(ulong))
            {
                key.SetValue(name, Convert.ToInt64(value, CultureInfo.InvariantCulture), RegistryValueKind.QWord);
            }
            else if (type == typeof(string[]))
            {
                key.SetValue(name, value, RegistryValueKind.MultiString);
            }
            else if (type == typeof(byte[]))
            {
                key.SetValue(name, value, RegistryValueKind.Binary);
            }
            else
            {
                key.SetValue(name, Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty, RegistryValueKind.String);
            }
        }

        public void SetValue<T>(string key, string name, object value)
        {
            using (var subKey = CreateSubKey(key))
            {
                SetValue<T>(subKey, name, value);
            }
        }

        public void SetValue(RegistryKey key, string name, object value, RegistryValueKind valueKind) => key.SetValue(name, value, valueKind);

        public RegistryKey CreateSubKey(RegistryKey key, string subkey) => key.CreateSubKey(subkey);

        public RegistryKey CreateSubKey(RegistryKey key, string subkey, bool writable) =>
            key.CreateSubKey(subkey, writable ? RegistryKeyPermissionCheck.ReadWriteSubTree : RegistryKeyPermissionCheck.ReadSubTree);

        public RegistryKey CreateSubKey(string key, bool writable = true)
        {
            using (var baseKey = OpenBaseKey())
            {
                return CreateSubKey(baseKey, key, writable);
            }
        }

        public string[] GetValueNames(RegistryKey key) => key?.GetValueNames() ?? new string[0];

        public void DeleteSubKey(RegistryKey key, string name, bool throwOnMissingSubKey = true) => key.DeleteSubKey(name, throwOnMissingSubKey);

        public void DeleteSubKey(string key, bool throwOnMissingSubKey = true)
        {
            using (var baseKey = OpenBaseKey())
            {
                baseKey.DeleteSubKey(key, throwOnMissingSubKey);
            }
        }

        public void DeleteSubKeyTree(RegistryKey key, string name, bool throwOnMissingSubKey = true) => key.DeleteSubKeyTree(name, throwOnMissingSubKey);

        public void DeleteSubKeyTree(string key, bool throwOnMissingSubKey = true)
        {
            using (var baseKey = OpenBaseKey())
            {
                baseKey.DeleteSubKeyTree(key, throwOnMissingSubKey);
            }
        }

        public void DeleteValue(RegistryKey key, string name, bool throwOnMissingSubKey = true) => key.DeleteValue(name, throwOnMissingSubKey);

        public void DeleteValue(string key, string name, bool throwOnMissingSubKey = true)
        {
            using (var subKey = OpenSubKey(key, true))
            {
                if (subKey == null)
                {
                    if (throwOnMissingSubKey)
                    {
                        throw new ArgumentException($"Registry key {key} does not exist.", nameof(key));
                    }

                    return;
                }

                subKey.DeleteValue(name, throwOnMissingSubKey);
            }
        }

        public bool HasValue(RegistryKey key, string name) =>
            key?.GetValueNames().Any(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase)) ?? false;

        public bool HasValue(string key, string name, RegistryView registryView = RegistryView.Registry64)
        {
            using (var subKey = LocalMachineOpenSubKey(key, registryView))
            {
                return HasValue(subKey, name);
            }
        }

        public RegistryValueKind GetValueKind(RegistryKey key, string name) => key.GetValueKind(name);

        private RegistryKey CreateSubKey(string key) => CreateSubKey(key, true);

        /// <summary>
        /// Registry values come back as string, int (DWORD), long (QWORD), string[] or byte[]; this
        /// turns one into the type the caller asks for (e.g. "True" or 1 into bool, a name into an enum).
        /// </summary>
        private static object ConvertTo(object value, Type targetType)
        {
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(string))
            {
                return text;
            }

            if (type == typeof(bool))
            {
                return int.TryParse(text, out var number) ? number != 0 : bool.Parse(text);
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }

            if (type == typeof(Guid))
            {
                return Guid.Parse(text);
            }

            if (type == typeof(DateTimeOffset))
            {
                return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
            }

            if (type == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }

            var converter = TypeDescriptor.GetConverter(type);
            return converter.CanConvertFrom(typeof(string))
                ? converter.ConvertFromInvariantString(text)
                : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
