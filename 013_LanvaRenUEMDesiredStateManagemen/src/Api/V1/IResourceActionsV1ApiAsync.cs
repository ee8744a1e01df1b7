/*
 * Declares three device-scoped resource-action calls (delete, get and post status), each in a
 * plain form and a WithHttpInfo form that returns Client.ApiResponse. Every call is keyed by user,
 * device and tenant Guids, in that order. Only the get pair returns data, as
 * DeviceResourcesActionResponseV1Model; the delete and status pairs return a bare Task or
 * ApiResponse<object>.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

    public interface IResourceActionsV1ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        /// <summary>
        /// Both optional arguments default to null. deleteOnetimeOverrides is a bool?, so null is a
        /// separate value from false. The delete list is a nullable List, so omitting it passes
        /// null rather than an empty list.
        /// </summary>
        Task DeleteDeviceActionsForResourcesAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, bool? deleteOnetimeOverrides = default, System.Collections.Generic.List<ResourceActionDeleteRequestV1Model>? resourceActionDeleteRequestV1Model = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> DeleteDeviceActionsForResourcesWithHttpInfoAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, bool? deleteOnetimeOverrides = default, System.Collections.Generic.List<ResourceActionDeleteRequestV1Model>? resourceActionDeleteRequestV1Model = default, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// status and target are optional nullable strings; leaving them out passes null, not an
        /// empty string.
        /// </summary>
        Task<DeviceResourcesActionResponseV1Model> GetDeviceActionsForResourcesAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, string? status = default, string? target = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<DeviceResourcesActionResponseV1Model>> GetDeviceActionsForResourcesWithHttpInfoAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, string? status = default, string? target = default, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Here the status model is optional and defaults to null, unlike the required request
        /// models of the global override and event calls.
        /// </summary>
        Task PostActionsStatusAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, ResourceActionStatusRequestV1Model? resourceActionStatusRequestV1Model = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> PostActionsStatusWithHttpInfoAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, ResourceActionStatusRequestV1Model? resourceActionStatusRequestV1Model = default, System.Threading.CancellationToken cancellationToken = default);
    }
}
