using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;

namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    public interface IActionRepository
    {
        /// <summary>
        /// To save the list of action into action table in dsm.
        /// </summary>
        /// <param name="entities"> List of action entity</param>
        /// <param name="cancellationToken"> For cancelling the asynchronous operation</param>
        /// <returns>Boolean indicating the status of database save operation</returns>
        Task<bool> SaveAsync(IEnumerable<ActionEntity> entities, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve the desired action entities for a given predicate query.
        /// </summary>
        /// <param name="query">For filtering.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>List of Action</returns>
        Task<List<ActionEntity>> LoadAllAsync(Expression<Func<ActionEntity, bool>> query, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve the desired action entities for list of device UUIDs.
        /// </summary>
        /// <param name="actionFilterAttributes">list of device uuids from the incoming request.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>List of Action</returns>
        Task<List<ActionEntity>> LoadAllAsync(IEnumerable<QueryFilterAttributeModel> actionFilterAttributes, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve the desired action entities for list of device UUIDs and resource UUIDs.
        /// </summary>
        /// <param name="actionFilterAttributes">list of device uuids from the incoming request.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>List of Action</returns>
        Task<List<ActionEntity>> LoadAllAsync
            (IEnumerable<QueryFilterWithResourceAttributeModel> actionFilterAttributes, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve the desired action entities for the given device UUIDs
        /// </summary>
        /// <param name="deviceUuids">list of device uuids from the incoming request.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation.</param>
        /// <returns>A list of action(s)</returns>
        Task<List<ActionEntity>> LoadAllActionsAsync(IEnumerable<Guid> deviceUuids, CancellationToken cancellationToken);

        /// <summary>
        /// To check if there are any existing actions for the given action type and matching metadata.
        /// </summary>
        /// <param name="actionType">Action Type.</param>
        /// <param name="metaData">Meta data, can be Application, Profile, Shell Delivery resource.</param>
        /// <param name="deviceUuids">Device UUIDs to filter the actions for.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation.</param>
        /// <returns>A list of action(s)</returns>
        Task<List<ActionEntity>> LoadAllActionsAsync(string actionType, string metaData, IEnumerable<Guid> deviceUuids, CancellationToken cancellationToken);

        Task<List<ActionEntity>> LoadAllActionsAsync(int retentionPeriodInDays, int retentionPeriodInDaysForFailedOrProcessedActions, int batchSize, CancellationToken cancellationToken);
        Task<int> PurgeDuplicateStaleActionsAsync(IEnumerable<QueryFilterAttributeModel> queryFilterAttributes, CancellationToken cancellationToken);

        Task<bool> UpdateAsync(IEnumerable<ActionEntity> entities, CancellationToken cancellationToken);

        Task<bool> RemoveAllActionsAsync(IEnumerable<long> actionsList, CancellationToken cancellationToken);

        Task<bool> DeleteAsync(Expression<Func<ActionEntity, bool>> query, CancellationToken cancellationToken);

        Task<bool> DeleteAsync(IEnumerable<ActionEntity> entities, CancellationToken cancellationToken);

        Task<bool> UpdateActionAsync(IEnumerable<ActionEntity> entities, CancellationToken cancellationToken);

        Task<bool> UpdateActionStatusAsync(IEnumerable<ActionEntity> entities, CancellationToken cancellationToken);

        /// <summary>
        /// Performs batch update of both action and action status records.
        /// </summary>
        /// <param name="actionsToBeUpdated">Collection of action entities to be updated.</param>
        /// <param name="actionStatusesToBeUpdated">Collection of action status entities to be updated.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation.</param>
        /// <returns>A boolean indicating the success or failure of the bulk update operation.</returns>
        Task<bool> UpdateActionAndActionStatusAsync(IEnumerable<ActionEntity> actionsToBeUpdated, IEnumerable<Entity.ActionStatusEntity> actionStatusesToBeUpdated, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve the desired action entities for the given Workspace Onboarding request context which is set to Onboarded(2).
        /// </summary>
        /// <param name="actionQueries">Action Query Context.</param>
        /// <param name="tenantUuid">For filtering model against tenant (optional).</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>List of Action</returns>
        Task<List<UnifiedActionEntity>> QueryActionsByFilterCriteriaAsync(IEnumerable<ActionsQueryRequest> actionQueries, Guid tenantUuid, CancellationToken cancellationToken);


        /// <summary>
        /// Update the status of actions(s) knowing var jsonStatus .net type that will persist in the uem_dsm.action_status  document database.
        /// Most of the time, the caller will create an assignmentsStatusModel as a jsonStatus parameter.
        /// </summary>
        /// <returns>The list of actions that have been updated and the list of admin actions that have been updated</returns>
        Task<(List<ActionStatusUpdateResult> ActionStatusUpdateResults,
            List<Entity.AdminActions.AdminActionUpdateStatusResult> AdminActionsUpdateStatusResults)> UpdateActionsStatusV2Async(
                Guid tenantUuid, ActionStatusUpdateRequest request,
                CancellationToken cancellationToken);

        /// <summary>
        /// Bulk update of the status of actions(s) knowing var jsonStatus .net type that will persist in the uem_dsm.action_status  document database.
        /// Most of the time, the caller will create an assignmentsStatusModel as a jsonStatus parameter.
        /// It will use caching to reuse the ActionEntity it got and for each Action in request, it will try to get it from the cache first,
        /// and if not found(due to pagination), it will execute the db call to fetch ActionEntity from dsm.action query.
        /// </summary>
        Task<List<ActionStatusUpdateResult>> UpdateActionsStatusV2ByCriteriaAsync(Guid tenantUuid,
            BulkActionStatusUpdateRequest request,
            CancellationToken cancellationToken);
    }
}
