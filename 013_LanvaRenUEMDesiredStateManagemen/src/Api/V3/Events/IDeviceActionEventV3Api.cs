using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V3.Events;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V3.Events
{
    /// <summary>
    /// The synchronous operations of <see cref="DeviceActionEventV3Api"/>.
    /// </summary>
    public interface IDeviceActionEventV3Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void ActionChangeEvent(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV3 deviceActionChangeEventRequestV3);

        LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<object> ActionChangeEventWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV3 deviceActionChangeEventRequestV3);
    }
}
