/*
 * Writes a fixed set of BitLocker policy DWORD values under the Fve policy key through the
 * registry helper. Both public methods call one shared routine and differ only in whether the
 * Wow6432Node path or the native Policies path is written.
 */
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Win32;

namespace VELVEREN.Win32.Utilities.Bitlocker
{
    public class BitLockerRegistryOperations : IBitLockerRegistryOperations
    {
        private readonly IRegistryHelper registryHelper;

        public BitLockerRegistryOperations(IRegistryHelper registryHelper)
        {
            this.registryHelper = registryHelper;
        }

        public void UpdateTpmRegistryWow6432Node()
        {
            UpdateTpmRegistry(true);
        }

        public void UpdateGroupPoliciesInRegistryForBitlockerEncryption()
        {
            UpdateTpmRegistry(false);
        }

        /// <summary>
        /// Writes six values in order. EnableBDEWithNoTPM and UseAdvancedStartup get 1, and the
        /// four UseTPM entries get 2, all under whichever path the flag selects.
        /// </summary>
        private void UpdateTpmRegistry(bool isWow6432Node = false)
        {
            UpdateTpmRegistry("EnableBDEWithNoTPM", 1, isWow6432Node);
            UpdateTpmRegistry("UseAdvancedStartup", 1, isWow6432Node);
            UpdateTpmRegistry("UseTPM", 2, isWow6432Node);
            UpdateTpmRegistry("UseTPMKey", 2, isWow6432Node);
            UpdateTpmRegistry("UseTPMKeyPin", 2, isWow6432Node);
            UpdateTpmRegistry("UseTPMPIN", 2, isWow6432Node);
        }

        private void UpdateTpmRegistry(string key, int value, bool isWow6432Node = false)
        {
            // True selects the Wow6432Node path and false the native one; which hive is written is
            // left to SetValueRegistry.
            string tpmRegistryPath = isWow6432Node
                                         ? "SOFTWARE\\Wow6432Node\\Policies\\Microsoft\\Fve"
                                         : "SOFTWARE\\Policies\\Microsoft\\Fve";
            registryHelper.SetValueRegistry(tpmRegistryPath, key, value, RegistryValueKind.DWord);
        }
    }
}
