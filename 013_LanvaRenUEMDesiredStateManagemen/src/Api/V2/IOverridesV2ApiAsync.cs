/*
 * Declares the V2 override operations: three tenant-wide bulk calls (bulk delete, bulk override
 * and delete by source), a per-device override call and a per-device query. Every operation comes
 * as a pair, a plain async method and a WithHttpInfo twin that returns Client.ApiResponse. Only
 * the query returns data, as FetchOverridesResponseV2Model; the others yield a bare Task or
 * ApiResponse<object>.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

    public interface IOverridesV2ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        /// <summary>
        /// Tenant-wide: takes only uemTenantUuid and a required bulk-delete model, with no user or
        /// device Guid.
        /// </summary>
        Task BulkDeleteResourceOverridesAsync(System.Guid uemTenantUuid, BulkDeleteResourceOverridesRequestV2Model bulkDeleteResourceOverridesRequestV2Model, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> BulkDeleteResourceOverridesWithHttpInfoAsync(System.Guid uemTenantUuid, BulkDeleteResourceOverridesRequestV2Model bulkDeleteResourceOverridesRequestV2Model, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes BulkResourceOverridesRequestV2Model, a different type from the bulk-delete model,
        /// so neither model can be passed to the other method.
        /// </summary>
        Task BulkOverrideResourcesAsync(System.Guid uemTenantUuid, BulkResourceOverridesRequestV2Model bulkResourceOverridesRequestV2Model, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> BulkOverrideResourcesWithHttpInfoAsync(System.Guid uemTenantUuid, BulkResourceOverridesRequestV2Model bulkResourceOverridesRequestV2Model, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Also tenant-wide. Apart from the tenant Guid and the token, the required
        /// DeleteOverridesBySourceRequestV2Model is the only input.
        /// </summary>
        Task DeleteOverridesBySourceAsync(System.Guid uemTenantUuid, DeleteOverridesBySourceRequestV2Model deleteOverridesBySourceRequestV2Model, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> DeleteOverridesBySourceWithHttpInfoAsync(System.Guid uemTenantUuid, DeleteOverridesBySourceRequestV2Model deleteOverridesBySourceRequestV2Model, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Per-device form: user, device and tenant Guids in that order, then a required
        /// ResourceOverridesV2Request.
        /// </summary>
        Task OverrideResourcesAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, ResourceOverridesV2Request resourceOverridesV2Request, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> OverrideResourcesWithHttpInfoAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, ResourceOverridesV2Request resourceOverridesV2Request, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// The filter model defaults to null, written as = null rather than = default. For a
        /// nullable reference type both give null, so callers may omit it.
        /// </summary>
        Task<FetchOverridesResponseV2Model> QueryOverridesAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, FetchOverridesRequestV2Model? fetchOverridesRequestV2Model = null, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<FetchOverridesResponseV2Model>> QueryOverridesWithHttpInfoAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, FetchOverridesRequestV2Model? fetchOverridesRequestV2Model = null, System.Threading.CancellationToken cancellationToken = default);
    }
}
