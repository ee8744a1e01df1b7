using VELVEREN.Win32.Agent.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Drive
{
    /// <summary>
    /// To manage the encryption of the drives
    /// </summary>
    public interface IDriveEncryptionManager
    {
        /// <summary>
        /// To add the recovery key to the drives
        /// </summary>
        /// <param name="encryptionDetails">The encryption details</param>
        /// <returns>The dictionary containing volume id and the recovery key</returns>
        public Task<Dictionary<IEncryptableVolume, string>> AddRecoveryKeyAsync(EncryptionDetails encryptionDetails);

        /// <summary>
        /// Encrypts the drives with the encryption method XTS-AES
        /// </summary>
        /// <param name="encryptionDetails">The encryption Details</param>
        /// <returns>A task ref</returns>
        public Task EncryptAsync(EncryptionDetails encryptionDetails);

        /// <summary>
        /// Suspends the operating system drive Encryption
        /// </summary>
        /// <param name="rebootCount">The number of reboot needed to suspend the encryption</param>
        /// <returns>True if suspended successfully else false</returns>
        public bool Suspend(uint rebootCount);

        /// <summary>
        /// Resumes the operating system drive encryption
        /// </summary>
        /// <returns>True if resume successfully else false</returns>
        public bool Resume();
    }
}
