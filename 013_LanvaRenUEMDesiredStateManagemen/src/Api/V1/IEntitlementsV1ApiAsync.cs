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
    public interface IEntitlementsV1ApiAsync : IApiAccessor
    {
        /// <remarks>
        /// Evaluates channel resource entitlements
        /// </remarks>
        /// <param name="channelUuid">Unique channel identifier</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="type">Type of information to be included in entitlements (optional)</param>
        /// <param name="deviceStateRequestV1Model">Device state information to be used while performing the attribute checks (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of EntitlementsResponseV1Model</returns>
        System.Threading.Tasks.Task<EntitlementsResponseV1Model> GetChannelEntitlementsAsync(Guid channelUuid, Guid uemTenantUuid, string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model), System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        /// <remarks>
        /// Evaluates channel resource entitlements
        /// </remarks>
        /// <param name="channelUuid">Unique channel identifier</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="type">Type of information to be included in entitlements (optional)</param>
        /// <param name="deviceStateRequestV1Model">Device state information to be used while performing the attribute checks (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (EntitlementsResponseV1Model)</returns>
        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<EntitlementsResponseV1Model>> GetChannelEntitlementsWithHttpInfoAsync(Guid channelUuid, Guid uemTenantUuid, string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model), System.Threading.CancellationToken cancellationToken = default(CancellationToken));
        /// <remarks>
        /// Evaluates device resource entitlements
        /// </remarks>
        /// <param name="deviceUuid">Unique platform device identifier</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="userUuid">Unique user identifier (optional)</param>
        /// <param name="type">Type of information to be included in entitlements (optional)</param>
        /// <param name="deviceStateRequestV1Model">Device state information to be used while performing the attribute checks (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of EntitlementsResponseV1Model</returns>
        System.Threading.Tasks.Task<EntitlementsResponseV1Model> GetEntitlementsAsync(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model), System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        /// <remarks>
        /// Evaluates device resource entitlements
        /// </remarks>
        /// <param name="deviceUuid">Unique platform device identifier</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="userUuid">Unique user identifier (optional)</param>
        /// <param name="type">Type of information to be included in entitlements (optional)</param>
        /// <param name="deviceStateRequestV1Model">Device state information to be used while performing the attribute checks (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (EntitlementsResponseV1Model)</returns>
        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<EntitlementsResponseV1Model>> GetEntitlementsWithHttpInfoAsync(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model), System.Threading.CancellationToken cancellationToken = default(CancellationToken));
    }
}
