/*
 * Part of a partial action service that decides which stored actions may be reprocessed and
 * handles the follow-up work after action status updates. After a status update, successful
 * results first get status-change event logs built by PublishEventLogsForActions. Non-admin
 * results then go through four steps in order: one-time override updates, conflict-resolution
 * state updates, action event publishing, and purging of stale one-time overrides. Helpers drop
 * faults that belong to admin actions and find actions moving from BLOCKED to INITIALIZED. The
 * only shared state is the injected collaborators held in readonly fields.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
    using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
    using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
    using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
    using LanvaRen.UEM.DesiredStateManagement.Extensions;
    using LanvaRen.UEM.DesiredStateManagement.Mapper;
    using LanvaRen.UEM.DesiredStateManagement.Repository;
    using LanvaRen.UEM.DesiredStateManagement.Result;
    using LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution;
    using LanvaRen.UEM.DesiredStateManagement.Services.EventLog;
    using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
    using global::Microsoft.Extensions.Logging;
    using ResourceActionOrOverrideDelete = Entity.ResourceActionOrOverrideDelete;

    /// <inheritdoc cref="IActionService"/>
    public partial class ActionService : IActionService
    {
        private readonly ILogger<ActionService> logger;
        private readonly IActionProvider actionProvider;
        private readonly IAdminActionProvider adminActionProvider;
        private readonly IOverrideRepository overrideRepository;
        private readonly IActionResultProcessor actionResultProcessor;
        private readonly IEventLogProvider eventLogProvider;
        private readonly IActionEventPublisher actionEventPublisher;
        private readonly IOverrideService overrideService;
        private readonly IConflictStateProvider conflictStateProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionService"/> class.
        /// </summary>
        /// <param name="actionProvider">Provides action repository resources.</param>
        /// <param name="adminActionProvider">Provides admin action repository resources.</param>
        /// <param name="overrideRepository">Provides override repository resources.</param>
        /// <param name="actionResultProcessor">Provides action result processor resources.</param>
        /// <param name="eventLogProvider">Provides event log provider resources.</param>
        /// <param name="actionEventPublisher">Provides action event publisher resources.</param>
        /// <param name="overrideService">Provides override service resources.</param>
        /// <param name="conflictStateProvider">Provides conflict state provider resources.</param>
        /// <param name="logger">logger.</param>
        public ActionService(
            IActionProvider actionProvider,
            IAdminActionProvider adminActionProvider,
            IOverrideRepository overrideRepository,
            IActionResultProcessor actionResultProcessor,
            IEventLogProvider eventLogProvider,
            IActionEventPublisher actionEventPublisher,
            IOverrideService overrideService,
            IConflictStateProvider conflictStateProvider,
            ILogger<ActionService> logger)
        {
            this.actionProvider = actionProvider;
            this.adminActionProvider = adminActionProvider;
            this.overrideRepository = overrideRepository;
            this.actionResultProcessor = actionResultProcessor;
            this.eventLogProvider = eventLogProvider;
            this.actionEventPublisher = actionEventPublisher;
            this.overrideService = overrideService;
            this.conflictStateProvider = conflictStateProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Item1 supplies only the metadata for the force_sync check, and Item2 supplies the stored
        /// status and LastModifiedTime. The interval is compared in seconds.
        /// </summary>
        private static bool ActionStatusQualifyForUpdate((ActionModel, ActionModel) action, double reprocessActionTimeInterval)
        {
            var utcNow = DateTime.UtcNow;
            // The metadata may convert to null, so the lookup below is guarded. A missing key or a
            // non-true value falls through to the status and age check.
            var actionMetadata = action.Item1.MetaData.ToDictionary();
            // A force_sync value of "true", in any letter case, qualifies the action whatever its
            // status or age.
            if (actionMetadata != null && actionMetadata.TryGetValue("force_sync", out var forceSyncValueString) && string.Equals(forceSyncValueString, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Once the interval has strictly passed, PROCESSED, IN_PROGRESS, FAILED and BLOCKED
            // all qualify. Before that, only FAILED and BLOCKED do. For example, with an interval
            // of 300: a PROCESSED action modified 400 seconds ago gives true, and the same action
            // at 100 seconds gives false. A FAILED action gives true in both cases. Exactly 300
            // seconds counts as not yet passed.
            return (utcNow - action.Item2.LastModifiedTime).TotalSeconds > reprocessActionTimeInterval ?
                new[]
            {
                    ActionStatus.PROCESSED,
                    ActionStatus.IN_PROGRESS,
                    ActionStatus.FAILED,
                    ActionStatus.BLOCKED,
            }.Contains(action.Item2.Status) : new[]
            {
                    ActionStatus.FAILED,
                    ActionStatus.BLOCKED,
            }.Contains(action.Item2.Status);
        }

        /// <summary>
        /// Helper method to process the action results post status change.
        /// </summary>
        /// <param name="tenantUuid">Tenant uuid for which action had to be processed.</param>
        /// <param name="deviceState">The device State.</param>
        /// <param name="actionsResults">The successful action result for the status change.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>A task.</returns>
        private async Task ProcessActionResultsPostActionStatusUpdateAsync(
            Guid tenantUuid,
            DeviceStateEntity deviceState,
            IEnumerable<ActionStatusUpdateResult> actionsResults,
            CancellationToken cancellationToken)
        {
            // Publish event logs for the success updated admin action models.
            var successfulUpdates = actionsResults.Where(r => r.UpdateSuccessful.GetValueOrDefault()).ToList();
            // A null UpdateSuccessful counts as failed, so nothing below runs when no update
            // succeeded.
            if (successfulUpdates.Count > 0)
            {
                // Event logs cover every successful update, admin actions included, and are
                // published before the non-admin follow-up steps.
                await this.PublishEventLogsForActions(deviceState, cancellationToken, successfulUpdates)
                    .ConfigureAwait(false);

                // Admin-action results stop here. They take no part in override, conflict-state or
                // action-event handling.
                var nonAdminActions = successfulUpdates
                    .Where(r => !(r.ActionCategory == LanvaRen.UEM.DesiredStateManagement.Entity.ActionCategory.ADMIN_ACTION)).ToList();
                if (nonAdminActions.Count > 0)
                {
                    var enrollmentUserUuid = deviceState.EnrollmentUserUuid;
                    var deviceUuid = deviceState.Uuid;
                    var actions = nonAdminActions.Select(
                        r =>
                        {
                            // This writes the device's tenant onto each result object in place
                            // before mapping it, matching what PublishEventLogsForActions does.
                            r.TenantUuid = deviceState.TenantUuid;
                            return r.ToActionModel();
                        })
                        .ToList();

                    // The set is taken from all results, not only the successful ones. It holds
                    // the uuid of each action whose old status is BLOCKED and whose new status is
                    // INITIALIZED.
                    var blockedReprocessedActionUuids = new HashSet<Guid>(actionsResults.Where(
                        r => r.OldStatus == ActionStatus.BLOCKED && r.NewStatus == ActionStatus.INITIALIZED).Select(r => r.ActionUuid));
                    // Override statuses are updated before conflict states and event publishing.
                    // The set of reprocessed blocked uuids is passed along with the mapped models.
                    await this.overrideService.UpdateOnetimePersistableStatusesAsync(
                        tenantUuid, enrollmentUserUuid, deviceUuid, actions, cancellationToken, blockedReprocessedActionUuids).ConfigureAwait(false);
                    await this.conflictStateProvider.UpdateConflictResolutionStatesAsync(actions, cancellationToken).ConfigureAwait(false);

                    // The single device state is wrapped in a list because the publisher takes a
                    // collection of device states.
                    await this.PublishActionEvents(actions, new List<DeviceStateEntity> { deviceState }, cancellationToken).ConfigureAwait(false);
                    // Purging runs last and receives the raw non-admin results rather than the
                    // mapped models.
                    await this.overrideService.PurgeStaleOneTimeOverridesForTerminalActionsAsync(tenantUuid, nonAdminActions, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// To publish event logs for actions.
        /// </summary>
        /// <param name="deviceState">The device state.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="successfulUpdates">The successful updates.</param>
        /// <returns>A task.</returns>
        private async Task PublishEventLogsForActions(DeviceStateEntity deviceState, CancellationToken cancellationToken, List<ActionStatusUpdateResult> successfulUpdates)
        {
            // Each pair holds the current model and a deep clone whose status, reason and
            // description are reset to the old values. Cloning keeps those resets from changing
            // the current model.
            var updatedValues = successfulUpdates.Select(
                r =>
                {
                    r.TenantUuid = deviceState.TenantUuid;
                    var actionModel = r.ToActionModel();
                    var oldActionModel = actionModel.DeepClone(); // creating clone
                    oldActionModel.Status = r.OldStatus;
                    oldActionModel.StatusReason = r.OldStatusReason;
                    oldActionModel.StatusReasonDescription = r.OldStatusReasonDescription;
                    return (actionModel, oldActionModel);
                }).ToList();

            // ToDictionary throws if two successful results share an ActionUuid, so the results
            // are expected to be unique per action.
            var oldActionStatusMap = updatedValues.ToDictionary(x => x.oldActionModel.ActionUuid, x => x.oldActionModel);

            var actions = updatedValues.Select(x => x.actionModel).ToList();

            // The current models, the single device state and the old-model map keyed by action
            // uuid together let the provider describe each status change.
            await this.eventLogProvider.BuildAndPublishActionStatusUpdatedEventAsync(actions, new List<DeviceStateEntity> { deviceState }, oldActionStatusMap, cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Helper method to filter out admin actions from faults.
        /// </summary>
        /// <param name="faults">Faults from action update request.</param>
        /// <param name="actionModels">Admin Action models.</param>
        /// <returns>Filtered faults.</returns>
        private List<BulkResponseFault<ActionStatusRequest>> FilterAdminActionsFromFaults(List<BulkResponseFault<ActionStatusRequest>> faults, IEnumerable<AdminActionUpdateStatusResult> actionModels)
        {
            // A lookup is used rather than a dictionary so that repeated admin uuids do not throw.
            var actionLookup = actionModels.ToLookup(x => x.Uuid);

            // With no admin results, the same faults list instance is returned. Otherwise a new
            // list is returned without the faults whose ActionUuid matches an admin result. For
            // example, faults for A and B with admin result A leave only B.
            return actionLookup.Count > 0 ? faults.Where(f => !actionLookup.Contains(f.RequestItem.ActionUuid)).ToList() : faults;
        }

        /// <summary>
        /// Get all BLOCKED --> INITIALIZED reprocessed actions.
        /// </summary>
        /// <param name="updatedActions">Existing updated actions (before actual update).</param>
        /// <param name="oldActionStatusMap">Old actions action - status map.</param>
        /// <param name="currentActionStatusMap">Current actions action - status map.</param>
        /// <returns>Set of blocked actions that are being reprocessed.</returns>
        private HashSet<Guid> GetBlockedActionsToBeInitialized(
            IEnumerable<ActionModel> updatedActions,
            Dictionary<Guid, ActionModel> oldActionStatusMap,
            Dictionary<Guid, ActionStatusRequest> currentActionStatusMap)
        {
            // An action is included only if it appears in both maps, with an old status of BLOCKED
            // and a requested status of INITIALIZED. An action missing from either map is left
            // out. For example, old BLOCKED with a request of PROCESSED is excluded. Repeated
            // actions collapse into one entry in the set.
            HashSet<Guid> blockedActionsToBeInitialized = new HashSet<Guid>(updatedActions
                .Where(action =>
                oldActionStatusMap.TryGetValue(action.ActionUuid, out var oldAction) && oldAction.Status is ActionStatus.BLOCKED
                && currentActionStatusMap.TryGetValue(action.ActionUuid, out var currentEntry) && currentEntry.ActionStatus is ActionStatus.INITIALIZED)
                .Select(action => action.ActionUuid));
            return blockedActionsToBeInitialized;
        }
    }
}
