using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// The synchronous operations of <see cref="ActionsQueryV2Api"/>.
    /// </summary>
    public interface IActionsQueryV2Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        ActionsQueryBulkResponseV2Model ActionsQueryV2(Guid uemTenantUuid, ActionsQueryV2Request actionsQueryV2Request);

        ApiResponse<ActionsQueryBulkResponseV2Model> ActionsQueryV2WithHttpInfo(Guid uemTenantUuid, ActionsQueryV2Request actionsQueryV2Request);
    }
}
