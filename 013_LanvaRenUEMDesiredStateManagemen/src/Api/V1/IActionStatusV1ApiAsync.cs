using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IActionStatusV1ApiAsync : IApiAccessor
    {
        /// <remarks>
        /// Updates status of actions
        /// </remarks>
        /// <param name="deviceUuid">Unique platform device identifier</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="userUuid">Unique user identifier (optional)</param>
        /// <param name="actionStatusRequestV1Model">List of action statuses to be updated (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task UpdateActionsStatusAsync(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), ActionStatusRequestV1Model actionStatusRequestV1Model = default(ActionStatusRequestV1Model), System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        /// <remarks>
        /// Updates status of actions
        /// </remarks>
        /// <param name="deviceUuid">Unique platform device identifier</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="userUuid">Unique user identifier (optional)</param>
        /// <param name="actionStatusRequestV1Model">List of action statuses to be updated (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (void)</returns>
        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> UpdateActionsStatusWithHttpInfoAsync(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), ActionStatusRequestV1Model actionStatusRequestV1Model = default(ActionStatusRequestV1Model), System.Threading.CancellationToken cancellationToken = default(CancellationToken));
    }
}
