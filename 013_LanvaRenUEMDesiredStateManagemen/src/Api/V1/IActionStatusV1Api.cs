using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// The synchronous operations of <see cref="ActionStatusV1Api"/>.
    /// </summary>
    public interface IActionStatusV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void UpdateActionsStatus(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), ActionStatusRequestV1Model actionStatusRequestV1Model = default(ActionStatusRequestV1Model));

        ApiResponse<object> UpdateActionsStatusWithHttpInfo(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), ActionStatusRequestV1Model actionStatusRequestV1Model = default(ActionStatusRequestV1Model));
    }
}
