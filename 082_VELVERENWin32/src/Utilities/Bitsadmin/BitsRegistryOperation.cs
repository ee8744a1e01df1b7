/*
 * Prepares registry state used for BITS proxy handling. It sets a BitsAdmin feature flag under the
 * product's Feature key in HKEY_LOCAL_MACHINE. It also copies a user's DefaultConnectionSettings,
 * fetched from HKCU over IPC, into that user's hive under HKEY_USERS. Both methods pick the 64-bit
 * registry view on 64-bit Windows, open the target key for writing or create it when it is
 * missing, and log and swallow any exception.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.Bitsadmin
{
   public class BitsRegistryOperation : IPerformBitsRegistryOperation
    {
        #region instance members

        private readonly IRegistryManager registryManager;

        private readonly IIpcHelper ipcHelper;


        private readonly ILogger<BitsRegistryOperation> logger;

        public BitsRegistryOperation(IRegistryManager registryManager, IIpcHelper ipcHelper)
            : this(registryManager, ipcHelper, Log.CreateLogger<BitsRegistryOperation>())
        {
        }

        public BitsRegistryOperation(IRegistryManager registryManager, IIpcHelper ipcHelper, ILogger<BitsRegistryOperation> logger)
        {
            this.registryManager = registryManager;
            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        #endregion

        /// <summary>
        ///   Method to create a registry key for bits admin proxy
        ///   This method will create a key in localmachine registry hive if it is not present.
        ///   If key is already present it will return immediately.
        /// </summary>
        public void CreateRegistryKeyForBitsAdminProxy()
        {
            try
            {
                // Choosing the view from OS bitness reaches the native 64-bit hive on 64-bit
                // Windows, even from a 32-bit process, instead of the redirected 32-bit view.
                RegistryView registryView = Environment.Is64BitOperatingSystem
                                                ? RegistryView.Registry64
                                                : RegistryView.Registry32;
                // The key is opened writable, or created when OpenSubKey returns null, so the flag
                // can be written either way.
                using (RegistryKey baseKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                using (RegistryKey subKey = registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\Feature\", true) ??
                                     registryManager.CreateSubKey(baseKey, @"SOFTWARE\LANVAREN\Feature\"))
                {
                    // The flag is written only when absent, so an existing value is left untouched
                    // whatever it holds, and repeat calls change nothing.
                    if (registryManager.GetValue(subKey, "BitsAdmin") == null)
                    {
                        registryManager.SetValue(subKey, "BitsAdmin", "True");
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception while creating registry key for Bits Admin proxy");
            }
        }

        /// <summary>
        ///   Method to copy the INet settings in hkcu to system hive.
        /// </summary>
        /// <param name="sid"> The SID of the user.</param>
        /// <returns>The Success or failure flag.</returns>
        public async Task<bool?> CopyINetSettingsAsync(string sid)
        {
            try
            {
                // The value arrives as a string from the IPC helper. A null or blank result skips
                // the write and returns null.
                string connectionValue = await ipcHelper.GetValueFromHkcuRegistryAsync(
                        @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Connections", "DefaultConnectionSettings").ConfigureAwait(false);
                if (!string.IsNullOrWhiteSpace(connectionValue))
                {
                    // Expects hyphen-separated hex pairs, so "0A-FF-01" becomes the bytes 0x0A,
                    // 0xFF and 0x01. A pair that is not valid hex throws, and the method returns
                    // null.
                    byte[] byteValue = connectionValue.Split('-').Select(b => Convert.ToByte(b, 16)).ToArray();
                    RegistryView registryView = Environment.Is64BitOperatingSystem
                                                    ? RegistryView.Registry64
                                                    : RegistryView.Registry32;
                    // The user's settings are reached through HKEY_USERS under the given SID, and
                    // the Connections key is created when absent.
                    using (RegistryKey baseKey = registryManager.OpenBaseKey(RegistryHive.Users, registryView))
                    using (RegistryKey subKey = registryManager.OpenSubKey(
                                             baseKey,
                                             sid + @"\Software\Microsoft\Windows\CurrentVersion\Internet Settings\Connections",
                                             true) ??
                                         registryManager.CreateSubKey(
                                             baseKey,
                                             sid + @"\Software\Microsoft\Windows\CurrentVersion\Internet Settings\Connections"))
                    {
                        registryManager.SetValue(subKey, "DefaultConnectionSettings", byteValue, RegistryValueKind.Binary);
                        // True is the only success result; every other path returns null, never
                        // false.
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unable to configure internet connection registry for bitsadmin ");
            }

            return null;
        }
    }
}
