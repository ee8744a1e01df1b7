using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// The synchronous operations of <see cref="OverrideSyncV1Api"/>.
    /// </summary>
    public interface IOverrideSyncV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        OverrideSyncResponse PostOverrideSync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, OverrideSyncRequest overrideSyncRequest);

        ApiResponse<OverrideSyncResponse> PostOverrideSyncWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, OverrideSyncRequest overrideSyncRequest);
    }
}
