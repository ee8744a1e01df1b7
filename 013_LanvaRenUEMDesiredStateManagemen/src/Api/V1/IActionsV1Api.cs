using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// The synchronous operations of <see cref="ActionsV1Api"/>.
    /// </summary>
    public interface IActionsV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.ActionResponseV1Model GetActions(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default, string actionCategory = default, string resourceType = default, bool? includeEntitledResources = default);

        ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.ActionResponseV1Model> GetActionsWithHttpInfo(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default, string actionCategory = default, string resourceType = default, bool? includeEntitledResources = default);
    }
}
