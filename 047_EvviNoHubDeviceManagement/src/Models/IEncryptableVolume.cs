/*
 * Describes an encryptable volume: its conversion and protection state, plus operations to
 * encrypt, decrypt, add and remove key protectors, unlock, lock and back up recovery data. Every
 * operation reports a uint result code. Where an operation also yields data, it returns a value
 * tuple whose first element is that code and whose other elements carry the outputs, so callers
 * destructure the tuple and check the code before using the rest. The ProtectKeyWith* and Change*
 * calls hand back string protector IDs, which are then passed to the get, enable, save, delete and
 * backup calls. Secrets such as PINs, passphrases, numerical passwords and external keys travel as
 * ordinary strings and byte arrays.
 */
namespace EvviNo.Hub.Device.Management.Models
{
    public interface IEncryptableVolume : IReportToConsole
    {
        /// <summary>
        /// ConversionStatus and ProtectionStatus exist both as properties and as results of
        /// GetConversionStatus and GetProtectionStatus. After a change, compare against a fresh
        /// call rather than assume the property moved.
        /// </summary>
        uint ConversionStatus { get; set; }

        string DeviceID { get; set; }

        string DriveLetter { get; set; }

        uint EncryptionMethod { get; set; }

        bool IsVolumeInitializedForProtection { get; set; }

        string PersistentVolumeID { get; set; }

        uint ProtectionStatus { get; set; }

        uint VolumeType { get; set; }

        // ----- Methods

        (uint Result, uint bytesConversionStatus, uint bytesRemaining, uint encryptionStatus,
            uint encryptionPercentageComplete, uint conversionStatus) GetConversionStatus(uint precisionFactor);

        (uint Result, uint hardwareTestStatus, uint nextHardwareTest) GetHardwareTestStatus();

        (uint Result, uint lockStatus) GetLockStatus();

        (uint Result, uint protectionStatus) GetProtectionStatus();

        (uint Result, uint suspendCount) GetSuspendCount();

        (uint result, uint hardwareEncryptionStatus) GetHardwareEncryptionStatus();

        /// <summary>
        /// Flags and method are bare uints with no enum, so nothing at compile time restricts them
        /// to valid values. EncryptAfterHardwareTest takes the same two arguments.
        /// </summary>
        uint Encrypt(uint encryptionFlags, uint encryptionMethod);

        uint EncryptAfterHardwareTest(uint encryptionFlags, uint encryptionMethod);

        (uint Result, uint encryptionFlags, uint encryptionMethod, string protector) GetEncryptionMethod();

        uint Decrypt();

        uint PauseConversion();

        uint ResumeConversion();

        (uint Result, string VolumeKeyProtectorID) ProtectKeyWithTPM(string friendlyName,
            byte[] platformValidationProfile);

        (uint Result, string VolumeKeyProtectorID) ProtectKeyWithExternalKey(byte[] externalKey, string friendlyName);

        (uint Result, string VolumeKeyProtectorID) ProtectKeyWithNumericalPassword(string friendlyName,
            string numericalPassword);

        (uint Result, string VolumeKeyProtectorID) ProtectKeyWithTPMAndPIN(string friendlyName, string pIN,
            byte[] platformValidationProfile);

        (uint Result, string VolumeKeyProtectorID) ProtectKeyWithTPMAndStartupKey(byte[] externalKey,
            string friendlyName, byte[] platformValidationProfile);

        (uint Result, string VolumeKeyProtectorID) ProtectKeyWithTPMAndPINAndStartupKey(byte[] externalKey,
            string friendlyName, string pIN, byte[] platformValidationProfile);

        (uint Result, string VolumeKeyProtectorID) ProtectKeyWithCertificateFile(string friendlyName,
            string pathWithFileName);

        (uint Result, string VolumeKeyProtectorID) ProtectKeyWithCertificateThumbprint(string certThumbprint,
            string friendlyName);

        (uint Result, string VolumeKeyProtectorID) ProtectKeyWithPassPhrase(string friendlyName, string passPhrase);

        (uint Result, string VolumeKeyProtectorID) ProtectKeyWithAdSid(uint flags, string friendlyName,
            string sidString);

        /// <summary>
        /// Needs an ID returned earlier by a ProtectKeyWith* call. DisableAutoUnlock takes none, so
        /// the pair is not symmetric in its arguments.
        /// </summary>
        uint EnableAutoUnlock(string volumeKeyProtectorID);

        uint DisableAutoUnlock();

        (uint Result, bool isAutoUnlockEnabled, string protector) IsAutoUnlockEnabled();

        uint ClearAllAutoUnlockKeys();

        (uint Result, bool IsAutoUnlockKeyStored) IsAutoUnlockKeyStored();

        uint SaveExternalKeyToFile(string path, string volumeKeyProtectorID);

        (uint Result, string PathWithFileName) GetExternalKeyFileName(string volumeKeyProtectorID);

        (uint Result, byte[] ExternalKey) GetExternalKeyFromFile(string pathWithFileName);

        (uint Result, string[] VolumeKeyProtectorIds) GetKeyProtectors(uint keyProtectorType);

        uint DisableKeyProtectors(uint disableCount);

        uint EnableKeyProtectors();

        /// <summary>
        /// Removes one protector named by ID. The plural DeleteKeyProtectors below takes no ID at
        /// all, so swapping one for the other changes the scope of the call.
        /// </summary>
        uint DeleteKeyProtector(string volumeKeyProtectorID);

        uint DeleteKeyProtectors();

        /// <summary>
        /// Each Unlock* call takes the secret for one kind of protector and returns only a code.
        /// IsNumericalPasswordValid returns a bool beside its code for checking a numerical
        /// password first.
        /// </summary>
        uint UnlockWithNumericalPassword(string numericalPassword);

        uint UnlockWithExternalKey(byte[] externalKey);

        uint UnlockWithCertificateFile(string pathWithFileName, string pin);

        uint UnlockWithCertificateThumbprint(string certThumbprint, string pin);

        uint UnlockWithPassPhrase(string passPhrase);

        uint UnlockWithAdSid(string sidString);

        uint Lock(bool forceDismount);

        (uint Result, bool isNumericalPasswordValid) IsNumericalPasswordValid(string numericalPassword);

        (uint Result, bool isAvailable) IsKeyProtectorAvailable(uint keyProtectorType);

        (uint Result, uint keyProtectorType) GetKeyProtectorType(string volumeKeyProtectorID);

        (uint result, string friendlyName) GetKeyProtectorFriendlyName(string volumeKeyProtectorID);

        (uint Result, byte[] ExternalKey) GetKeyProtectorExternalKey(string volumeKeyProtectorID);

        (uint Result, string NumericalPassword) GetKeyProtectorNumericalPassword(string volumeKeyProtectorID);

        (uint Result, byte[] PlatformValidationProfile)
            GetKeyProtectorPlatformValidationProfile(string volumeKeyProtectorID);

        (uint Result, string PathWithFileName, uint CertificateInformationType, byte[] CertificateThumbprint)
            GetKeyProtectorCertificate(string volumeKeyProtectorID);

        (uint result, uint sidType, string sidString) GetKeyProtectorAdSidInformation(string volumeKeyProtectorID);

        (uint Result, byte[] KeyPackage) GetKeyPackage(string volumeKeyProtectorID);

        /// <summary>
        /// Both backup calls take a protector ID, so backups are requested one protector at a time.
        /// </summary>
        uint BackupRecoveryInformationToActiveDirectory(string volumeKeyProtectorID);

        (uint Result, string ChangedVolumeKeyProtectorID) ChangePassPhrase(string newPassPhrase,
            string volumeKeyProtectorID);

        /// <summary>
        /// ChangePassPhrase and ChangeExternalKey return a changed protector ID in their tuple, but
        /// this returns only a code. A caller therefore keeps using the ID it already holds.
        /// </summary>
        uint ChangePIN(string newPIN, string volumeKeyProtectorID);

        (uint Result, string ChangedVolumeKeyProtectorID) ChangeExternalKey(byte[] externalKey,
            string volumeKeyProtectorID);

        /// <summary>
        /// Shares the discovery-type string with PrepareVolumeEx, but its second uint is
        /// forceEncryptionType where the other takes initializationFlags.
        /// </summary>
        uint PrepareVolume(string discoveryVolumeType, uint forceEncryptionType);

        uint PrepareVolumeEx(string discoveryVolumeType, uint initializationFlags);

        (uint Result, string IdentificationField) GetIdentificationField();

        uint SetIdentificationField(string identificationField);

        (uint Result, uint VolumeType) GetVersion();

        uint UpgradeVolume();

        (uint Result, string[] ValidCertificates) FindValidCertificates();

        (uint Result, uint BindingState) GetSecureBootBindingState();

        (uint Result, string KeyProtectorID) ProtectKeyWithNetworkCertificate(string certThumbprint,
            string friendlyName);

        uint BackupRecoveryInformationToCloudDomain(string volumeKeyProtectorID);

        uint UnlockWithNetworkServerKey(string localIPAddress, string[] serverIPAddresses);
    }
}
