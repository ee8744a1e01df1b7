/*
 * Declares V2 resource metadata queries by channel and by user and device. Each returns
 * ResourcesMetaDataResponseV2Model, directly or wrapped in Client.ApiResponse through the
 * WithHttpInfo twin. Both take the same optional trio, resourceTypes, overrideActionTarget and
 * isOfflineCheckin, all defaulting to null.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

    public interface IResourcesV2ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        /// <summary>
        /// The channel Guid replaces the user and device Guids; the optional filters match
        /// GetResourcesAsync in name, type and order.
        /// </summary>
        Task<ResourcesMetaDataResponseV2Model> GetChannelResourcesAsync(System.Guid channelUuid, System.Guid uemTenantUuid, string? resourceTypes = default, string? overrideActionTarget = default, bool? isOfflineCheckin = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<ResourcesMetaDataResponseV2Model>> GetChannelResourcesWithHttpInfoAsync(System.Guid channelUuid, System.Guid uemTenantUuid, string? resourceTypes = default, string? overrideActionTarget = default, bool? isOfflineCheckin = default, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// isOfflineCheckin is a bool?, so leaving it out passes null, which is a distinct value
        /// from false.
        /// </summary>
        Task<ResourcesMetaDataResponseV2Model> GetResourcesAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, string? resourceTypes = default, string? overrideActionTarget = default, bool? isOfflineCheckin = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<ResourcesMetaDataResponseV2Model>> GetResourcesWithHttpInfoAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, string? resourceTypes = default, string? overrideActionTarget = default, bool? isOfflineCheckin = default, System.Threading.CancellationToken cancellationToken = default);
    }
}
