using System;
using System.Threading;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V3.Events;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V3.Events
{
    /// <summary>
    /// The asynchronous operations of <see cref="DeviceActionEventV3Api"/>.
    /// </summary>
    public interface IDeviceActionEventV3ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        System.Threading.Tasks.Task ActionChangeEventAsync(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV3 deviceActionChangeEventRequestV3, System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<object>> ActionChangeEventWithHttpInfoAsync(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV3 deviceActionChangeEventRequestV3, System.Threading.CancellationToken cancellationToken = default(CancellationToken));
    }
}
