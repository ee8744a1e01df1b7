/*
 * Declares a query for the desired resource list of one user and device in a tenant. It returns
 * DesiredResourceListResponseV2Model directly, or wrapped in Client.ApiResponse from the
 * WithHttpInfo form. The DesiredResourceListV2Request argument is required and has no default.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

    public interface IDesiredResourceListV2ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        Task<DesiredResourceListResponseV2Model> GetDesiredResourceListAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, DesiredResourceListV2Request desiredResourceListV2Request, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<DesiredResourceListResponseV2Model>> GetDesiredResourceListWithHttpInfoAsync(System.Guid userUuid, System.Guid deviceUuid, System.Guid uemTenantUuid, DesiredResourceListV2Request desiredResourceListV2Request, System.Threading.CancellationToken cancellationToken = default);
    }
}
