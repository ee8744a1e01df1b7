/*
 * Names the WMI classes, namespaces, methods and properties used to manage BitLocker volumes and
 * the TPM, along with BitLocker event log names and two integer length defaults. Every member is
 * const, so each assembly that compiles against it gets its own copy of the value, and changing a
 * value means rebuilding those assemblies.
 */
namespace EvviNo.Hub.Common
{
    public class BitLockerConstant
    {
        /// <summary>
        /// The strings down to ProtectWithNumericalPassword are method names of
        /// Win32_EncryptableVolume. Several constant names differ from their values (for example,
        /// BitLockerVersion holds GetVersion), so search by value when matching against the class.
        /// </summary>
        public const string IsKeyProtectorAvailable = "IsKeyProtectorAvailable";
        public const string DisableKeyProtectors = "DisableKeyProtectors";
        public const string DeleteAllKeyProtectors = "DeleteKeyProtectors";
        public const string EnableKeyProtectors = "EnableKeyProtectors";
        public const string DeleteKeyProtector = "DeleteKeyProtector";
        public const string DeleteAllAutoUnlockKeys = "ClearAllAutoUnlockKeys";
        /// <summary>
        /// These two integers are the only non-string members of the class.
        /// </summary>
        public const int OsDefaultPinLength = 4;
        public const int OsDefaultPasswordLength = 8;
        public const string BitLockerVersion = "GetVersion";
        public const string ConversionStatus = "GetConversionStatus";
        public const string EncryptionMethod = "GetEncryptionMethod";
        public const string SuspendCount = "GetSuspendCount";
        public const string LockStatus = "GetLockStatus";
        public const string IdentificationField = "GetIdentificationField";
        public const string AutoUnlockStatus = "IsAutoUnlockEnabled";
        public const string GetKeyProtectors = "GetKeyProtectors";
        public const string GetNumericalPassword = "GetKeyProtectorNumericalPassword";
        public const string GetProtectionStatus = "GetProtectionStatus";
        public const string GetKeyProtectorType = "GetKeyProtectorType";
        public const string ProtectWithNumericalPassword = "ProtectKeyWithNumericalPassword";
        /// <summary>
        /// IsActivated, IsOwned and Provision are methods of the Win32_Tpm class named below, not
        /// of the volume class.
        /// </summary>
        public const string IsActivated = "IsActivated";
        public const string IsOwned = "IsOwned";
        public const string Provision = "Provision";
        public const string Win32_Tpm = "Win32_Tpm";
        /// <summary>
        /// The names with a slash take the provider/channel form of event log channels. The two
        /// names without a slash are providers, and System is the Windows System log.
        /// </summary>
        public const string BitLocker_Management = "Microsoft-Windows-BitLocker/BitLocker Management";
        public const string BitLocker_Api_Management = "Microsoft-Windows-BitLocker-API/Management";
        public const string BitLocker_Api = "Microsoft-Windows-BitLocker-API";
        public const string Bitlocker_Driver = "Microsoft-Windows-BitLocker-Driver";
        public const string System = "System";
        public const string Win32_EncryptableVolume = "Win32_EncryptableVolume";
        /// <summary>
        /// WMI namespace paths for the TPM class and the volume class, written with forward
        /// slashes.
        /// </summary>
        public const string Tpm_SourcePath = @"/root/CIMv2/Security/MicrosoftTpm";
        public const string MsVolume_SourcePath = @"/root/CIMv2/Security/MicrosoftVolumeEncryption";
        public const string GetConversionStatus = "GetConversionStatus";
        /// <summary>
        /// DriveLetter and VolumeType are properties of the volume class, so they are read from
        /// instances rather than invoked.
        /// </summary>
        public const string DriveLetter = "DriveLetter";
        public const string VolumeType = "VolumeType";
        public const string Decrypt = "Decrypt";
        public const string ClearAllAutoUnlockKeys = "ClearAllAutoUnlockKeys";
        public const string ProtectKeyWithExternalKey = "ProtectKeyWithExternalKey";
        public const string EnableAutoUnlock = "EnableAutoUnlock";
        public const string GetEncryptionMethod = "GetEncryptionMethod";
        public const string EncryptionMethodWithXtsOs = "EncryptionMethodWithXtsOs";
        public const string EncryptionMethodWithXtsFdv = "EncryptionMethodWithXtsFdv";
        public const string EncryptAfterHardwareTest = "EncryptAfterHardwareTest";
        public const string Encrypt = "Encrypt";
        public const string ProtectKeyWithTPM = "ProtectKeyWithTPM";
        public const string ProtectKeyWithTPMAndPIN = "ProtectKeyWithTPMAndPIN";
        public const string ProtectKeyWithPassphrase = "ProtectKeyWithPassphrase";
    }
}
