/*
 * Action operations keyed by user, device and tenant. The operations read actions, process action
 * requests singly or in bulk, update statuses, delete actions or overrides, query by criteria and
 * purge stale duplicates. Update and delete methods that report per-item outcomes return a
 * BulkResponse typed by the item they handled. Many of them take a DeviceStateEntity, which the
 * caller must load first.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Result;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public interface IActionService
    {
        /// <summary>
        /// The statuses filter which actions come back. target is optional and defaults to null, so
        /// it must come after the required cancellationToken.
        /// </summary>
        Task<List<ActionModel>> GetActionsAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid,
            IEnumerable<ActionStatus> statuses, CancellationToken cancellationToken, string target = null);

        /// <summary>
        /// Returns a BulkResponse over the status requests, so each request's outcome can be
        /// reported separately.
        /// </summary>
        Task<BulkResponse<ResourceActionStatusRequest>> UpdateActionStatusesAsync(DeviceStateEntity deviceState,
            IEnumerable<ResourceActionStatusRequest> resourceActionStatusRequests, CancellationToken cancellationToken);

        /// <summary>
        /// Takes the reprocess interval from the caller as a double instead of reading it itself.
        /// </summary>
        Task<List<ActionModel>> ProcessActionsAsync(ActionRequest actionRequest, double reprocessActionTimeInterval,
            CancellationToken cancellationToken);

        /// <summary>
        /// Bulk form of ProcessActionsAsync: several requests share one reprocess interval, and the
        /// returned actions come back as a single list.
        /// </summary>
        Task<List<ActionModel>> ProcessActionsBulkAsync(IEnumerable<ActionRequest> actionRequests, double reprocessActionTimeInterval, CancellationToken cancellationToken);

        /// <summary>
        /// deleteOnetimeOverrides controls whether one-time overrides are also deleted. The
        /// response is keyed per action or override delete item.
        /// </summary>
        Task<BulkResponse<ResourceActionOrOverrideDelete>> DeleteActionsAsync(
            ResourceActionOrOverrideDeleteRequest deleteRequest, bool deleteOnetimeOverrides, DeviceStateEntity deviceStateEntity,
            CancellationToken cancellationToken);

        /// <summary>
        /// Returns no value; callers learn of no outcome beyond completion or an exception.
        /// </summary>
        Task UpdateActionsAsync(IEnumerable<ResourceActionResult> actionResults,
            IEnumerable<DesiredResource> desiredResources, Guid deviceUuid, Guid userUuid, Guid tenantUuid,
            IDictionary<string, string> metaData, CancellationToken cancellationToken);

        /// <summary>
        /// Differs from UpdateActionStatusesAsync in the request type it takes, ActionStatusRequest
        /// instead of ResourceActionStatusRequest.
        /// </summary>
        Task<BulkResponse<ActionStatusRequest>> UpdateActionStatusAsync(
            DeviceStateEntity deviceState, IEnumerable<ActionStatusRequest> actionsStatus,
            CancellationToken cancellationToken);

        /// <summary>
        /// Scopes every query in the batch to the one tenantUuid supplied.
        /// </summary>
        Task<List<UnifiedActionModel>> QueryActionsByFilterCriteriaAsync(IEnumerable<ActionsQueryRequest> actionQueries,
            Guid tenantUuid, CancellationToken cancellationToken);

        /// <summary>
        /// The tenantUuid limits the update to that tenant, and the results come back per
        /// ActionStatusModel.
        /// </summary>
        Task<BulkResponse<ActionStatusModel>> UpdateActionsStatusV2Async(
            Guid tenantUuid,
            ActionStatusUpdateRequest request,
            DeviceStateEntity deviceState,
            CancellationToken cancellationToken);

        /// <summary>
        /// Selects actions by criteria in a BulkActionStatusUpdateRequest instead of naming them
        /// explicitly.
        /// </summary>
        Task<BulkResponse<ActionStatusModel>> UpdateActionsStatusV2ByCriteriaAsync(
          Guid tenantUuid,
          BulkActionStatusUpdateRequest request,
          DeviceStateEntity deviceState,
          CancellationToken cancellationToken);

        /// <summary>
        /// Purge duplicate stale action from action store
        /// </summary>
        /// <param name="queryFilterAttributes"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task PurgeDuplicateStaleActionsAsync(
            IEnumerable<QueryFilterAttributeModel> queryFilterAttributes,
            CancellationToken cancellationToken);
    }
}
