using VELVEREN.Win32.Agent.Entity;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Encrypt
{
    /// <summary>
    /// Manages the encryption of the entire system
    /// </summary>
    public interface IEncryptManager
    {
        /// <summary>
        /// To refresh the volumes of the system.
        /// </summary>
        public void RefreshVolumes();

        /// <summary>
        /// To encrypt the system drive and decrypt other drives different the system drive.
        /// </summary>
        /// <param name="hardwareCheckRequired">If true, perform hardware check, else dont do the hardware check</param>
        /// <param name="encryptionDetails">Encryption Details</param>
        public void EncryptSystemDriveAndDecryptOtherDrives(bool hardwareCheckRequired, EncryptionDetails encryptionDetails);

        /// <summary>
        /// To encrypt all the eligible volumes.
        /// </summary>
        /// <param name="hardwareCheckRequired">If true, perform hardware check, else dont do the hardware check</param>
        /// <param name="encryptionDetails">Encryption Details</param>
        public Task EncryptCompleteSystemAsync(bool hardwareCheckRequired, EncryptionDetails encryptionDetails);

        /// <summary>
        /// Encrypt a removable drive.
        /// </summary>
        /// <param name="encryptableVolume">The encryption volume</param>
        /// <param name="usedSpaceEncryption">Encryption type</param>
        /// <param name="encryptionMethod">The encryption method to be applied</param>
        public void EncryptRemovableDrive(IEncryptableVolume encryptableVolume, bool usedSpaceEncryption, uint encryptionMethod);

        /// <summary>
        /// To completely decrypt system
        /// </summary>
        public Task DecryptSystemAsync();

        /// <summary>
        /// To suspend the bitlocker from native bitlocker API
        /// </summary>
        /// <returns>Returns true if success</returns>
        public bool SuspendBitlocker();

        /// <summary>
        /// To resume the bitlocker from the native Bitlocker API
        /// </summary>
        /// <returns>Return true if success</returns>
        public bool ResumeBitlocker();

        /// <summary>
        /// Get the bitlocker encryption state.
        /// </summary>
        /// <param name="isFullSystemStatusRequired">If complete system status is required or only operating system status is required</param>
        /// <returns>The encryption status</returns>
        public int GetBitLockerEncryptDecryptStatus(bool isFullSystemStatusRequired = true);

        /// <summary>
        /// To get the bitlocker to Go Mode
        /// </summary>
        /// <returns>Bitlocker To Go Mode</returns>
        public Task<(int, uint, bool)> GetBitLockerToGoDetailsAsync();
    }
}
