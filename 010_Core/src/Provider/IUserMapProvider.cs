using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Provider
{
    using Model;

    /// <summary>
    /// User map model provider
    /// </summary>
    public interface IUserMapProvider
    {
        /// <summary>
        /// Save UserMap From OS to cache and file system
        /// </summary>
        /// <param name="model"> The domain object to save</param>
        /// <returns>Returns the result of the save operation</returns>
        Task<bool> SaveUserMappingAsync(UserMapModel model);

        /// <summary>
        /// Convenience method to save many instances in one call
        /// </summary>
        /// <param name="models">Collection<see cref="UserMapModel"/> instances</param>
        /// <returns>Returns true if the operations is successful</returns>
        Task<bool> SaveUserMappingsAsync(IList<UserMapModel> models);

        /// <summary>
        /// Get user uid for given user sid
        /// </summary>
        /// <param name="sid">User sid</param>
        /// <returns>user uid for given user sid</returns>
        Task<string> GetUserUuidAsync(string sid);

        /// <summary>
        /// Get Current Active User sid
        /// </summary>
        /// <returns> Active user sid </returns>
        Task<string> GetActiveUserSidAsync();

        /// <summary>
        /// Get UserMap
        /// </summary>
        /// <param name="sid">user sid</param>
        /// <returns>Returns the UserMap</returns>
        Task<UserMapModel> GetModelForUserSidAsync(string sid);

        /// <summary>
        /// Check if a user session is a valid one
        /// </summary>
        /// <param name="sid">User sid</param>
        /// <returns>True or false</returns>
        Task<bool> IsSessionValidAsync(string sid);

        /// <summary>
        /// Update non active users to not active
        /// </summary>
        /// <param name="activeUserSid">Active user sid</param>
        /// <returns>Task</returns>
        Task UpdateNonActiveUserStatusAsync(string activeUserSid);

        /// <summary>
        /// Update user mapping status to active
        /// </summary>
        /// <param name="sid">user sid</param>
        /// <returns>Task</returns>
        Task SetActiveAsync(string sid);

        /// <summary>
        /// Get active user uuid
        /// </summary>
        /// <returns>Returns Active User Uuid</returns>
        Task<string> GetActiveUserUuidAsync();

        /// <summary>
        /// Get Active User Model
        /// </summary>
        /// <returns>Returns the Active User Model</returns>
        Task<UserMapModel> GetActiveUserModelAsync();

        /// <summary>
        /// Get all user mappings
        /// </summary>
        /// <returns>Returns all user mappings</returns>
        Task<IEnumerable<UserMapModel>> GetAllUserMappingsAsync();

        /// <summary>
        /// Get user sid for a given user uuid
        /// </summary>
        /// <param name="userUuid">user uuid</param>
        /// <returns>
        /// the corresponding user sid for a given user uuid or
        /// null for system user uuid or inactive OS user or if user is not mapped yet.
        /// </returns>
        Task<string> GetUserSidAsync(Guid userUuid);
    }
}
