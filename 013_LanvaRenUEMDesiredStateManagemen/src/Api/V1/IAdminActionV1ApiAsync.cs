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
    public interface IAdminActionV1ApiAsync : IApiAccessor
    {
        #region Asynchronous Operations
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="adminActionsRequestV1Model">List of admin action statuses to be saved (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task SaveAdminActionsAsync(Guid uemTenantUuid, AdminActionsRequestV1Model adminActionsRequestV1Model = default(AdminActionsRequestV1Model), System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="adminActionsRequestV1Model">List of admin action statuses to be saved (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (void)</returns>
        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> SaveAdminActionsWithHttpInfoAsync(Guid uemTenantUuid, AdminActionsRequestV1Model adminActionsRequestV1Model = default(AdminActionsRequestV1Model), System.Threading.CancellationToken cancellationToken = default(CancellationToken));
        #endregion Asynchronous Operations
    }
}
