/*
 * Declares create and delete calls for global overrides. Each has a bare Task form and a
 * WithHttpInfo form that wraps the outcome in Client.ApiResponse<object>. Creation takes a tenant
 * Guid and a required request model; deletion takes no model.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.GlobalOverride
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.GlobalOverride;

    public interface IGlobalOverridesV1ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        Task CreateGlobalOverrideAsync(System.Guid uemTenantUuid, GlobalOverrideRequestModel globalOverrideRequestModel, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> CreateGlobalOverrideWithHttpInfoAsync(System.Guid uemTenantUuid, GlobalOverrideRequestModel globalOverrideRequestModel, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike the create call, the tenant Guid is followed by resourceUuid rather than a model.
        /// Both are Guids, so keep this order when calling.
        /// </summary>
        Task DeleteGlobalOverrideAsync(System.Guid uemTenantUuid, System.Guid resourceUuid, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> DeleteGlobalOverrideWithHttpInfoAsync(System.Guid uemTenantUuid, System.Guid resourceUuid, System.Threading.CancellationToken cancellationToken = default);
    }
}
