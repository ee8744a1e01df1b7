/*
 * Stores and reads admin actions through two stores. In the general action store, a new admin
 * action is skipped when the same device and user already has a pending or in-progress action. In
 * the dedicated admin action store, saving deactivates earlier actions and, on success, publishes
 * a creation event. Reads either filter general actions by category and status, or query the admin
 * store after rejecting empty identifiers.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Mapper;
using LanvaRen.UEM.DesiredStateManagement.Services.EventLog;
using EnsureThat;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public class AdminActionService : IAdminActionService
    {
        private readonly IActionProvider actionProvider;
        private readonly IAdminActionProvider adminActionProvider;
        private readonly IEventLogProvider eventLogProvider;

        public AdminActionService(IActionProvider actionProvider, IAdminActionProvider adminActionProvider, IEventLogProvider eventLogProvider)
        {
            this.actionProvider = actionProvider;
            this.adminActionProvider = adminActionProvider;
            this.eventLogProvider = eventLogProvider;
        }

        /// <summary>
        /// Returns true without saving when the input converts to no actions or when every action
        /// is a duplicate. Otherwise it returns the store's save result for the remaining actions.
        /// </summary>
        public async Task<bool> SaveAdminActionAsync(IEnumerable<AdminAction> adminActions
           , CancellationToken cancellationToken)
        {
            var actions = adminActions.ToActionModels();
            if (!actions.Any())
            {
                return true;
            }
            // The lookup uses only the first model's type and metadata. In a mixed batch, existing
            // actions with another type or metadata are not loaded and so cannot mark a request as
            // a duplicate.
            var (actionType, action) = actions.Select(x => (x.ActionType, x.MetaData)).First();
            var deviceUuids = actions.Select(x => x.DeviceUuid);

            var allExistingActions = await actionProvider.LoadAllActionsAsync(actionType, action, deviceUuids, cancellationToken).ConfigureAwait(false);

            var unsentActions = FilterDuplicateAdminActions(allExistingActions, actions);

            var results = true;
            if (unsentActions.Any())
            {
                results = await actionProvider.SaveActionsAsync(unsentActions, cancellationToken).ConfigureAwait(false);
            }

            return results;
        }

        /// <summary>
        /// A null statuses keeps admin actions of every status. A non-null but empty collection
        /// keeps none.
        /// </summary>
        public async Task<IEnumerable<AdminAction>> GetActionsAsync(Guid deviceUuid, Guid tenantUuid,
           CancellationToken cancellationToken, Guid userUuid = default,
            IEnumerable<ActionStatus> statuses = null)
        {
            var queryFilter = new QueryFilterAttributeModel { UserUuid = userUuid, DeviceUuid = deviceUuid, TenantUuid = tenantUuid };
            var actions = await actionProvider.LoadAllActionsAsync(new List<QueryFilterAttributeModel> { queryFilter }, cancellationToken).ConfigureAwait(false);

            var adminActions = actions.Where(x => x.ActionCategory == ActionCategory.ADMIN_ACTION)
            .Where(x => statuses == null || statuses.Contains(x.Status));

            return adminActions.ToAdminActions();
        }

        /// <summary>
        /// Only the model list is null-checked. deviceStates is passed to the event builder only,
        /// and the event goes out only when the provider reports that the save succeeded.
        /// </summary>
        public async Task<bool> SaveAdminActionV2Async(List<AdminActionModel> adminActionsModels, CancellationToken cancellationToken, List<DeviceStateEntity> deviceStates)
        {
            Ensure.That(adminActionsModels, nameof(adminActionsModels)).IsNotNull();
            var isActionSaved = await adminActionProvider.DeactivateAndSaveAdminActionsAsync(adminActionsModels, cancellationToken).ConfigureAwait(false);
            if (isActionSaved)
            {
                await this.eventLogProvider.BuildAndPublishAdminActionCreateEventAsync(adminActionsModels, deviceStates, cancellationToken).ConfigureAwait(false);
            }
            return isActionSaved;
        }

        public async Task<List<AdminActionModel>> GetAdminActionsAsync(Guid deviceUuid, Guid tenantUuid, Guid userUuid,
           CancellationToken cancellationToken, ActionStatus? status = null)
        {
            // Each check throws for Guid.Empty before the store is queried.
            Ensure.That(deviceUuid).IsNotEmpty();
            Ensure.That(tenantUuid).IsNotEmpty();
            Ensure.That(userUuid).IsNotEmpty();
            return await adminActionProvider.LoadAllAdminActionsAsync(deviceUuid, tenantUuid, userUuid, cancellationToken, status).ConfigureAwait(false);
        }

        /// <summary>
        /// An incoming action counts as a duplicate when any existing action has the same device
        /// and user and a status of 0 or IN_PROGRESS. Example: an existing D1/U1 IN_PROGRESS action
        /// removes a new D1/U1 request, while an existing D1/U1 action with another status does
        /// not. Action type is not compared here; this depends on the load having filtered by type.
        /// </summary>
        private IEnumerable<ActionModel> FilterDuplicateAdminActions(IEnumerable<ActionModel> existingActions, IEnumerable<ActionModel> actions)
        {
            // The query is deferred, so the Any check and the save each run the nested scan again.
            var unprocessedActions = actions.Where(p => !existingActions.Any(x => x.DeviceUuid == p.DeviceUuid && x.UserUuid == p.UserUuid && (x.Status == 0 || x.Status == ActionStatus.IN_PROGRESS)));

            return unprocessedActions;
        }
    }
}
