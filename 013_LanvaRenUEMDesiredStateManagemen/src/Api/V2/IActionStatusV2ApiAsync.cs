/*
 * Declares a tenant-level action-status update. UpdateActionStatusV2Async returns a bare Task, and
 * the WithHttpInfo form returns Client.ApiResponse<object>. The update model is required, and no
 * user or device Guid is passed separately.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

    public interface IActionStatusV2ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        Task UpdateActionStatusV2Async(System.Guid uemTenantUuid, ActionStatusUpdateRequestV2Model actionStatusUpdateRequestV2Model, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> UpdateActionStatusV2WithHttpInfoAsync(System.Guid uemTenantUuid, ActionStatusUpdateRequestV2Model actionStatusUpdateRequestV2Model, System.Threading.CancellationToken cancellationToken = default);
    }
}
