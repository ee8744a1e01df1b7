using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Read/Write/Delete operations on Bitlocker removable drive
    /// </summary>
    public interface IBitlockerRemovableDriveProvider
    {
        /// <summary>
        /// Save removable drive protector details
        /// </summary>
        /// <param name="bitLockerProtectorModel">Volumn details</param>
        /// <returns>True if saved successfully</returns>
        Task<bool> SaveBitLockerRemovableDriveProtectorAsync(BitlockerRemovableDriveModel bitLockerProtectorModel);

        /// <summary>
        /// Save removable drive protector details
        /// </summary>
        /// <param name="bitLockerProtectorModels">List of Volumn details</param>
        /// <returns>True if saved successfully</returns>
        Task<bool> SaveBitLockerRemovableDriveProtectorAsync(IList<BitlockerRemovableDriveModel> bitLockerProtectorModels);

        /// <summary>
        /// Get Bitlocker removable drive protector model for a volume identifier
        /// </summary>
        /// <param name="volumeIdentifier">Encrypted removable disk volume identifier</param>
        /// <returns>List of Bitlocker protector model</returns>
        Task<List<BitlockerRemovableDriveModel>> GetBitLockerRemovableDriveModelAsync(string volumeIdentifier);

        /// <summary>
        /// Get all bitlocker removable drives
        /// </summary>
        /// <returns>List of Bitlocker protector model</returns>
        Task<List<BitlockerRemovableDriveModel>> GetAllBitLockerRemovableDrivesAsync();

        /// <summary>
        /// Delete bitlocker removable drive protector model
        /// </summary>
        /// <param name="volumeIdentifier">Encrypted removable disk volume identifier</param>
        /// <returns>True if deleted</returns>
        Task<bool> DeleteAllBitLockerRemovableDriveModelAsync(string volumeIdentifier);
    }
}
