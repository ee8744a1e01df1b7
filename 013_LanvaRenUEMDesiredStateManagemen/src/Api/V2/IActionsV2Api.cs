using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// The synchronous operations of <see cref="ActionsV2Api"/>.
    /// </summary>
    public interface IActionsV2Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        ActionResponseV2Model GetActions(Guid deviceUuid, string deviceType, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string actionCategories = default(string), string resourceTypes = default(string), bool? includeEntitledResources = default(bool?), bool? isOfflineCheckin = default(bool?), bool? includeDesiredResourcesList = default(bool?), bool? isSimulatedCheckin = default(bool?), bool? isInitialOfflineCheckin = default(bool?), bool? forceSync = default(bool?));

        ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ActionResponseV2Model> GetActionsWithHttpInfo(Guid deviceUuid, string deviceType, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string actionCategories = default(string), string resourceTypes = default(string), bool? includeEntitledResources = default(bool?), bool? isOfflineCheckin = default(bool?), bool? includeDesiredResourcesList = default(bool?), bool? isSimulatedCheckin = default(bool?), bool? isInitialOfflineCheckin = default(bool?), bool? forceSync = default(bool?));
    }
}
