/*
 * Declares a pending-actions lookup for one user, device and tenant, returning
 * PendingActionResponseV2Model directly or wrapped in Client.ApiResponse by the WithHttpInfo form.
 * The PendingActionsV2Request argument is required and has no default.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

    public interface IPendingActionsV2ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        Task<PendingActionResponseV2Model> GetPendingActionsAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, PendingActionsV2Request pendingActionsV2Request, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<PendingActionResponseV2Model>> GetPendingActionsWithHttpInfoAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, PendingActionsV2Request pendingActionsV2Request, System.Threading.CancellationToken cancellationToken = default);
    }
}
