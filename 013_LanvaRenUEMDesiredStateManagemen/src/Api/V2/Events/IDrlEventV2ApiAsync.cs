/*
 * Declares the V2 DeviceDesiredResources event call as a pair: a bare Task, and a WithHttpInfo
 * form that returns Client.ApiResponse<object>. It takes channel and tenant Guids plus a required
 * DeviceDesiredResourcesRequestV2; otherwise the signatures mirror the V1 Drl interface.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2.Events
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.Events;

    public interface IDrlEventV2ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        Task DeviceDesiredResourcesAsync(System.Guid channelUuid, System.Guid uemTenantUuid, DeviceDesiredResourcesRequestV2 deviceDesiredResourcesRequestV2, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> DeviceDesiredResourcesWithHttpInfoAsync(System.Guid channelUuid, System.Guid uemTenantUuid, DeviceDesiredResourcesRequestV2 deviceDesiredResourcesRequestV2, System.Threading.CancellationToken cancellationToken = default);
    }
}
