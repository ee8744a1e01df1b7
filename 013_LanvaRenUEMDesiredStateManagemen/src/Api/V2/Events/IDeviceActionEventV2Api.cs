using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.Events;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2.Events
{
    /// <summary>
    /// The synchronous operations of <see cref="DeviceActionEventV2Api"/>.
    /// </summary>
    public interface IDeviceActionEventV2Api : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        void ActionChangeEvent(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV2 deviceActionChangeEventRequestV2);

        LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<object> ActionChangeEventWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV2 deviceActionChangeEventRequestV2);
    }
}
