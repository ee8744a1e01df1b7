using Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.ProtectorModel
{
    /// <summary>
    /// To manage the protector models
    /// </summary>
    public interface IProtectorModelManager
    {
        /// <summary>
        /// To get the static bitlocker Protector Models stored in the model database
        /// </summary>
        /// <param name="status">Filter status</param>
        /// <returns>A list of static bitlocker protector models</returns>
        public Task<List<BitLockerProtectorModel>> GetStoredProtectorModelsAsync(BitlockerProtectorStatus status);

        /// <summary>
        /// To remove saved bitlocker Protector Models stored locally
        /// </summary>
        /// <param name="storedRecoveryKeys">A list of bitlocker protector models to be removed</param>
        /// <returns>true/false</returns>
        public Task<bool> RemoveStoredProtectorModelsAsync(List<BitLockerProtectorModel> storedRecoveryKeys);

        /// <summary>
        /// To remove protectors from the protector model DB for a specific protector ID
        /// </summary>
        /// <param name="protectorId">The protector ID</param>
        /// <returns>true/false</returns>
        public Task<bool> RemoveProtectorForIdAsync(string protectorId);

        /// <summary>
        /// To remove all the protectors from the model manager db.
        /// </summary>
        /// <returns>returns true/false</returns>
        public Task<bool> RemoveAllStoredProtectorsAsync();

        /// <summary>
        /// To save the user protector model to db
        /// </summary>
        /// <param name="protectorId">The protector id</param>
        /// <returns>true/false</returns>
        public Task<bool> SaveUserBitlockerProtectorModelAsync(string protectorId);

        /// <summary>
        /// To Save the active bitlocker model to db
        /// </summary>
        /// <param name="protectorId">The protector id</param>
        /// <param name="gracePeriod">The grace period</param>
        /// <param name="rotationPeriod">The rotation period</param>
        /// <returns>true/false</returns>
        public Task<bool> SaveActiveBitlockerProtectorModelAsync(string protectorId, int gracePeriod, int rotationPeriod);
    }
}
