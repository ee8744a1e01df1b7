using System;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IOverrideSyncV1ApiAsync : IApiAccessor
    {
        /// <param name="userUuid">Unique user identifier</param>
        /// <param name="deviceUuid">Unique platform device identifier</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="overrideSyncRequest"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of OverrideSyncResponse</returns>
        System.Threading.Tasks.Task<OverrideSyncResponse> PostOverrideSyncAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, OverrideSyncRequest overrideSyncRequest, System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        /// <param name="userUuid">Unique user identifier</param>
        /// <param name="deviceUuid">Unique platform device identifier</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="overrideSyncRequest"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (OverrideSyncResponse)</returns>
        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<OverrideSyncResponse>> PostOverrideSyncWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, OverrideSyncRequest overrideSyncRequest, System.Threading.CancellationToken cancellationToken = default(CancellationToken));
    }
}
