/*
 * Business-layer contract mapping user SIDs to user UUIDs, with an active user that is set by SID
 * and read back as UUID, SID or full model, plus a session check by SID.
 */
using VELVEREN.Win32.Agent.Entity;
using Core.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Business
{
    public interface IUserMapBusiness
    {
        Task<bool> SaveUserMappingAsync(UserMapModel model);

        Task<string> GetUserUuidAsync(string sid);

        Task<string> GetActiveUserUuidAsync();

        Task<UserMapModel> GetActiveUserModelAsync();

        Task<bool> IsSessionValidAsync(string sid);

        Task SetActiveAsync(string sid);

        Task<IEnumerable<UserMapModel>> GetAllUserMappingsAsync();

        Task<string> GetUserSidAsync(Guid userUuid);

        Task<string> GetActiveUserSidAsync();
    }
}
