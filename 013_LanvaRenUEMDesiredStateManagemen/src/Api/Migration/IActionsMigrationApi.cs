using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.Migration;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.Migration
{
    /// <summary>
    /// The synchronous operations of <see cref="ActionsMigrationApi"/>.
    /// </summary>
    public interface IActionsMigrationApi : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void MigrateActions(ActionMigrationRequestModel actionMigrationRequestModel, Guid? uemTenantUuid = default(Guid?));

        LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<object> MigrateActionsWithHttpInfo(ActionMigrationRequestModel actionMigrationRequestModel, Guid? uemTenantUuid = default(Guid?));
    }
}
