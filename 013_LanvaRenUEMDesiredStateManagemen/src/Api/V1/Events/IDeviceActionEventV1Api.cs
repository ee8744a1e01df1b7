using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.Events;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.Events
{
    /// <summary>
    /// The synchronous operations of <see cref="DeviceActionEventV1Api"/>.
    /// </summary>
    public interface IDeviceActionEventV1Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void ActionChangeEvent(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequest deviceActionChangeEventRequest);

        Client.ApiResponse<Object> ActionChangeEventWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequest deviceActionChangeEventRequest);
    }
}
