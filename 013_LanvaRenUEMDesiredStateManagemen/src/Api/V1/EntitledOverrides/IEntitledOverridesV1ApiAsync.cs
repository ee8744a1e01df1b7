/*
 * Declares the asynchronous contract for two entitled-override operations. Each comes as a pair:
 * one method returns a bare Task, and its WithHttpInfo twin returns Client.ApiResponse<object>.
 * Both members of a pair take the same arguments in the same order. Nullable annotations are on,
 * so the unmarked model parameters are declared non-null.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.EntitledOverrides
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.EntitledOverrides;

    /// <summary>
    /// Implementers must also supply the members inherited from Client.IApiAccessor alongside the
    /// calls declared here.
    /// </summary>
    public interface IEntitledOverridesV1ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        /// <summary>
        /// uemTenantUuid comes first and the request model second. The token defaults to none, so a
        /// caller that omits it cannot cancel the call.
        /// </summary>
        Task BulkDeleteEntitledOverridesAsync(System.Guid uemTenantUuid, BulkDeleteEntitledOverridesRequestModel bulkDeleteEntitledOverridesRequestModel, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> BulkDeleteEntitledOverridesWithHttpInfoAsync(System.Guid uemTenantUuid, BulkDeleteEntitledOverridesRequestModel bulkDeleteEntitledOverridesRequestModel, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes three Guids in the order user, device, tenant. All three are the same type, so a
        /// swapped order still compiles; keep the order exactly when calling.
        /// </summary>
        Task EntitledOverrideResourcesAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, EntitledOverridesRequest entitledOverridesRequest, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> EntitledOverrideResourcesWithHttpInfoAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, EntitledOverridesRequest entitledOverridesRequest, System.Threading.CancellationToken cancellationToken = default);
    }
}
