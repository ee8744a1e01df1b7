/*
 * Reads, writes and deletes registry values and keys directly through RegistryKey, under HKLM for
 * agent settings and under HKCU for per-user data. The HKLM writers all go through
 * SetValueRegistry, which always uses the 64-bit view, creates the subkey if needed and logs
 * failures instead of throwing. The readers all go through GetValueFromRegistry(RegistryKey, ...),
 * which returns the value as text or null. ConvertDataToRegistryDataType turns text into the .NET
 * type that a given value kind expects before an HKCU write, and GetRegistryHive maps short hive
 * names to RegistryHive.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using VELVEREN.Win32.Utilities.Extensions;
 
namespace VELVEREN.Win32.Utilities.RegistryManager
{
    public class RegistryHelper : IRegistryHelper
    {
        private readonly ILogger<RegistryHelper> logger;
 
        public RegistryHelper(ILogger<RegistryHelper> logger)
        {
            this.logger = logger;
        }
        
        public void UpdateFileEncryptionRegistry(string key, string value)
        {
            this.UpdateRegistry(@"SOFTWARE\LANVAREN\Encryption", key, value);
        }

        public void UpdateSystemEncryptionRegistry(string key, string value)
        {
            this.UpdateRegistry(@"SOFTWARE\LANVAREN\SystemEncryption", key, value);
        }

        /// <summary>
        /// Reads only the file-encryption key; the system-encryption settings written above are not
        /// read back here.
        /// </summary>
        public string GetFileEncryptionRegistry(string key)
        {
           return this.GetValueFromRegistry(@"SOFTWARE\LANVAREN\Encryption", key); 
        }
 
        public void UpdateInstallDirRegistry(string installPath)
        {
            // The kind is given explicitly, so the install path is always stored as REG_SZ.
            this.SetValueRegistry(@"SOFTWARE\LANVAREN", "INSTALLDIR", installPath, RegistryValueKind.String);
        }
 
        /// <summary>
        /// No kind is passed, so SetValue infers it from the .NET type: a string becomes REG_SZ
        /// and, in the int overload below, an Int32 becomes REG_DWORD.
        /// </summary>
        public void UpdateRegistry(string subkeyGeneral, string key, string value)
        {
            this.SetValueRegistry(subkeyGeneral, key, value);
        }

        public void UpdateRegistry(string subkeyGeneral, string key, int value)
        {
            this.SetValueRegistry(subkeyGeneral, key, value);
        }

        /// <summary>
        /// Always uses the 64-bit HKLM view, whatever the OS bitness, unlike the HKCU methods.
        /// Exceptions are logged and swallowed, so callers get no sign that the write failed.
        /// </summary>
        public void SetValueRegistry(string subkeyGeneral, string key, object value, RegistryValueKind dataType = RegistryValueKind.Unknown)
        {
            try
            {
                using var rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                var subKey = rootKey.OpenSubKey(subkeyGeneral, true);
                if (subKey == null)
                {
                    // The handle returned by CreateSubKey is closed, and the key is reopened with
                    // write access.
                    rootKey.CreateSubKey(subkeyGeneral)?.Dispose();
                    subKey = rootKey.OpenSubKey(subkeyGeneral, true);
                }

                using var writableSubKey = subKey;

                // An empty or null name is skipped, so this method never writes the key's unnamed
                // value.
                if (subKey != null && !string.IsNullOrEmpty(key))
                {
                    if (dataType == RegistryValueKind.Unknown)
                    {
                        subKey.SetValue(key, value);
                    }
                    else
                    {
                        subKey.SetValue(key, value, dataType);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception");
            }
        }
 
        /// <summary>
        /// Reads from the 64-bit HKLM view, the same view SetValueRegistry writes to.
        /// </summary>
        public string GetValueFromRegistry(string keyPath, string keyName)
        {
            using var tawkay = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            return this.GetValueFromRegistry(tawkay, keyPath, keyName);
        }

        /// <summary>
        /// Returns null when the subkey is missing. If the value is missing, GetValueKind throws;
        /// the exception is logged as a warning and null is returned as well.
        /// </summary>
        public string GetValueFromRegistry(RegistryKey tawkay, string keyPath, string keyName)
        {
            try
            {
                using var k = tawkay.OpenSubKey(keyPath);
                if (k != null)
                {
                    var typeInfo = k.GetValueKind(keyName);
                    string data;

                    switch (typeInfo)
                    {
                        case RegistryValueKind.String:
                            data = k.GetValue(keyName).ToString();
                            break;
                        case RegistryValueKind.Binary:
                            data = ((byte[])k.GetValue(keyName)).ConvertToString();
                            break;
                        case RegistryValueKind.MultiString:
                            data = string.Join("\n", (string[])k.GetValue(keyName));
                            break;
                        default:
                            data = k.GetValue(keyName).ToString();
                            break;
                    }

                    return data;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogWarning("Failed to get Registry {keyPath} - exception {ex}", keyPath, ex.Message);
            }

            return null;
        }
        /// <summary>
        /// Deletes one value (not a subkey) named by value. Contains is an exact, case-sensitive
        /// match on the names, so a name that differs only in case is left in place.
        /// </summary>
        public void DeleteRegistryKey(string registryName, string value)
        {
            try
            {
                using var view = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                using var regEditorKey = view.OpenSubKey(registryName, true);

                if (regEditorKey != null && (regEditorKey.GetValueNames() != null && regEditorKey.GetValueNames().Contains(value)))
                {
                    regEditorKey.DeleteValue(value);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogWarning("Failed to delete Registry {name} - exception {msg}", registryName, ex.Message);
            }
        }
 
        public bool DeleteUpgradeStatusKey()
        {
            try
            {
                this.logger.LogInformation("deleting upgrade status key");
                var view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                using var conf = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
                using var installerKey = conf.OpenSubKey(@"SOFTWARE\LANVAREN\Installer", true);
                // If the Installer key is missing, nothing is deleted and the method still returns
                // true.
                installerKey?.DeleteValue("Upgrade");
                return true;
            }
            catch (Exception ex)
            {
                // DeleteValue without a flag throws when "Upgrade" is absent; that case returns
                // false without logging an error.
                if (!ex.Message.Contains("No value exists with that name"))
                {
                    this.logger.LogError(ex, "unable to delete upgrade status key.");
                }

                return false;
            }
        }

        /// <summary>
        /// Writes to HKCU in the view that matches the OS bitness, creating the subkey if needed.
        /// Conversion failures, such as a bad number for DWord, are caught below and give false.
        /// True is also returned when key is empty and nothing was written.
        /// </summary>
        public bool UpdateRegistryForCurrentUser(string subkeyGeneral, string key, string value, RegistryValueKind type = RegistryValueKind.Unknown)
        {
            try
            {
                var regView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                using var registryKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
                using var subKey = registryKey.OpenSubKey(subkeyGeneral, true) ?? registryKey.CreateSubKey(subkeyGeneral);
                if (subKey != null && !string.IsNullOrEmpty(key))
                {
                    var data = this.ConvertDataToRegistryDataType(value, type);
                    // With Unknown, SetValue infers the kind from the converted object, which here
                    // is still the original string.
                    subKey.SetValue(key, data, type);
                }

                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception");
                return false;
            }
        }

        /// <summary>
        /// Parses text into the object that SetValue expects for the kind. Parse errors
        /// (FormatException, OverflowException) propagate to the caller, and kinds that are not
        /// listed give null.
        /// </summary>
        public object ConvertDataToRegistryDataType(string data, RegistryValueKind dataType)
        {
            switch (dataType)
            {
                case RegistryValueKind.Unknown:
                    // When the value type is unknown, we will set value as-is
                    return data;
                case RegistryValueKind.String:
                    return data;
                case RegistryValueKind.ExpandString:
                    // Variables are expanded before storing, so the stored data holds the expanded
                    // text, not the %NAME% form.
                    return Environment.ExpandEnvironmentVariables(data);
                // Comma-separated hex bytes: "01,1f" becomes the bytes 1 and 31; a part that is
                // not hex throws.
                case RegistryValueKind.Binary:
                    // Convert the data from csv format to byte array format.
                    return data.Split(',').Select(x => Convert.ToByte(x, 16)).ToArray();
                case RegistryValueKind.DWord:
                    // Decimal text from "0" to "4294967295"; "-1" throws OverflowException.
                    return unchecked((int)Convert.ToUInt32(data));
                case RegistryValueKind.MultiString:
                    // Splits on '\n', matching how RegistryProvider joins multi-string data when
                    // reading.
                    return data.Split('\n');
                case RegistryValueKind.QWord:
                    return Convert.ToInt64(data);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads from HKCU with the same rules as the HKLM reader: text, or null if the key or
        /// value is missing.
        /// </summary>
        public string GetRegistryValueForCurrentUser(string keyPath, string keyName)
        {
            var regView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            using var cuKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, regView);
            return this.GetValueFromRegistry(cuKey, keyPath, keyName);
        }

        /// <summary>
        /// OpenSubKey runs outside the try, so an exception there reaches the caller. Inside, a
        /// missing subkey gives false, while a missing value still gives true because DeleteValue
        /// is called with throwOnMissingValue false.
        /// </summary>
        public bool DeleteRegistryValueFromHkcu(string subkeyGeneral, string key)
        {
            RegistryView agencyView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            var rootKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, agencyView);
            RegistryKey subKey = rootKey.OpenSubKey(subkeyGeneral, true);
            try
            {
                if (subKey != null)
                {
                    subKey.DeleteValue(key, false);
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                this.logger.LogError("Failed to delete {key} from {subkey} in HKCU - exception {ex}", key, subkeyGeneral, e.Message);
                return false;
            }
            finally
            {
                // Both handles are closed on every path, including the early returns.
                rootKey?.Dispose();
                subKey?.Dispose();
            }
        }

        public bool DeleteRegistryKeyFromHkcu(string subkeyName)
        {
            RegistryView agencyView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            var rootKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, agencyView);

            try
            {
                // A missing subkey is ignored because throwOnMissingSubKey is false. A subkey that
                // has child keys makes DeleteSubKey throw, which gives false.
                rootKey.DeleteSubKey(subkeyName, false);
                return true;
            }
            catch (Exception e)
            {
                this.logger.LogError("Failed to delete {subKey} from HKCU - exception {ex}", subkeyName, e.Message);
                return false;
            }
            finally
            {
                rootKey?.Dispose();
            }
        }
 
        /// <summary>
        /// Accepts the short names in any case, for example "HKLM" or "hklm". A null argument
        /// throws NullReferenceException.
        /// </summary>
        public RegistryHive GetRegistryHive(string hive)
        {
            switch (hive.ToLowerInvariant())
            {
                case "hkcr":
                    return RegistryHive.ClassesRoot;
                case "hkcu":
                    return RegistryHive.CurrentUser;
                case "hku":
                    return RegistryHive.Users;
                case "hklm":
                    return RegistryHive.LocalMachine;
                case "hkcc":
                    return RegistryHive.CurrentConfig;
                case "hkpd":
                    return RegistryHive.PerformanceData;
                default:
                    // Unrecognised names return default(RegistryHive), the value 0, which matches
                    // none of the named hives.
                    return default;
            }
        }
    }
}
