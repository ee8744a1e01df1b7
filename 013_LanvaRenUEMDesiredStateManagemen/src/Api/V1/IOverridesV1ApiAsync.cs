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
    public interface IOverridesV1ApiAsync : IApiAccessor
    {
        #region Asynchronous Operations
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="deleteMatchingOverridesRequestV1Model"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task DeleteMatchingOverridesAsync(Guid uemTenantUuid, DeleteMatchingOverridesRequestV1Model deleteMatchingOverridesRequestV1Model = default(DeleteMatchingOverridesRequestV1Model), System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="deleteMatchingOverridesRequestV1Model"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (void)</returns>
        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> DeleteMatchingOverridesWithHttpInfoAsync(Guid uemTenantUuid, DeleteMatchingOverridesRequestV1Model deleteMatchingOverridesRequestV1Model = default(DeleteMatchingOverridesRequestV1Model), System.Threading.CancellationToken cancellationToken = default(CancellationToken));
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="deleteOverridesRequestV1Model"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task DeleteOverridesAsync(Guid uemTenantUuid, List<DeleteOverridesRequestV1Model> deleteOverridesRequestV1Model = default(List<DeleteOverridesRequestV1Model>), System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="deleteOverridesRequestV1Model"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (void)</returns>
        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> DeleteOverridesWithHttpInfoAsync(Guid uemTenantUuid, List<DeleteOverridesRequestV1Model> deleteOverridesRequestV1Model = default(List<DeleteOverridesRequestV1Model>), System.Threading.CancellationToken cancellationToken = default(CancellationToken));
        /// <param name="userUuid">Unique user identifier</param>
        /// <param name="deviceUuid">Unique platform device identifier</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="resourceOverridesV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task OverrideResourcesAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV1Request resourceOverridesV1Request = default(ResourceOverridesV1Request), System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        /// <param name="userUuid">Unique user identifier</param>
        /// <param name="deviceUuid">Unique platform device identifier</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="resourceOverridesV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (void)</returns>
        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> OverrideResourcesWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV1Request resourceOverridesV1Request = default(ResourceOverridesV1Request), System.Threading.CancellationToken cancellationToken = default(CancellationToken));
        #endregion Asynchronous Operations
    }
}
