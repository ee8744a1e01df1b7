/*
 * Reads, writes and deletes registry values under HKEY_LOCAL_MACHINE in the 64-bit view, going
 * through the injected IRegistryManager for every registry access. Each public method opens the
 * base key and then the named subkey afresh on each call, so no key handles are held between
 * calls. Writes create a missing subkey, deletes act only when the value name is present, and
 * reads return binary data as hex text. Failures do not reach callers: writes and deletes log
 * them, and reads return null.
 */
using System;
using System.Linq;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.GenericHelper
{
    public class GenericRegistryHelper : IGenericRegistryHelper
    {
        private readonly ILogger<GenericRegistryHelper> logger;
        public GenericRegistryHelper(IRegistryManager registryManager, ILogger<GenericRegistryHelper> logger)
        {
            Enforce.NotNull(registryManager, nameof(registryManager));
            Enforce.NotNull(logger, nameof(logger));
            this.RegistryManager = registryManager;
            this.logger = logger;
        }

        /// <summary>
        /// Set once in the constructor. Every registry operation in the class goes through it.
        /// </summary>
        private IRegistryManager RegistryManager
        {
            get;
        }
        /// <summary>
        /// Both overloads pass the value on as an object to the shared internal writer. The string
        /// or int value is handed to SetValue unchanged.
        /// </summary>
        public void AddOrUpdateToRegistry(string subKeyName, string keyName, string value)
        {
            AddOrUpdateToRegistryInternal(subKeyName, keyName, value);
        }

        public void AddOrUpdateToRegistry(string subKeyName, string keyName, int value)
        {
            AddOrUpdateToRegistryInternal(subKeyName, keyName, value);
        }

        /// <summary>
        /// The subkey is opened writable because a value is removed from it. Nothing happens when
        /// the subkey is missing or does not list the value name. Any exception is logged as a
        /// warning and not rethrown.
        /// </summary>
        public void DeleteFromRegistry(string registryKeyName, string value)
        {
            try
            {
                var registryKey = this.RegistryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                var targetKey = this.RegistryManager.OpenSubKey(registryKey, registryKeyName, true);

                if (targetKey != null)
                {
                    var valueNames = this.RegistryManager.GetValueNames(targetKey);

                    // Checking the listed value names first means an absent value is skipped
                    // without a delete call.
                    if (valueNames != null && valueNames.Contains(value))
                    {
                        this.RegistryManager.DeleteValue(targetKey, value, true);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogWarning(ex, "Failed to delete Registry {value}", value);
            }
        }

        /// <summary>
        /// Returns null when the subkey cannot be opened or when any exception occurs. Otherwise it
        /// returns the value as text.
        /// </summary>
        public string GetValueFromRegistry(string subKeyPath, string keyName)
        {
            try
            {
                var registryKey = this.RegistryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                var targetKey = this.RegistryManager.OpenSubKey(registryKey, subKeyPath);

                if (targetKey != null)
                {
                    // Binary values become dash-separated hex through ConvertToString. Any other
                    // kind is turned into text with ToString.
                    if (this.RegistryManager.GetValueKind(targetKey, keyName) == RegistryValueKind.Binary)
                    {
                        return ConvertToString((byte[])this.RegistryManager.GetValue(targetKey, keyName));
                    }

                    return this.RegistryManager.GetValue(targetKey, keyName).ToString();
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// BitConverter.ToString writes each byte as two uppercase hex digits joined by dashes, so
        /// { 0x01, 0xAB } becomes "01-AB".
        /// </summary>
        private string ConvertToString(byte[] byteArray)
        {
            return BitConverter.ToString(byteArray);
        }

        #region ## UTILS ##

        /// <summary>
        /// Opens the subkey writable, or creates it when the open returns null. The value is
        /// written only when a key handle is obtained and keyName is neither null nor empty.
        /// Exceptions are logged and swallowed.
        /// </summary>
        private void AddOrUpdateToRegistryInternal(string subKeyName, string keyName, object value)
        {
            try
            {
                var registryKey = this.RegistryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                var targetKey = this.RegistryManager.OpenSubKey(registryKey, subKeyName, true) ?? this.RegistryManager.CreateSubKey(registryKey, subKeyName);

                if (targetKey != null && !string.IsNullOrEmpty(keyName))
                {
                    this.RegistryManager.SetValue(targetKey, keyName, value);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Exception");
            }
        }

        #endregion
    }
}
