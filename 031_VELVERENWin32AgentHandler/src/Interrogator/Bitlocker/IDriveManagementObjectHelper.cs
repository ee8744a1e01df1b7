/*
 * Declares per-volume queries on an encryptable volume: identifiers, type, version, conversion and
 * encryption state, protection and lock status, auto-unlock, and listing, finding and removing key
 * protectors.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using LanvaRen.UEM.SamplesDataModel.BitLocker;

    using EvviNo.Hub.Device.Management.Models;

    public interface IDriveManagementObjectHelper
    {
        /// <summary>
        /// This member and GetVolumeID below each derive an identifier from a raw string, yet they
        /// are separate members, so callers must choose the one whose result they need.
        /// </summary>
        string GetVolumeIdentifier(string rawVolumeId);

        VolumeType GetVolumeType(string volumeType);

        string GetBitLockerVersion(IEncryptableVolume encryptableVolume);

        (ConversionStatusType Type, int Status) GetConversionStatus(IEncryptableVolume encryptableVolume);

        int GetEncryptionPercentage(IEncryptableVolume encryptableVolume);

        EncryptionMethodType GetEncryptionMethod(IEncryptableVolume encryptableVolume);


        bool GetProtectionStatus(IEncryptableVolume encryptableVolume);

        int GetRebootRemainingCount(IEncryptableVolume encryptableVolume);

        bool GetLockStatus(IEncryptableVolume encryptableVolume);

        string GetIdentificationField(IEncryptableVolume encryptableVolume);

        bool IsAutoUnlockEnabled(IEncryptableVolume encryptableVolume);

        Task<IEnumerable<KeyProtector>> GetKeyProtectorsAsync(IEncryptableVolume encryptableVolume);

        IEnumerable<KeyProtector> GetRemovableDriveKeyProtectors(IEncryptableVolume encryptableVolume);

        string GetVolumeID(string rawValue);

        string GetNumericPassword(IEncryptableVolume encryptableVolume, string keyProtectorId);

        /// <summary>
        /// The type argument is a ProtectorType, whose AllTypes member has value zero, next to the
        /// specific kinds such as Tpm and NumericalPassword.
        /// </summary>
        string[] GetSpecifiedKeyProtectors(IEncryptableVolume encryptableVolume, ProtectorType type);

        bool IsKeyProtectorAvailable(IEncryptableVolume encryptableVolume, ProtectorType protectorType);

        /// <summary>
        /// Reports the outcome only as a boolean, not as one of the StatusCodes values.
        /// </summary>
        bool RemoveAllProtectors(IEncryptableVolume encryptableVolume);
    }
}
