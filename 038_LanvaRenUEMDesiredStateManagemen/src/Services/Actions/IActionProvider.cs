using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    /// <summary>
    /// Interface to handle actions on Desired State Management.
    /// </summary>
    public interface IActionProvider
    {
        /// <summary>
        /// Gets all the actions using the and clause for the devicestate filter attribute model.
        /// Resource Target and Version are both excluded from the Query Filter Attributes.
        /// </summary>
        /// <param name="actionFilterAttributes">It can have multiple filters with userUuid, DeviceUuid, TenantUuid </param>
        /// <param name="cancellationToken">Cancelation token passed by the calling method</param>
        /// <returns>Returns the action collection retrieved on the filter based on the provided filter model</returns>
        Task<List<ActionModel>> LoadAllActionsAsync(IEnumerable<QueryFilterAttributeModel> actionFilterAttributes,
            CancellationToken cancellationToken);

        /// <summary>
        /// Gets all the actions using the and clause for the devicestate filter attribute model.
        /// </summary>
        /// <param name="actionFilterAttributes">It can have multiple filters with userUuid, DeviceUuid, TenantUuid,  Resource Target and Action Version</param>
        /// <param name="cancellationToken">Cancelation token passed by the calling method</param>
        /// <returns>Returns the action collection retrieved on the filter based on the provided filter model</returns>
        Task<List<ActionModel>> LoadAllActionsAsync(
            IEnumerable<QueryFilterWithResourceAttributeModel> actionFilterAttributes,
            CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves all the actions in DSM for the provided list of devices.
        /// </summary>
        /// <param name="deviceUuids">The list of devices for which the actions needs to be retrieved.</param>
        /// <param name="cancellationToken">Cancelation token passed by the calling method</param>
        /// <returns>The actions for the provided list of devices.</returns>
        Task<List<ActionModel>> LoadAllActionsAsync(IEnumerable<Guid> deviceUuids, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves all the actions in DSM for the provided list of devices and the action type and action metadata.
        /// </summary>
        /// <param name="actionType">The action type for wL resource report emails.</param>
        /// <param name="metaData">actionis in common across Device State V2 api and getactionsbyuserev1 api. The metadata fetched from Device State V2 apis and sent to getactionsbyuserev1 api.If userUuid is require to filter out the actions then metadata is mandatory attribute to identify stale actions for wL resource report emails.</param>
        /// <param name="deviceUuids">The list of devices for which the actions needs to be retrieved.</param>
        /// <param name="cancellationToken">Cancelation token passed by the calling method</param>
        /// <returns>The actions for the provided list of devices.</returns>
        Task<List<ActionModel>> LoadAllActionsAsync(string actionType, string metaData, IEnumerable<Guid> deviceUuids, CancellationToken cancellationToken);


        /// <summary>
        ///  Retrieves all the actions in DSM for the batch size mentioned and retention period in days.
        /// </summary>
        /// <param name="retentionPeriodInDays">The retention period in days.</param>
        /// <param name="retentionPeriodInDaysForFailedOrProcessedActions">The retention period in days.</param>
        /// <param name="batchSize">The batch size for the action count.</param>
        /// <param name="cancellationToken">Cancelation token passed by the calling method</param>
        /// <returns></returns>
        Task<List<ActionModel>> LoadAllActionsAsync(int retentionPeriodInDays, int retentionPeriodInDaysForFailedOrProcessedActions, int batchSize, CancellationToken cancellationToken);

        /// <summary>
        /// Filters and purges duplicate stale actions from the database.
        /// </summary>
        /// <param name="queryFilterAttributes">The query filter attributes used to filter actions.</param>
        /// <param name="cancellationToken">A token to monitor for cancellation requests.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains an <see cref="int"/> 
        /// representing the number of duplicate stale actions successfully purged. Returns 0 if no action was purged or if the operation was cancelled.
        /// </returns>
        Task<int> FilterAndPurgeDuplicateStaleActionsAsync(IEnumerable<QueryFilterAttributeModel> queryFilterAttributes, CancellationToken cancellationToken);

        /// <summary>
        /// Updates the status associated with the provided actions.
        /// </summary>
        /// <param name="actions">List of actions to be updated</param>
        /// <param name="cancellationToken">Cancelation token passed by the calling method</param>
        /// <returns>Result indicating whether the action is updated successfully.</returns>
        Task<bool> UpdateActionStatusAsync(IEnumerable<ActionModel> actions, CancellationToken cancellationToken);

        /// <summary>
        /// Updates the action in the actions and action status store.
        /// </summary>
        /// <param name="actions">List of actions to be updated</param>
        /// <param name="cancellationToken">Cancelation token passed by the calling method</param>
        /// <returns>Returns true if the update was successful.</returns>
        Task<bool> UpdateAsync(IEnumerable<ActionModel> actions, CancellationToken cancellationToken);

        /// <summary>
        /// Updates the action in the actions model.
        /// </summary>
        /// <param name="actions">List of actions to be updated.</param>
        /// <param name="cancellationToken">Cancelation token passed by the calling method.</param>
        /// <returns>Returns true if the update was successful.</returns>
        Task<bool> UpdateActionAsync(IEnumerable<ActionModel> actions, CancellationToken cancellationToken);

        /// <summary>
        /// Updates the action and using transaction updates the action status.
        /// </summary>
        /// <param name="actionsToBeUpdated">List of actions to be updated.</param>
        /// <param name="actionStatusesToBeUpdated">List of action status to be updated.</param>
        /// <param name="cancellationToken">Cancelation token passed by the calling method</param>
        /// <returns>Returns true if the update was successful.</returns>
        Task<bool> UpdateActionAndActionStatusAsync(IEnumerable<ActionModel> actionsToBeUpdated, IEnumerable<ActionStatusEntity> actionStatusesToBeUpdated, CancellationToken cancellationToken);

        /// <summary>
        /// Saves actions into Action Store.
        /// </summary>
        /// <param name="actions">List of actions to be saved</param>
        /// <param name="cancellationToken">Cancelation token passed by the calling method</param>
        /// <returns>Returns true if the save was successful.</returns>
        Task<bool> SaveActionsAsync(IEnumerable<ActionModel> actions, CancellationToken cancellationToken);

        /// <summary>
        /// V2 Contract for Update Action Status for
        /// multiple device/user.
        /// </summary>
        /// <param name="tenantUuid">Tenant to limit access.</param>
        /// <param name="request">Request model.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Action status successful and failed entries</returns>
        Task<(IEnumerable<ActionStatusUpdateResult>, IEnumerable<AdminActionUpdateStatusResult>)> UpdateActionsStatusV2Async(
            Guid tenantUuid,
            ActionStatusUpdateRequest request,
            CancellationToken cancellationToken);

        /// <summary>
        /// Updates action status by criteria.
        /// </summary>
        /// <param name="tenantUuid"></param>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IEnumerable<ActionStatusUpdateResult>> UpdateActionsStatusV2ByCriteriaAsync(Guid tenantUuid, BulkActionStatusUpdateRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Deletes the actions in both actions and action status store.
        /// </summary>
        /// <param name="actions">Actions that needs to be deleted.</param>
        /// <param name="cancellationToken">Cancellation token passed by the calling method.</param>
        /// <returns>Whether de actions are deleted successfully or not.</returns>
        Task<bool> DeleteActionsAsync(IEnumerable<ActionModel> actions, CancellationToken cancellationToken);

        /// <summary>
        /// Queries actions by criteria.
        /// </summary>
        /// <param name="actionQueries">Action queries.</param>
        /// <param name="tenantUuid">Tenant.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>List of actions.</returns>
        Task<List<UnifiedActionModel>> QueryActionsByFilterCriteriaAsync(IEnumerable<ActionsQueryRequest> actionQueries, Guid tenantUuid, CancellationToken cancellationToken);
    }
}
