using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// The synchronous operations of <see cref="PendingActionsV2Api"/>.
    /// </summary>
    public interface IPendingActionsV2Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        PendingActionResponseV2Model GetPendingActions(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, PendingActionsV2Request pendingActionsV2Request);

        ApiResponse<PendingActionResponseV2Model> GetPendingActionsWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, PendingActionsV2Request pendingActionsV2Request);
    }
}
