/*
 * Implements IUserMapBusiness as a thin pass-through: each method returns the task from the
 * matching IUserMapProvider method without awaiting it, so results, null values and exceptions
 * reach the caller as the provider produces them.
 */
using Core.Model;
using Core.Provider;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Business
{
    public class UserMapBusiness : IUserMapBusiness
    {
        /// <summary>
        /// Assigned only in the constructor; it is not checked for null, so a null provider
        /// surfaces as a NullReferenceException on the first call.
        /// </summary>
        private readonly IUserMapProvider userMapProvider;

        public UserMapBusiness(IUserMapProvider userMapProvider)
        {
            this.userMapProvider = userMapProvider;
        }

        public Task<bool> SaveUserMappingAsync(UserMapModel model)
        {
            return this.userMapProvider.SaveUserMappingAsync(model);
        }

        public Task<string> GetUserUuidAsync(string sid)
        {
            return this.userMapProvider.GetUserUuidAsync(sid);
        }

        public Task<string> GetActiveUserUuidAsync()
        {
            return this.userMapProvider.GetActiveUserUuidAsync();
        }

        public Task<UserMapModel> GetActiveUserModelAsync()
        {
            return this.userMapProvider.GetActiveUserModelAsync();
        }

        public Task<bool> IsSessionValidAsync(string sid)
        {
            return this.userMapProvider.IsSessionValidAsync(sid);
        }

        /// <summary>
        /// Sets the active user by SID; GetActiveUserUuidAsync, GetActiveUserSidAsync and
        /// GetActiveUserModelAsync read the active user back through the same provider.
        /// </summary>
        public Task SetActiveAsync(string sid)
        {
            return this.userMapProvider.SetActiveAsync(sid);
        }

        public Task<IEnumerable<UserMapModel>> GetAllUserMappingsAsync()
        {
            return this.userMapProvider.GetAllUserMappingsAsync();
        }

        public Task<string> GetUserSidAsync(Guid userUuid)
        {
            return this.userMapProvider.GetUserSidAsync(userUuid);
        }

        public Task<string> GetActiveUserSidAsync()
        {
            return this.userMapProvider.GetActiveUserSidAsync();
        }
    }
}
