using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Provider operation for profile group settings
    /// </summary>
    public interface IProfileGroupSettingProvider
    {
        /// <summary>
        /// Save profileGroup to cache
        /// </summary>
        /// <param name="profileGroupSettingModel"> The domain object to save</param>
        /// <returns>Returns the result of the save operation</returns>
        Task<bool> SaveProfileGroupSettingAsync(ProfileGroupSettingModel profileGroupSettingModel);

        /// <summary>
        /// Convenience method to save many instances in one call
        /// </summary>
        /// <param name="models">Collection<see cref="ProfileGroupSettingModel"/> instances</param>
        /// <returns>Returns true if the operations is successful</returns>
        Task<bool> SaveProfileGroupSettingAsync(IList<ProfileGroupSettingModel> models);

        /// <summary>
        /// Delete profileGroup specific model
        /// </summary>
        /// <param name="profileGroupSettingId">id of the profile group</param>
        /// <returns>deletes the profileGroup</returns>
        Task<bool> DeleteProfileGroupSettingAsync(string profileGroupSettingId);

        /// <summary>
        /// Get profileGroupAsync model
        /// </summary>
        /// <param name="profileGroupSettingModelId">id for the profileGroup</param>
        /// <returns>Returns the profileGroup</returns>
        Task<ProfileGroupSettingModel> SelectProfileGroupSettingAsync(string profileGroupSettingModelId);

        /// <summary>
        /// Delete profileGroup specific model based on profile group ids
        /// </summary>
        /// <param name="profileGroupId">id of the profile</param>
        /// <returns>deletes the profileGroup setting with specific profile group id</returns>
        Task<bool> DeletePgSettingByPgIdAsync(string profileGroupId);

        /// <summary>
        /// Select profileGroup Settings
        /// </summary>
        /// <param name="profileGroupSettingModelId">id for the profileGroup</param>
        /// <returns>Returns the profileGroupSetting List</returns>
        Task<ProfileGroupSettingModel[]> SelectProfileGroupSettingByPgIdAsync(string profileGroupSettingModelId);
    }
}
