using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// The synchronous operations of <see cref="AdminActionV1Api"/>.
    /// </summary>
    public interface IAdminActionV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void SaveAdminActions(Guid uemTenantUuid, AdminActionsRequestV1Model adminActionsRequestV1Model = null);

        Client.ApiResponse<Object> SaveAdminActionsWithHttpInfo(Guid uemTenantUuid, AdminActionsRequestV1Model adminActionsRequestV1Model = null);
    }
}
