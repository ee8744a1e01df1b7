/*
 * Declares V1 queries for entitled resource metadata, one addressed by channel and one by user and
 * device. Each returns ResourcesMetaDataResponseV1Model, either directly or wrapped in
 * Client.ApiResponse by the WithHttpInfo twin. Both share the same three optional string filters.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

    public interface IResourcesV1ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        /// <summary>
        /// type, source and overrideActionTarget all default to null. They are positional strings
        /// of the same type, so naming them at the call site avoids passing a value into the wrong
        /// filter.
        /// </summary>
        Task<ResourcesMetaDataResponseV1Model> GetChannelEntitledResourcesAsync(System.Guid channelUuid, System.Guid uemTenantUuid, string? type = default, string? source = default, string? overrideActionTarget = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<ResourcesMetaDataResponseV1Model>> GetChannelEntitledResourcesWithHttpInfoAsync(System.Guid channelUuid, System.Guid uemTenantUuid, string? type = default, string? source = default, string? overrideActionTarget = default, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the same filters as the channel form, but scopes the query by user, device and
        /// tenant Guids, in that order.
        /// </summary>
        Task<ResourcesMetaDataResponseV1Model> GetEntitledResourcesAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, string? type = default, string? source = default, string? overrideActionTarget = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<ResourcesMetaDataResponseV1Model>> GetEntitledResourcesWithHttpInfoAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, string? type = default, string? source = default, string? overrideActionTarget = default, System.Threading.CancellationToken cancellationToken = default);
    }
}
