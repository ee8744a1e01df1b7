using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Read/Write/Delete operations on BitLocker recovery key rotations
    /// </summary>
    public interface IBitLockerRecoveryKeyRotationProvider
    {
        /// <summary>
        /// Save Recovery Key Rotation Model
        /// </summary>
        /// <param name="bitLockerRecoveryKeyRotationModel"> The domain object to save</param>
        /// <returns>Returns true if the save is successful</returns>
        Task<bool> SaveBitLockerRecoveryKeyRotationAsync(BitLockerRecoveryKeyRotationModel bitLockerRecoveryKeyRotationModel);

        /// <summary>
        /// Convenience method to save recovery key rotation models in one call
        /// </summary>
        /// <param name="bitLockerRecoveryKeyRotationModels">Instance of <see cref="BitLockerRecoveryKeyRotationModel"/></param>
        /// <returns>Returns true if all the entries saved successfully, else false</returns>
        Task<bool> SaveBitLockerRecoveryKeyRotationsAsync(IList<BitLockerRecoveryKeyRotationModel> bitLockerRecoveryKeyRotationModels);

        /// <summary>
        /// Get BitLocker Recovery Key Rotation Model
        /// </summary>
        /// <param name="status">The status to find</param>
        /// <returns>Returns recovery based on passed status</returns>
        Task<ICollection<BitLockerRecoveryKeyRotationModel>> GetBitLockerRecoveryKeyRotationModelAsync(BitLockerRecoveryKeyRotationStatus status);

        /// <summary>
        /// Get BitLocker Recovery Key Rotation Model
        /// </summary>
        /// <param name="statuses">List of BitLockerRecoveryKeyRotationStatus</param>
        /// <returns>Returns recovery based on any of the passed statuses</returns>
        Task<ICollection<BitLockerRecoveryKeyRotationModel>> GetBitLockerRecoveryKeyRotationModelAsync(List<BitLockerRecoveryKeyRotationStatus> statuses);

        /// <summary>
        /// Get All BitLocker Recovery Key Rotation Model
        /// </summary>
        /// <returns>All BitLocker Recovery Key Rotation Model</returns>
        Task<ICollection<BitLockerRecoveryKeyRotationModel>> GetAllBitLockerRecoveryKeyRotationModelAsync();

        /// <summary>
        /// Get Model for passed new key id
        /// </summary>
        /// <param name="newProtectorId">Model for passed new key id</param>
        /// <returns>Bitlocker model based on new protector id</returns>
        Task<BitLockerRecoveryKeyRotationModel> GetBitLockerRecoveryKeyRotationModelForIdAsync(string newProtectorId);

        /// <summary>
        /// Get Model for passed Used key id
        /// </summary>
        /// <param name="usedProtectorId">Model for passed used key id</param>
        /// <returns>Bitlocker model based on used protector id</returns>
        Task<BitLockerRecoveryKeyRotationModel> GetBitLockerRecoveryKeyRotationModelForUsedIdAsync(string usedProtectorId);

        /// <summary>
        /// Remove Recovery Key RotationFor Id
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>True if Id is removed</returns>
        Task<bool> RemoveRecoveryKeyRotationForIdAsync(string id);

        /// <summary>
        /// Remove All RecoveryKeyRotations
        /// </summary>
        /// <returns>Bool result</returns>
        Task<bool> RemoveAllRecoveryKeyRotationsAsync();
    }
}
