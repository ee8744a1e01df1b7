/*
 * Declares V3 resource metadata queries by channel and by user and device. They return
 * ResourcesMetaDataResponseV3Model directly, or inside Client.ApiResponse from the WithHttpInfo
 * forms. The parameters mirror the V2 resources interface exactly; the method names carry a V3
 * suffix.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V3
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

    /// <summary>
    /// The V3 response model resolves through the Model.V2 namespace import, and no Model.V3
    /// namespace is imported, so moving that model means updating this using directive.
    /// </summary>
    public interface IResourcesV3ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        /// <summary>
        /// The optional filters default to null; a null isOfflineCheckin is not the same value as
        /// false.
        /// </summary>
        Task<ResourcesMetaDataResponseV3Model> GetChannelResourcesV3Async(System.Guid channelUuid, System.Guid uemTenantUuid, string? resourceTypes = default, string? overrideActionTarget = default, bool? isOfflineCheckin = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<ResourcesMetaDataResponseV3Model>> GetChannelResourcesV3WithHttpInfoAsync(System.Guid channelUuid, System.Guid uemTenantUuid, string? resourceTypes = default, string? overrideActionTarget = default, bool? isOfflineCheckin = default, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the same optional filters as the channel form, scoped by user, device and tenant
        /// Guids in that order.
        /// </summary>
        Task<ResourcesMetaDataResponseV3Model> GetResourcesV3Async(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, string? resourceTypes = default, string? overrideActionTarget = default, bool? isOfflineCheckin = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<ResourcesMetaDataResponseV3Model>> GetResourcesV3WithHttpInfoAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, string? resourceTypes = default, string? overrideActionTarget = default, bool? isOfflineCheckin = default, System.Threading.CancellationToken cancellationToken = default);
    }
}
