using System;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IBlockUnblockActionsV1ApiAsync : IApiAccessor
    {
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="resourceBlockV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task BlockResourceActionsAsync(Guid uemTenantUuid, ResourceBlockV1Request resourceBlockV1Request, System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="resourceBlockV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (void)</returns>
        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> BlockResourceActionsWithHttpInfoAsync(Guid uemTenantUuid, ResourceBlockV1Request resourceBlockV1Request, System.Threading.CancellationToken cancellationToken = default(CancellationToken));
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="resourceQueryV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ResourceQueryV1Response</returns>
        System.Threading.Tasks.Task<ResourceQueryV1Response> GetBlockedResourcesAsync(Guid uemTenantUuid, ResourceQueryV1Request resourceQueryV1Request, System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="resourceQueryV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (ResourceQueryV1Response)</returns>
        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<ResourceQueryV1Response>> GetBlockedResourcesWithHttpInfoAsync(Guid uemTenantUuid, ResourceQueryV1Request resourceQueryV1Request, System.Threading.CancellationToken cancellationToken = default(CancellationToken));
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="resourceUnblockV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task UnblockResourceActionsAsync(Guid uemTenantUuid, ResourceUnblockV1Request resourceUnblockV1Request, System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="resourceUnblockV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (void)</returns>
        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> UnblockResourceActionsWithHttpInfoAsync(Guid uemTenantUuid, ResourceUnblockV1Request resourceUnblockV1Request, System.Threading.CancellationToken cancellationToken = default(CancellationToken));
    }
}
