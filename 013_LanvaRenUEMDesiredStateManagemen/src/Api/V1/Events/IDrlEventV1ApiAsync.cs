/*
 * Declares the V1 DeviceDesiredResources event call as a pair: a bare Task method, and a
 * WithHttpInfo variant that returns Client.ApiResponse<object>. Both take channel and tenant Guids
 * plus a DeviceDesiredResourcesRequest, which the nullable annotations mark as required.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.Events
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events;

    public interface IDrlEventV1ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        Task DeviceDesiredResourcesAsync(System.Guid channelUuid, System.Guid uemTenantUuid, DeviceDesiredResourcesRequest deviceDesiredResourcesRequest, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> DeviceDesiredResourcesWithHttpInfoAsync(System.Guid channelUuid, System.Guid uemTenantUuid, DeviceDesiredResourcesRequest deviceDesiredResourcesRequest, System.Threading.CancellationToken cancellationToken = default);
    }
}
