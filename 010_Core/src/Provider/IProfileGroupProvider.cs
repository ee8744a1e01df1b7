using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Profile group provider
    /// </summary>
    public interface IProfileGroupProvider
    {
        /// <summary>
        /// Save ProfileGroup From Workspace
        /// </summary>
        /// <param name="profileGroupModel"> The domain object to save</param>
        /// <returns>Returns the result of the save operation</returns>
        Task<bool> SaveProfileGroupAsync(ProfileGroupModel profileGroupModel);

        /// <summary>
        /// Convenience method to save many instances in one call
        /// </summary>
        /// <param name="models">Collection<see cref="ProfileGroupModel"/> instances</param>
        /// <returns>Returns true if the operations is successful</returns>
        Task<bool> SaveProfileGroupAsync(IList<ProfileGroupModel> models);

        /// <summary>
        /// Delete ProfileGroup From Workspace
        /// </summary>
        /// <param name="profileGroupId">id for the profileGroup</param>
        /// <returns>deletes the profileGroup</returns>
        Task<bool> DeleteProfileGroupAsync(string profileGroupId);

        /// <summary>
        /// Get ProfileGroup From Workspace
        /// </summary>
        /// <param name="profileGroupId">uid for the profileGroup</param>
        /// <returns>Returns the profileGroup</returns>
        Task<ProfileGroupModel> SelectProfileGroupAsync(string profileGroupId);

        /// <summary>
        /// Get ProfileGroup for Profile From Workspace
        /// </summary>
        /// <param name="profileId">id of .profileX file</param>
        /// <returns>Returns the profileGroup</returns>
        Task<ProfileGroupModel[]> SelectProfileGroupsAsync(string profileId);

        /// <summary>
        /// Delete ProfileGroup From Workspace
        /// </summary>
        /// <param name="profileId">id of the profile file</param>
        /// <returns>deletes the profile group with specific profile id</returns>
        Task<bool> DeleteProfileGroupByProfileIdAsync(string profileId);

        /// <summary>
        /// Get ProfileGroups By ProfileType
        /// </summary>
        /// <param name="profileType">Profile Type</param>
        /// <returns>ProfileGroups with given profile type</returns>
        Task<ProfileGroupModel[]> SelectProfileGroupsByTypeAsync(string profileType);

        /// <summary>
        /// Update profile user id
        /// </summary>
        /// <param name="oldUserId">Old user ID</param>
        /// <param name="newUserI">New user ID</param>
        /// <returns>Returns true or false</returns>
        Task<bool> UpdateProfileGroupUserIdAsync(string oldUserId, string newUserI);

        /// <summary>
        /// Update Profile context info
        /// </summary>
        /// <returns>True if updated</returns>
        Task<bool> UpdateProfileContextAsync();
    }
}
