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
    public interface IActionsV1ApiAsync : IApiAccessor
    {
        /// <remarks>
        /// Actions to be executed might be specified by action category or resource type.
        /// </remarks>
        /// <param name="deviceUuid">Unique platform device identifier</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="userUuid">Unique user identifier (optional)</param>
        /// <param name="actionCategory">Specifies which actions are included in the operation. Possible values are &#x60;all&#x60;,&#x60;install&#x60; and &#x60;remove&#x60;. (optional, default to install)</param>
        /// <param name="resourceType">Specifies the resource type of actions to be checked. If no resource type is specified, all action types are considered. (optional)</param>
        /// <param name="includeEntitledResources">Specifies whether entitled resources are to be included in response when entire device entitlements are evaluated. (optional, default to false)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ActionResponseV1Model</returns>
        System.Threading.Tasks.Task<ActionResponseV1Model> GetActionsAsync(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string actionCategory = default(string), string resourceType = default(string), bool? includeEntitledResources = default(bool?), System.Threading.CancellationToken cancellationToken = default(CancellationToken));

        /// <remarks>
        /// Actions to be executed might be specified by action category or resource type.
        /// </remarks>
        /// <param name="deviceUuid">Unique platform device identifier</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in UEM realm database where operation is to be performed</param>
        /// <param name="userUuid">Unique user identifier (optional)</param>
        /// <param name="actionCategory">Specifies which actions are included in the operation. Possible values are &#x60;all&#x60;,&#x60;install&#x60; and &#x60;remove&#x60;. (optional, default to install)</param>
        /// <param name="resourceType">Specifies the resource type of actions to be checked. If no resource type is specified, all action types are considered. (optional)</param>
        /// <param name="includeEntitledResources">Specifies whether entitled resources are to be included in response when entire device entitlements are evaluated. (optional, default to false)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (ActionResponseV1Model)</returns>
        System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<ActionResponseV1Model>> GetActionsWithHttpInfoAsync(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string actionCategory = default(string), string resourceType = default(string), bool? includeEntitledResources = default(bool?), System.Threading.CancellationToken cancellationToken = default(CancellationToken));
    }
}
