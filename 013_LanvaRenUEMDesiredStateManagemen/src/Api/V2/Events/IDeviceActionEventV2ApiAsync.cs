/*
 * Declares the V2 device action-change event call, as a Task method and a WithHttpInfo method that
 * returns Client.ApiResponse<object>. The method names match the V1 interface; only the namespace
 * and the DeviceActionChangeEventRequestV2 body type differ.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2.Events
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.Events;

    public interface IDeviceActionEventV2ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        Task ActionChangeEventAsync(System.Guid channelUuid, System.Guid uemTenantUuid, DeviceActionChangeEventRequestV2 deviceActionChangeEventRequestV2, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> ActionChangeEventWithHttpInfoAsync(System.Guid channelUuid, System.Guid uemTenantUuid, DeviceActionChangeEventRequestV2 deviceActionChangeEventRequestV2, System.Threading.CancellationToken cancellationToken = default);
    }
}
