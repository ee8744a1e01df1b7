/*
 * Declares a tenant-level save of admin actions, as a Task method and a WithHttpInfo method that
 * returns Client.ApiResponse<object>. The AdminActionsRequestV2Model argument is nullable and
 * defaults to null, so a call may omit it.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

    public interface IAdminActionV2ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        Task SaveAdminActionsV2Async(System.Guid uemTenantUuid, AdminActionsRequestV2Model? adminActionsRequestV2Model = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<object>> SaveAdminActionsV2WithHttpInfoAsync(System.Guid uemTenantUuid, AdminActionsRequestV2Model? adminActionsRequestV2Model = default, System.Threading.CancellationToken cancellationToken = default);
    }
}
