/*
 * Declares one device action-change event call in two forms: a Task-only method, and a
 * WithHttpInfo method whose result is wrapped in Client.ApiResponse<object>. Both take a channel
 * Guid, a tenant Guid and a non-null V1 request model.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.Events
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events;

    public interface IDeviceActionEventV1ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        /// <summary>
        /// channelUuid comes before uemTenantUuid. Both are Guid, so the compiler will not catch a
        /// swapped pair.
        /// </summary>
        Task ActionChangeEventAsync(System.Guid channelUuid, System.Guid uemTenantUuid, DeviceActionChangeEventRequest deviceActionChangeEventRequest, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> ActionChangeEventWithHttpInfoAsync(System.Guid channelUuid, System.Guid uemTenantUuid, DeviceActionChangeEventRequest deviceActionChangeEventRequest, System.Threading.CancellationToken cancellationToken = default);
    }
}
