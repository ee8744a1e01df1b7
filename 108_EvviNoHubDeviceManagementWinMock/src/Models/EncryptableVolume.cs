/*
 * Represents an encryptable volume whose whole state lives as named values under one registry key,
 * read and written through the injected registry manager. Query methods read through
 * GetRegistryValue, which gives an empty string for a missing value, and parse numbers with
 * TryParse, so missing or non-numeric data comes back as 0. Key protectors use the fixed slots
 * ProtectorType1, 2, 3, 4 and 8. A slot holds the protector's ID, and a second value named by that
 * ID holds its data, so the Protect, Get and Delete methods all work through these two levels.
 * Tuple results from the registry-backed methods always carry 0 as their first element.
 */
using System.Collections.Generic;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Win32;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class EncryptableVolume : Management.Models.IEncryptableVolume, IReportToConsole
    {
        private readonly IRegistryManager registryManager;
        /// <summary>
        /// Registry key for this volume. Every read and write in the class targets it, so instances
        /// built on the same key see the same state.
        /// </summary>
        private readonly RegistryKey key;

        /// <summary>
        /// Stores both arguments as given, without checking them for null.
        /// </summary>
        public EncryptableVolume(IRegistryManager registryManager, RegistryKey volumeKey)
        {
            this.registryManager = registryManager;
            key = volumeKey;
        }

        /// <summary>
        /// The auto-properties are plain in-memory values, not tied to the registry. Setting
        /// ConversionStatus does not change what GetConversionStatus reads, and ProtectionStatus is
        /// separate from what GetProtectionStatus returns.
        /// </summary>
        public uint ConversionStatus { get; set; }

        public string DeviceID { get; set; }

        public string DriveLetter { get; set; }

        public uint EncryptionMethod { get; set; }

        public bool IsVolumeInitializedForProtection { get; set; }

        public string PersistentVolumeID { get; set; }

        public uint ProtectionStatus { get; set; }

        public uint VolumeType { get; set; }

        /// <summary>
        /// Reads five values and returns them after a leading 0, in this order: conversion status,
        /// encryption flags, encryption percentage, wiping percentage, wiping status. Each missing
        /// or non-numeric value becomes 0. For example, after Encrypt the result is (0, 1, flags,
        /// 30, 0, 0), provided the stored flags read back as digits.
        /// </summary>
        public (uint, uint, uint, uint, uint, uint) GetConversionStatus(uint precisionFactor)
        {
            var convStatus = GetRegistryValue("ConversionStatus");
            var encFlag = GetRegistryValue("EncryptionFlags");
            var encPrecent = GetRegistryValue("EncryptionPercentage");
            var wipeingPercentage = GetRegistryValue("WipingPercentage");
            var wipingStatus = GetRegistryValue("WipingStatus");
            return (0, uint.TryParse(convStatus, out var convValue) ? convValue : 0, uint.TryParse(encFlag, out var encValue) ? encValue : 0, uint.TryParse(encPrecent, out var encPercentValue) ? encPercentValue : 0, uint.TryParse(wipeingPercentage, out var wipePercValue) ? wipePercValue : 0, uint.TryParse(wipingStatus, out var wipingStatusValue) ? wipingStatusValue : 0);
        }

        public (uint, uint, uint) GetHardwareTestStatus()
        {
            throw new System.NotImplementedException();
        }

        public (uint, uint) GetLockStatus()
        {
            // Same pattern as the other single-value getters: a leading 0, then the parsed value,
            // or 0 when the value is missing or not a uint.
            var lockStatus = GetRegistryValue("LockStatus");
            return (0, uint.TryParse(lockStatus, out var lockValue) ? lockValue : 0);
        }

        public (uint, uint) GetProtectionStatus()
        {
            var protectionStatus = GetRegistryValue("ProtectionStatus");
            return (0, uint.TryParse(protectionStatus, out var protectionValue) ? protectionValue : 0);
        }

        public (uint, uint) GetSuspendCount()
        {
            var count = GetRegistryValue("SuspendCount");
            return (0, uint.TryParse(count, out var countValue) ? countValue : 0);
        }

        public (uint, uint) GetHardwareEncryptionStatus()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Records the flags and method as passed, then sets ConversionStatus to 1 and
        /// EncryptionPercentage to the fixed figure 30 whatever the input. GetConversionStatus
        /// therefore reports 1 and 30 afterwards. Returns 0.
        /// </summary>
        public uint Encrypt(uint encryptionFlags, uint encryptionMethod)
        {
            registryManager.SetValue(key, "EncryptionFlags", encryptionFlags);
            registryManager.SetValue(key, "EncryptionMethod", encryptionMethod);
            registryManager.SetValue(key, "ConversionStatus", "1");
            registryManager.SetValue(key, "EncryptionPercentage", "30");
            return 0;
        }

        public uint EncryptAfterHardwareTest(uint encryptionFlags, uint encryptionMethod)
        {
            // Delegates straight to Encrypt, so both calls leave the registry in the same state.
            return Encrypt(encryptionFlags, encryptionMethod);
        }

        public (uint, uint, uint, string) GetEncryptionMethod()
        {
            // Returns the parsed method and method flags, each 0 when missing, plus the raw
            // SelfEncryptionDriveEncryptionMethod string, which is empty when unset. Encrypt
            // writes EncryptionMethod, so after it the second element shows the requested method
            // if the stored value reads back as digits.
            var numerial = GetRegistryValue("EncryptionMethod");
            var method = GetRegistryValue("EncryptionMethodFlags");
            var agent = GetRegistryValue("SelfEncryptionDriveEncryptionMethod");
            return (0, uint.TryParse(numerial, out var numerialValue) ? numerialValue : 0, uint.TryParse(method, out var methodValue) ? methodValue : 0, agent);
        }

        /// <summary>
        /// Zeroes the five values that GetConversionStatus reads, so that method afterwards returns
        /// all zeros. EncryptionMethod and every key protector slot are left untouched.
        /// </summary>
        public uint Decrypt()
        {
            registryManager.SetValue(key, "ConversionStatus", "0");
            registryManager.SetValue(key, "EncryptionFlags", "0");
            registryManager.SetValue(key, "EncryptionPercentage", "0");
            registryManager.SetValue(key, "WipingPercentage", "0");
            registryManager.SetValue(key, "WipingStatus", "0");
            return 0;
        }

        public uint PauseConversion()
        {
            throw new System.NotImplementedException();
        }

        public uint ResumeConversion()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Writes a fresh GUID as the slot 1 ID, reads it back, and stores "Tpm" under a value
        /// named by that ID. The returned ID is therefore what the registry holds. Each slot keeps
        /// one ID, so a second call replaces it with a new GUID.
        /// </summary>
        public (uint, string) ProtectKeyWithTPM(string friendlyName, byte[] platformValidationProfile)
        {
            registryManager.SetValue(key, "ProtectorType1", System.Guid.NewGuid().ToString());
            var type = GetRegistryValue("ProtectorType1");
            registryManager.SetValue(key, type.ToString(), "Tpm");
            return (0, type);
        }

        /// <summary>
        /// Slot 2 follows the same steps as slot 1, with "ExternalKey" as the data stored under the
        /// new ID.
        /// </summary>
        public (uint, string) ProtectKeyWithExternalKey(byte[] externalKey, string friendlyName)
        {
            registryManager.SetValue(key, "ProtectorType2", System.Guid.NewGuid().ToString());
            var type = GetRegistryValue("ProtectorType2");
            registryManager.SetValue(key, type.ToString(), "ExternalKey");
            return (0, type);
        }

        /// <summary>
        /// For slot 3, the data stored under the new ID is the password, or the text
        /// numericpassword when the password is null. GetKeyProtectorNumericalPassword reads it
        /// back by that ID.
        /// </summary>
        public (uint, string) ProtectKeyWithNumericalPassword(string friendlyName, string numericalPassword)
        {
            registryManager.SetValue(key, "ProtectorType3", System.Guid.NewGuid().ToString());
            var type = GetRegistryValue("ProtectorType3");
            registryManager.SetValue(key, type.ToString(), numericalPassword ?? "numericpassword");
            return (0, type);
        }

        /// <summary>
        /// Slot 4 differs from the others: its ID is the fixed text TpmAndStartupPin rather than a
        /// GUID. The PIN is stored in a value of that name, and every call reuses the same ID.
        /// </summary>
        public (uint, string) ProtectKeyWithTPMAndPIN(string friendlyName, string pIN, byte[] platformValidationProfile)
        {
            registryManager.SetValue(key, "ProtectorType4", "TpmAndStartupPin");
            var type = GetRegistryValue("ProtectorType4");
            registryManager.SetValue(key, type.ToString(), pIN);
            return (0, type);
        }

        public (uint, string) ProtectKeyWithTPMAndStartupKey(byte[] externalKey, string friendlyName, byte[] platformValidationProfile)
        {
            throw new System.NotImplementedException();
        }

        public (uint, string) ProtectKeyWithTPMAndPINAndStartupKey(byte[] externalKey, string friendlyName, string pIN, byte[] platformValidationProfile)
        {
            throw new System.NotImplementedException();
        }

        public (uint, string) ProtectKeyWithCertificateFile(string friendlyName, string pathWithFileName)
        {
            throw new System.NotImplementedException();
        }

        public (uint, string) ProtectKeyWithCertificateThumbprint(string certThumbprint, string friendlyName)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Slot 8 stores the pass phrase under a new GUID ID, using the same two-level layout as
        /// slots 1 to 3.
        /// </summary>
        public (uint, string) ProtectKeyWithPassPhrase(string friendlyName, string passPhrase)
        {
            registryManager.SetValue(key, "ProtectorType8", System.Guid.NewGuid().ToString());
            var type = GetRegistryValue("ProtectorType8");
            registryManager.SetValue(key, type.ToString(), passPhrase);
            return (0, type);
        }

        public (uint, string) ProtectKeyWithAdSid(uint flags, string friendlyName, string sidString)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// A null protector ID is replaced by a new GUID, so a non-null ID is always recorded
        /// alongside the enabled flag.
        /// </summary>
        public uint EnableAutoUnlock(string volumeKeyProtectorID)
        {
            registryManager.SetValue(key, "AutoUnlockProtectorID", volumeKeyProtectorID ?? System.Guid.NewGuid().ToString());
            registryManager.SetValue(key, "IsAutoUnlockEnabled", true);
            return 0;
        }

        public uint DisableAutoUnlock()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// The flag counts as enabled only when the stored value parses as the boolean true. A
        /// missing value reads as empty, fails to parse and gives false. The third element is the
        /// recorded protector ID, or empty.
        /// </summary>
        public (uint, bool, string) IsAutoUnlockEnabled()
        {
            var enabled = GetRegistryValue("IsAutoUnlockEnabled");
            var agent = GetRegistryValue("AutoUnlockProtectorID");
            return (0, bool.TryParse(enabled, out var enabledValue) && enabledValue, agent);
        }

        /// <summary>
        /// Removes both values that EnableAutoUnlock writes, so IsAutoUnlockEnabled afterwards
        /// reports false with an empty ID.
        /// </summary>
        public uint ClearAllAutoUnlockKeys()
        {
            registryManager.DeleteValue(key, "IsAutoUnlockEnabled", false);
            registryManager.DeleteValue(key, "AutoUnlockProtectorID", false);
            return 0;
        }

        public (uint, bool) IsAutoUnlockKeyStored()
        {
            throw new System.NotImplementedException();
        }

        public uint SaveExternalKeyToFile(string path, string volumeKeyProtectorID)
        {
            throw new System.NotImplementedException();
        }

        public (uint, string) GetExternalKeyFileName(string volumeKeyProtectorID)
        {
            throw new System.NotImplementedException();
        }

        public (uint, byte[]) GetExternalKeyFromFile(string pathWithFileName)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Type 0 returns all five slots in the order 1, 2, 3, 4, 8, with an empty string for each
        /// unset slot, so the array always has five entries. Any other type reads the slot named by
        /// that number (3 reads ProtectorType3) and returns a one-element array. A number with no
        /// slot, such as 5, gives one empty string.
        /// </summary>
        public (uint, string[]) GetKeyProtectors(uint keyProtectorType)
        {
            if (keyProtectorType == 0)
            {
                var agents = new List<string>();
                agents.Add(GetRegistryValue("ProtectorType1"));
                agents.Add(GetRegistryValue("ProtectorType2"));
                agents.Add(GetRegistryValue("ProtectorType3"));
                agents.Add(GetRegistryValue("ProtectorType4"));
                agents.Add(GetRegistryValue("ProtectorType8"));
                return (0, agents.ToArray());
            }

            var agent = GetRegistryValue("ProtectorType" + keyProtectorType);
            string[] arry = new string[] { agent };
            return (0, arry);
        }

        public uint DisableKeyProtectors(uint disableCount)
        {
            registryManager.SetValue(key, "DisableKeyProtectors", disableCount);
            return 0;
        }

        public uint EnableKeyProtectors()
        {
            registryManager.SetValue(key, "EnableKeyProtectors", true);
            return 0;
        }

        /// <summary>
        /// Tries the ID against every slot. The private overload deletes a slot and its data value
        /// only on an exact match, so an unknown ID changes nothing.
        /// </summary>
        public uint DeleteKeyProtector(string volumeKeyProtectorID)
        {
            DeleteKeyProtectors("ProtectorType1", volumeKeyProtectorID);
            DeleteKeyProtectors("ProtectorType2", volumeKeyProtectorID);
            DeleteKeyProtectors("ProtectorType3", volumeKeyProtectorID);
            DeleteKeyProtectors("ProtectorType4", volumeKeyProtectorID);
            DeleteKeyProtectors("ProtectorType8", volumeKeyProtectorID);
            return 0;
        }

        /// <summary>
        /// Clears every slot that holds an ID, together with the data value named by that ID. Unset
        /// slots are skipped.
        /// </summary>
        public uint DeleteKeyProtectors()
        {
            DeleteKeyProtectors("ProtectorType1");
            DeleteKeyProtectors("ProtectorType2");
            DeleteKeyProtectors("ProtectorType3");
            DeleteKeyProtectors("ProtectorType4");
            DeleteKeyProtectors("ProtectorType8");
            return 0;
        }

        /// <summary>
        /// GetRegistryValue returns empty rather than null for a missing value, so an unset slot
        /// is skipped by its empty ID.
        /// </summary>
        private void DeleteKeyProtectors(string protectorType)
        {
            // The ID must be read before the slot is deleted, because it names the data value
            // removed next.
            var agent = GetRegistryValue(protectorType);
            if (!string.IsNullOrEmpty(agent))
            {
                registryManager.DeleteValue(key, protectorType, true);
                registryManager.DeleteValue(key, agent.ToString(), false);
            }
        }

        /// <summary>
        /// An empty or null protector ID matches no slot: an unset slot reads as empty and is skipped.
        /// </summary>
        private void DeleteKeyProtectors(string protectorType, string volumeProtectorId)
        {
            var agent = GetRegistryValue(protectorType);
            if (!string.IsNullOrEmpty(agent) && agent == volumeProtectorId)
            {
                registryManager.DeleteValue(key, protectorType, true);
                registryManager.DeleteValue(key, agent.ToString(), false);
            }
        }

        public uint UnlockWithNumericalPassword(string numericalPassword)
        {
            throw new System.NotImplementedException();
        }

        public uint UnlockWithExternalKey(byte[] externalKey)
        {
            throw new System.NotImplementedException();
        }

        public uint UnlockWithCertificateFile(string pathWithFileName, string pin)
        {
            throw new System.NotImplementedException();
        }

        public uint UnlockWithCertificateThumbprint(string certThumbprint, string pin)
        {
            throw new System.NotImplementedException();
        }

        public uint UnlockWithPassPhrase(string passPhrase)
        {
            throw new System.NotImplementedException();
        }

        public uint UnlockWithAdSid(string sidString)
        {
            throw new System.NotImplementedException();
        }

        public uint Lock(bool forceDismount)
        {
            throw new System.NotImplementedException();
        }

        public (uint, bool) IsNumericalPasswordValid(string numericalPassword)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// A missing slot reads as empty, so only a slot that holds an ID reports true.
        /// </summary>
        public (uint, bool) IsKeyProtectorAvailable(uint keyProtectorType)
        {
            var value = GetRegistryValue("ProtectorType" + keyProtectorType);
            return (0, !string.IsNullOrEmpty(value));
        }

        /// <summary>
        /// Checks the slots in the order 1, 2, 3, 4, 8 and returns the first match. An empty ID
        /// matches no slot. Returns 0 when no slot matches.
        /// </summary>
        public (uint, uint) GetKeyProtectorType(string volumeKeyProtectorID)
        {
            if (string.IsNullOrEmpty(volumeKeyProtectorID))
            {
                return (0, 0);
            }
            if (GetRegistryValue("ProtectorType1") == volumeKeyProtectorID)
            {
                return (0, 1);
            }
            if (GetRegistryValue("ProtectorType2") == volumeKeyProtectorID)
            {
                return (0, 2);
            }
            if (GetRegistryValue("ProtectorType3") == volumeKeyProtectorID)
            {
                return (0, 3);
            }
            if (GetRegistryValue("ProtectorType4") == volumeKeyProtectorID)
            {
                return (0, 4);
            }
            if (GetRegistryValue("ProtectorType8") == volumeKeyProtectorID)
            {
                return (0, 8);
            }

            return (0, 0);
        }

        public (uint, string) GetKeyProtectorFriendlyName(string volumeKeyProtectorID)
        {
            throw new System.NotImplementedException();
        }

        public (uint, byte[]) GetKeyProtectorExternalKey(string volumeKeyProtectorID)
        {
            throw new System.NotImplementedException();
        }

        public (uint, string) GetKeyProtectorNumericalPassword(string volumeKeyProtectorID)
        {
            // Reads the data value named by the protector ID. This works for any slot's ID, not
            // only slot 3, and an unknown ID gives an empty string.
            var agent = GetRegistryValue(volumeKeyProtectorID);
            return (0, agent);
        }

        public (uint, byte[]) GetKeyProtectorPlatformValidationProfile(string volumeKeyProtectorID)
        {
            throw new System.NotImplementedException();
        }

        public (uint, string, uint, byte[]) GetKeyProtectorCertificate(string volumeKeyProtectorID)
        {
            throw new System.NotImplementedException();
        }

        public (uint, uint, string) GetKeyProtectorAdSidInformation(string volumeKeyProtectorID)
        {
            throw new System.NotImplementedException();
        }

        public (uint, byte[]) GetKeyPackage(string volumeKeyProtectorID)
        {
            throw new System.NotImplementedException();
        }

        public uint BackupRecoveryInformationToActiveDirectory(string volumeKeyProtectorID)
        {
            throw new System.NotImplementedException();
        }

        public (uint, string) ChangePassPhrase(string newPassPhrase, string volumeKeyProtectorID)
        {
            throw new System.NotImplementedException();
        }

        public uint ChangePIN(string newPIN, string volumeKeyProtectorID)
        {
            throw new System.NotImplementedException();
        }

        public (uint, string) ChangeExternalKey(byte[] externalKey, string volumeKeyProtectorID)
        {
            throw new System.NotImplementedException();
        }

        public uint PrepareVolume(string discoveryVolumeType, uint forceEncryptionType)
        {
            throw new System.NotImplementedException();
        }

        public uint PrepareVolumeEx(string discoveryVolumeType, uint initializationFlags)
        {
            throw new System.NotImplementedException();
        }

        public (uint, string) GetIdentificationField()
        {
            var agent = GetRegistryValue("IdentificationField");
            return (0, agent);
        }

        public uint SetIdentificationField(string identificationField)
        {
            // Stores the field as given. GetIdentificationField returns it, or an empty string
            // when it was never set.
            registryManager.SetValue(key, "IdentificationField", identificationField);
            return 0;
        }

        public (uint, uint) GetVersion()
        {
            // Reads a value literally named GetVersion; a missing or non-numeric value gives 0.
            var version = GetRegistryValue("GetVersion");
            return (0, uint.TryParse(version, out var versionValue) ? versionValue : 0);
        }

        public uint UpgradeVolume()
        {
            throw new System.NotImplementedException();
        }

        public (uint, string[]) FindValidCertificates()
        {
            throw new System.NotImplementedException();
        }

        public (uint, uint) GetSecureBootBindingState()
        {
            throw new System.NotImplementedException();
        }

        public (uint, string) ProtectKeyWithNetworkCertificate(string certThumbprint, string friendlyName)
        {
            throw new System.NotImplementedException();
        }

        public uint BackupRecoveryInformationToCloudDomain(string volumeKeyProtectorID)
        {
            throw new System.NotImplementedException();
        }

        public uint UnlockWithNetworkServerKey(string localIPAddress, string[] serverIPAddresses)
        {
            throw new System.NotImplementedException();
        }

        public string ReportToConsole()
        {
            throw new System.NotImplementedException();
        }

        private string GetRegistryValue(string valueName)
        {
            // Single read path for the class. The string.Empty argument is what a missing value
            // reads as, which the parsing getters turn into 0 and the protector methods treat as
            // an unset slot.
            return registryManager.GetValue<string>(key, valueName, string.Empty);
        }
    }
}
