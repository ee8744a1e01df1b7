using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Profilex provider
    /// </summary>
    public interface IProfilexProvider
    {
        /// <summary>
        /// Save Profile To Workspace
        /// </summary>
        /// <param name="profilexModelModel"> The Profile domain object to save</param>
        /// <returns>Returns the result of the save operation</returns>
        Task<bool> SaveProfilexAsync(ProfilexModel profilexModelModel);

        /// <summary>
        /// Convenience method to save many instances in one call
        /// </summary>
        /// <param name="models">Collection<see cref="ProfilexModel"/> instances</param>
        /// <returns>Returns true if the operations is successful</returns>
        Task<bool> SaveProfilexAsync(IList<ProfilexModel> models);

        /// <summary>
        /// Delete Profile From Workspace
        /// </summary>
        /// <param name="profilexModelId">id for the profile</param>
        /// <param name="userSid">anchor user sid for this profile</param>
        /// <returns>deletes the profile</returns>
        Task<bool> DeleteProfilexAsync(string profilexModelId, string userSid);

        /// <summary>
        /// Get Profile From Workspace
        /// </summary>
        /// <param name="profilexModelId">uid for the profile</param>
        /// <param name="userSid">anchor user sid for this profile</param>
        /// <returns>Returns the profile</returns>
        Task<ProfilexModel> SelectProfileGroupAsync(string profilexModelId, string userSid);

        /// <summary>
        /// Get Profile By UDID From Workspace
        /// </summary>
        /// <param name="profilexUdid">UDID for the profile</param>
        /// <param name="userSid">anchor user sid for this profile</param>
        /// <returns>Returns the profile</returns>
        Task<ProfilexModel> SelectProfileByUdidAsync(string profilexUdid, string userSid);

        /// <summary>
        /// Get Profile By Profile UUID From Workspace
        /// </summary>
        /// <param name="profileUuid">Profile Uuid</param>
        /// <param name="userSid">anchor user sid for this profile</param>
        /// <returns>Returns the profile</returns>
        Task<ProfilexModel> SelectProfileByUuidAsync(string profileUuid, string userSid);

        /// <summary>
        /// Get all Profiles From Workspace
        /// </summary>
        /// <param name="userSid">anchor user sid for this profile</param>
        /// <param name="loadOnlyDeviceProfiles">value to add device profile condition to query</param>
        /// <returns>Returns all profiles stored in agent</returns>
        Task<ProfilexModel[]> SelectAllProfilexAsync(string userSid, bool loadOnlyDeviceProfiles = false);

        /// <summary>
        /// Delete Profile From Workspace
        /// </summary>
        /// <param name="profileUdid">UDID for the profile</param>
        /// <param name="userSid">anchor user sid for this profile</param>
        /// <returns>deletes the profile</returns>
        Task<bool> DeleteProfilexByUdidAsync(string profileUdid, string userSid);

        /// <summary>
        /// Update profile user id
        /// </summary>
        /// <param name="oldUserId">Old user ID</param>
        /// <param name="newUserId">New user ID</param>
        /// <param name="newUserSid">New user sid</param>
        /// <returns>Returns true or false</returns>
        Task<bool> UpdateProfileUserIdAsync(string oldUserId, string newUserId, string newUserSid);

        /// <summary>
        /// Get Device Profile list of all users
        /// </summary>
        /// <returns>Device profile for all the users</returns>
        Task<IEnumerable<ProfilexModel>> GetAllProfilesAsyncForAllUsersAsync();
    }
}
