/*
 * Answers every user-group lookup with an already completed failed result that carries a
 * BadRequest error and a null value; the userUuid argument is never read and no data source is
 * consulted.
 */
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;
using LanvaRen.UEM.DesiredStateManagement.Services.UserGroup;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.DSM.DI
{
    public class UserGroupsProvider : IUserGroupProvider
    {
        public Task<Result<IList<System.Guid>>> GetUserGroupsAsync(System.Guid userUuid)
        {
            return Task.FromResult(
                   Result<IList<System.Guid>>.Fail(
                       null,
                       new ErrorInformation(ResultErrorCode.BadRequest, "Not implemented")
                   )
               );
        }
    }
}
