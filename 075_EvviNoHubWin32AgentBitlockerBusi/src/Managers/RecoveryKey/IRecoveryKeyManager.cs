using VELVEREN.Win32.Agent.Entity;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKey
{
    /// <summary>
    /// Manages the recovery of the encrypted drives.
    /// </summary>
    public interface IRecoveryKeyManager
    {
        /// <summary>
        /// To add a recovery key to an encrypted drive
        /// </summary>
        /// <param name="encryptableVolume">The volume to which recovery key has to be added</param>
        /// <param name="key">The recovery key(might be present for refresh case) or empty</param>
        /// <returns>The added/fetched recovery key</returns>
        public string AddRecoveryKey(IEncryptableVolume encryptableVolume, string key = "");

        /// <summary>
        /// To get an recovery key of an encrypted drive
        /// </summary>
        /// <param name="encryptableVolume">The volume from which recovery key has to be fetched</param>
        /// <param name="protectorId">The protector id of the key</param>
        /// <returns>The fetched recovery key</returns>
        public string GetRecoveryKey(IEncryptableVolume encryptableVolume, string protectorId);

        /// <summary>
        /// To add the read recovery key from storage to cache
        /// </summary>
        /// <param name="recoveryKey">The Recovery Key read from storage</param>
        /// <returns>true/false for the success</returns>
        public Task<bool> AddRecoveryKeyToCacheAsync(string recoveryKey);

        /// <summary>
        /// To get the recovery key stored in the cache
        /// </summary>
        /// <returns>The recovery key string</returns>
        public Task<string> GetRecoveryKeyFromCacheAsync();

        /// <summary>
        /// To remove the recovery key from the cache
        /// </summary>
        /// <returns>true/false for the success</returns>
        public Task<bool> RemoveRecoveryKeyFromCacheAsync();

        /// <summary>
        /// To remove the added recovery key
        /// </summary>
        /// <param name="encryptableVolume">The encrypted volume from which key has to be removed</param>
        /// <param name="protectorId">The protector id of the recovery key to remove</param>
        /// <returns>true/false for the success</returns>
        public bool RemoveRecoveryKey(IEncryptableVolume encryptableVolume, string protectorId);

        /// <summary>
        /// To remove the stored static recovery key
        /// </summary>
        /// <returns>true/false</returns>
        public Task<bool> RemoveStaticRecoveryKeysAsync();

        /// <summary>
        /// To save the static recovery key in the local storage
        /// </summary>
        /// <param name="encryptionDetails">The encryption details</param>
        /// <param name="isLocalEnforcement">(just indicator to save the results into recovery key to cache in case of local enforcement)</param>
        public Task SaveStaticRecoveryKeyAsync(EncryptionDetails encryptionDetails, bool isLocalEnforcement);
    }
}
