/*
 * Declares a single full-state event post for a tenant, as a Task-returning call and a
 * WithHttpInfo call that returns Client.ApiResponse<object>. The request model is non-nullable and
 * has no default, so every caller must pass one.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.Events
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events;

    public interface IFullStateEventV1ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        Task PostFullStateEventAsync(System.Guid uemTenantUuid, FullStateEventRequestV1Model fullStateEventRequestV1Model, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> PostFullStateEventWithHttpInfoAsync(System.Guid uemTenantUuid, FullStateEventRequestV1Model fullStateEventRequestV1Model, System.Threading.CancellationToken cancellationToken = default);
    }
}
