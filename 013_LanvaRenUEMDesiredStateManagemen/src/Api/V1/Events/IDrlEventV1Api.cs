using System;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.Events
{
    /// <summary>
    /// The synchronous operations of <see cref="DrlEventV1Api"/>.
    /// </summary>
    public interface IDrlEventV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void DeviceDesiredResources(Guid channelUuid, Guid uemTenantUuid, Model.V1.Events.DeviceDesiredResourcesRequest deviceDesiredResourcesRequest);

        Client.ApiResponse<Object> DeviceDesiredResourcesWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, Model.V1.Events.DeviceDesiredResourcesRequest deviceDesiredResourcesRequest);
    }
}
