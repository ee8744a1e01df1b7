using LanvaRen.UEM.DesiredStateManagement.Result.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Services.UserGroup;

public interface IUserGroupProvider
{
    /// <summary>
    /// Get list of user group uuids for user
    /// </summary>
    Task<Result<IList<Guid>>> GetUserGroupsAsync(Guid userUuid);
}
