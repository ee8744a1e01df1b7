using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// The synchronous operations of <see cref="ActionStatusV2Api"/>.
    /// </summary>
    public interface IActionStatusV2Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void UpdateActionStatusV2(Guid uemTenantUuid, ActionStatusUpdateRequestV2Model actionStatusUpdateRequestV2Model);

        ApiResponse<Object> UpdateActionStatusV2WithHttpInfo(Guid uemTenantUuid, ActionStatusUpdateRequestV2Model actionStatusUpdateRequestV2Model);
    }
}
