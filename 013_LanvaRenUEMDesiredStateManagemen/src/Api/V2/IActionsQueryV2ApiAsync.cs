/*
 * Declares a tenant-scoped actions query that sends an ActionsQueryV2Request and yields
 * ActionsQueryBulkResponseV2Model. The WithHttpInfo form returns that model wrapped in
 * Client.ApiResponse. The request argument is non-nullable and has no default.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

    public interface IActionsQueryV2ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        Task<ActionsQueryBulkResponseV2Model> ActionsQueryV2Async(System.Guid uemTenantUuid, ActionsQueryV2Request actionsQueryV2Request, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<ActionsQueryBulkResponseV2Model>> ActionsQueryV2WithHttpInfoAsync(System.Guid uemTenantUuid, ActionsQueryV2Request actionsQueryV2Request, System.Threading.CancellationToken cancellationToken = default);
    }
}
