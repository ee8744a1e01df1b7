using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Read/Write/Delete operations on BitLocker protectors
    /// </summary>
    public interface IBitLockerProtectorProvider
    {
        /// <summary>
        /// Save BitLocker Protector FromWorkflowEngine
        /// </summary>
        /// <param name="bitLockerProtectorModel"> The domain object to save</param>
        /// <returns>Returns true if the save is successful</returns>
        Task<bool> SaveBitLockerProtectorAsync(BitLockerProtectorModel bitLockerProtectorModel);

        /// <summary>
        /// Convenience method to save many instances in one call
        /// </summary>
        /// <param name="bitLockerProtectorModels">Instance of <see cref="BitLockerProtectorModel"/></param>
        /// <returns>Returns true if all the entries saved successfully, else false</returns>
        Task<bool> SaveBitLockerProtectorAsync(IList<BitLockerProtectorModel> bitLockerProtectorModels);

        /// <summary>
        /// Get BitLocker Protectors by status
        /// </summary>
        /// <param name="status">The status to find</param>
        /// <returns>Returns the domain objects with the specified status</returns>
        Task<List<BitLockerProtectorModel>> GetBitLockerProtectorModelAsync(BitlockerProtectorStatus status);

        /// <summary>
        /// Get All BitLoker Protectors
        /// </summary>
        /// <returns>All BitLoker Protectors</returns>
        Task<List<BitLockerProtectorModel>> GetBitLockerProtectorModelAsync();

        /// <summary>
        /// Remove Protector For Id
        /// </summary>
        /// <param name="id">id</param>
        /// <returns>True if Id is removed</returns>
        Task<bool> RemoveProtectorForIdAsync(string id);

        /// <summary>
        /// Remove All Protectors
        /// </summary>
        /// <returns>Bool result</returns>
        Task<bool> RemoveAllProtectorsAsync();
    }
}
