using Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKeyRotation
{
    /// <summary>
    /// To manage the key rotation models
    /// </summary>
    public interface IRecoveryKeyRotationModelManager
    {
        /// <summary>
        /// To get the static bitlocker Key Rotation Models stored in the model database
        /// </summary>
        /// <returns>A list of static bitlocker protector models</returns>
        public Task<ICollection<BitLockerRecoveryKeyRotationModel>> GetStoredRecoveryKeyRotationModelsAsync(BitLockerRecoveryKeyRotationStatus status);

        /// <summary>
        /// To get the static bitlocker Key Rotation Models stored in the model database with a list of statues
        /// </summary>
        /// <param name="statuses">Key Rotation Status list</param>
        /// <returns>A list of static bitlocker protector models</returns>
        public Task<ICollection<BitLockerRecoveryKeyRotationModel>> GetStoredRecoveryKeyRotationModelsAsync(List<BitLockerRecoveryKeyRotationStatus> statuses);

        /// <summary>
        /// To get all the static bitlocker Key Rotation Models stored in the model database
        /// </summary>
        /// <returns>A list of static bitlocker protector models</returns>
        public Task<ICollection<BitLockerRecoveryKeyRotationModel>> GetAllStoredRecoveryKeyRotationModelsAsync();

        /// <summary>
        /// Gets the recovery key rotation model by new protector id
        /// </summary>
        /// <param name="newProtectorId">The new protector id</param>
        public Task<BitLockerRecoveryKeyRotationModel> GetStoredRecoveryKeyRotationModelByNewProtectorIdAsync(string newProtectorId);

        /// <summary>
        /// Gets the recovery key rotation model by used protector id
        /// </summary>
        /// <param name="usedProtectorId">The used protector id</param>
        public Task<BitLockerRecoveryKeyRotationModel> GetStoredRecoveryKeyRotationModelByUsedProtectorIdAsync(string usedProtectorId);

        /// <summary>
        /// To remove saved bitlocker protector models for a particular protector id
        /// </summary>
        /// <param name="newProtectorId">the protector id to be removed</param>
        /// <returns>true/false</returns>
        public Task<bool> RemoveBitLockerRecoveryKeyRotationModelForIdAsync(string newProtectorId);

        /// <summary>
        /// To remove all the key rotation models from the model manager db.
        /// </summary>
        /// <returns>returns true/false</returns>
        public Task<bool> RemoveAllStoredBitLockerRecoveryKeyRotationModelAsync();

        /// <summary>
        /// To update the escrow status for an active key rotation model to db
        /// </summary>
        /// <param name="newProtectorId">The protector id</param>
        /// <param name="escrowStatus">The escrow status</param>
        /// <returns>true/false</returns>
        public Task<bool> UpdateActiveBitLockerRecoveryKeyRotationModelAsync(string newProtectorId, BitLockerRecoveryKeyRotationStatus escrowStatus);

        /// <summary>
        /// To Save the active bitlocker rotation model to db
        /// </summary>
        /// <param name="newProtectorId">The new protector id</param>
        /// <param name="usedProtectorId">The used protector id</param>
        /// <param name="volumeDrive">The volume name</param>
        /// <param name="eventLogTime">The new protector creation time</param>
        /// <param name="escrowStatus">The new protector escrow status</param>
        /// <returns>true/false</returns>
        public Task<bool> SaveActiveBitLockerRecoveryKeyRotationModelAsync(string newProtectorId, string usedProtectorId, string volumeDrive, System.DateTimeOffset eventLogTime, BitLockerRecoveryKeyRotationStatus escrowStatus);
    }
}
