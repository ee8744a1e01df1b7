using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Profiles;
using Core.Model;
using EvviNo.Hub.Device.Management.Models;
using VELVEREN.Win32.Utilities;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper
{
    /// <summary>
    /// Defines contract for all helper methods required by bitlocker
    /// </summary>
    public interface IEncryptHelper
    {
        /// <summary>
        /// Adds a timer event to remove the grace period protector at the specified time interval.
        /// </summary>
        /// <param name="localTimerTask">Timer task.</param>
        Task AddTimerEventToRemoveGracePeriodBitlockerProtectorAsync(ITimerTask localTimerTask);

        /// <summary>
        /// Checks if bitlocker profiles exists and subscribes to already created algorithm event.
        /// </summary>
        Task CheckIfBitlockerProfileExistsAndSubscribeAsync(ITimerTask localTimerTask);
        /// <summary>
        /// Chooses how to encrypt the OS volume based on the Windows version. An encryptionMethod
        /// of 0 together with fallBackToDefaultMethod controls which method is used; the
        /// implementation defines how.
        /// </summary>
        void EncryptVolumeByWindowsVersion(IEncryptableVolume operatingSystemVolume, bool hardwareCheckRequired, bool usedSpaceEncryption = false, uint encryptionMethod = 0u, bool fallBackToDefaultMethod = false);

        /// <summary>
        /// Decrypt the drive.
        /// </summary>
        /// <param name="volumeInstance">Volume instance to encrypt.</param>
        void DecryptVolume(IEncryptableVolume volumeInstance);

        /// <summary>
        /// Encrypt drive.
        /// </summary>
        /// <param name="volumeInstance">Volume instance to encrypt.</param>
        /// <param name="encryptionFlags">Encryption flags to use during encryption.</param>
        /// <param name="encryptionMethod">Encryption method to use during encryption.</param>
        bool Encrypt(IEncryptableVolume volumeInstance, uint encryptionFlags, uint encryptionMethod, bool hardwareCheckRequired, out uint statusCode);
        /// <summary>
        /// Method to check if Bitlocker profile exists
        /// </summary>
        Task<ProfileGroupModel> CheckIfBitlockerProfileExistsAsync(string profileTypeId, string userSid);

        /// <summary>
        /// Method to get Bitlocker profile details for provided Bitlocker profile
        /// </summary>
        /// <returns>Bitlocker Profile Entity</returns>
        Task<EncryptionProfileEntity> GetBitlockerEncryptionDetailsAsync(ProfileGroupModel bitlockerProfileGroupModel);

        /// <summary>
        /// Method to get encryption profile details
        /// </summary>
        /// <returns>Encryption Profile Details</returns>
        Task<EncryptionProfileEntity> GetEncryptionProfileEntityAsync();

        /// <summary>
        /// Method to enhance a pre-provisoined volume with pinless auto unlock protectors. Does not affect post-clone volumes.
        /// </summary>
        /// <param name="classInstance">The volume instance</param>
        Task<bool> EnableAutoUnlockAsync(IEncryptableVolume classInstance, bool isProfileEnhanced);
        /// <summary>
        /// Reports whether the BitLocker feature is present on this machine.
        /// </summary>
        bool IsBitLockerFeatureInstalled();
    }
}
