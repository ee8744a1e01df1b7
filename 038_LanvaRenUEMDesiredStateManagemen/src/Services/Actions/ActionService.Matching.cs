/*
 * Matches incoming action requests and status reports against stored action records and writes
 * device results back. Status reports are looked up by ActionUuid: unchanged ones are dropped from
 * the caller's matched list, and changed ones are first snapshotted into the caller's map and then
 * collected as modified. Each incoming action request either becomes an add, or takes the UUID of
 * one chosen existing action and becomes an update, with that UUID recorded in markedAsMatched.
 * Device action results go down two paths: one forwards them to the result processor, the other
 * turns them into action records, saves them through the action provider and publishes events.
 * Both paths log exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Services.EventLog;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public partial class ActionService : IActionService
    {
        /// <summary>
        /// Mutates all three caller collections: matchedActions loses entries whose state is
        /// unchanged, modifiedActions gains the entries it changes in place, and
        /// existingActionModelMap gains a pre-change copy of each one. The returned list holds one
        /// fault for each status whose UUID is not among matchedActions.
        /// </summary>
        private List<BulkResponseFault<ActionStatusRequest>> FilterFaultsAndUpdateActionStatusWithEventLogs(IEnumerable<ActionStatusRequest> actionsStatus, IList<ActionModel> matchedActions, IList<ActionModel> modifiedActions, IDictionary<Guid, ActionModel> existingActionModelMap)
        {
            var faults = new List<BulkResponseFault<ActionStatusRequest>>();
            // The lookup map is built before the loop, so removing items from matchedActions below
            // does not affect lookups. ToDictionary throws if matchedActions holds two entries
            // with the same ActionUuid.
            var matchedActionMap = matchedActions.ToDictionary(a => a.ActionUuid, a => a);
            foreach (var actionStatus in actionsStatus)
            {
                matchedActionMap.TryGetValue(actionStatus.ActionUuid, out var actionModel);
                if (actionModel is not null)
                {
                    // && binds tighter than ||, so there are two "unchanged" cases: both statuses
                    // are INITIALIZED, whatever their reasons, or status and reason are both
                    // equal. For example, INITIALIZED/A against INITIALIZED/B is skipped, but
                    // PROCESSED/A against PROCESSED/B is updated.
                    if ((actionStatus.ActionStatus == ActionStatus.INITIALIZED && actionModel.Status == ActionStatus.INITIALIZED) ||
                        actionStatus.ActionStatus == actionModel.Status && actionStatus.ActionStatusReason == actionModel.StatusReason)
                    {
                        logger.LogDebug(
                            "Action with ActionUuid: {ActionUuid} is already in {ActionStatus} state with {ActionStatusReason}, skipping update.",
                            actionModel.ActionUuid,
                            actionModel.Status,
                            actionModel.StatusReason);
                        matchedActions.Remove(actionModel);
                    }
                    else
                    {
                        // If the UUID is already in the map, that entry is kept, so the map keeps
                        // the earliest state it saw and not an intermediate one.
                        if (!existingActionModelMap.ContainsKey(actionModel.ActionUuid))
                        {
                            // A deep clone is needed because the model is mutated just below;
                            // storing the reference would make the "before" copy show the new
                            // values.
                            var actionModelCopy = actionModel.DeepClone();
                            existingActionModelMap.Add(actionModel.ActionUuid, actionModelCopy);
                        }

                        actionModel.LastModifiedTime = DateTime.UtcNow;
                        actionModel.Status = actionStatus.ActionStatus;
                        actionModel.StatusReason = actionStatus.ActionStatusReason;
                        // The request carries no description, so any stored description is
                        // replaced with this fixed text.
                        actionModel.StatusReasonDescription = "Action status reason description is not provided by client";

                        modifiedActions.Add(actionModel);
                    }
                }
                else
                {
                    // Unknown UUIDs are reported back per item rather than failing the whole
                    // batch.
                    faults.Add(new BulkResponseFault<ActionStatusRequest>(actionStatus, "Action UUID provided is not valid."));
                }
            }

            if (faults.Any())
            {
                logger.LogWarning("Cannot update status for {@MissingActions} as these actions do not exist on server", faults.Select(f => f.RequestItem));
            }

            return faults;
        }

        /// <summary>
        /// Each filtered incoming action is compared with all existing actions through
        /// ResourceActionHelper.MatchExistingAction. Zero matches means an add, one match means an
        /// update of that action, and several matches go to the two handlers. Both returned lists
        /// hold the incoming instances, not the existing ones.
        /// </summary>
        private (IList<ActionModel> ActionsToAdd, IList<ActionModel> ActionsToUpdate) DetermineIfAddOrUpdateActionRequest(
            ActionRequest actionRequest,
            IReadOnlyCollection<ActionModel> existingActions,
            ICollection<Guid> markedAsMatched)
        {
            var incomingActions = GetFilteredActions(actionRequest.Actions);

            var actionsToAdd = new List<ActionModel>();
            var actionsToUpdate = new List<ActionModel>();

            foreach (var incomingAction in incomingActions)
            {
                var matchingActions = existingActions.Where(x => ResourceActionHelper.MatchExistingAction(incomingAction, x)).ToList();
                var matchingActionsCount = matchingActions.Count;

                if (matchingActionsCount > 1)
                {
                    // Both handlers are called, but the same-type handler only acts when at least
                    // one match shares the ActionType, and the different-type handler only acts
                    // when none does. So exactly one of them can act.
                    HandleMatchingActionsWithSameActionType(matchingActions, incomingAction, actionsToAdd, actionsToUpdate, markedAsMatched);
                    HandleMatchingActionsWithDifferentActionType(matchingActions, incomingAction, actionsToAdd, actionsToUpdate, markedAsMatched);
                }
                else if (matchingActionsCount == 1)
                {
                    IncludeInUpdateList(matchingActions, incomingAction, actionsToUpdate, markedAsMatched);
                }
                else
                {
                    actionsToAdd.Add(incomingAction);
                }
            }

            return (actionsToAdd, actionsToUpdate);
        }

        /// <summary>
        /// Only acts when no candidate shares the incoming ActionType (compared
        /// case-insensitively). If every candidate's sources are new for the incoming sources, the
        /// action is added. Otherwise it updates the first candidate whose sources are not new.
        /// </summary>
        private void HandleMatchingActionsWithDifferentActionType(
            ICollection<ActionModel> existingActions,
            ActionModel incomingAction,
            ICollection<ActionModel> actionsAdded,
            ICollection<ActionModel> actionsUpdated,
            ICollection<Guid> markedAsMatched)
        {
            if (existingActions.All(ea => !string.Equals(ea.ActionType, incomingAction.ActionType, StringComparison.OrdinalIgnoreCase)))
            {
                if (existingActions.All(eawdt => ResourceActionHelper.IsNewSource(eawdt.Sources, incomingAction.Sources)))
                {
                    actionsAdded.Add(incomingAction);

                    return;
                }

                var existingActionsWithDifferentActionTypeAndSameSource = existingActions
                    .Where(eawdtSameSource => !ResourceActionHelper.IsNewSource(eawdtSameSource.Sources, incomingAction.Sources))
                    .ToList();

                // The reset happens before IncludeInUpdateList, which adds this same instance, so
                // the update carries INITIALIZED.
                incomingAction.Status = ActionStatus.INITIALIZED;

                IncludeInUpdateList(existingActionsWithDifferentActionTypeAndSameSource, incomingAction, actionsUpdated, markedAsMatched);

                logger.LogDebug(
                    "Found existing actions with same value for (user, device, resourceuuid, source) and different values for actionType Data: {@existingActionsWithDifferentActionTypeAndSameSource}, {@existingActions}, {@incomingAction}.",
                    existingActionsWithDifferentActionTypeAndSameSource,
                    existingActions,
                    incomingAction);
            }
        }

        /// <summary>
        /// Keeps only candidates with the incoming ActionType (case-insensitive). A single one is
        /// updated without any source check. With several, the action is added if all of them have
        /// new sources. Otherwise the same-source ones are ordered, and the first becomes the
        /// update target.
        /// </summary>
        private void HandleMatchingActionsWithSameActionType(ICollection<ActionModel> existingActions, ActionModel incomingAction, ICollection<ActionModel> actionsAdded, ICollection<ActionModel> actionsUpdated, ICollection<Guid> markedAsMatched)
        {
            var existingActionsWithSameActionType = existingActions.Where(eawst => string.Equals(eawst.ActionType, incomingAction.ActionType, StringComparison.OrdinalIgnoreCase)).ToList();
            var countOfExistingActionsWithSameActionType = existingActionsWithSameActionType.Count;

            if (countOfExistingActionsWithSameActionType == 1)
            {
                IncludeInUpdateList(existingActionsWithSameActionType, incomingAction, actionsUpdated, markedAsMatched);
            }

            if (countOfExistingActionsWithSameActionType > 1)
            {
                if (existingActionsWithSameActionType.All(eawst => ResourceActionHelper.IsNewSource(eawst.Sources, incomingAction.Sources)))
                {
                    actionsAdded.Add(incomingAction);

                    return;
                }

                var existingActionsWithSameActionTypeAndSource = existingActionsWithSameActionType.Where(eawst => !ResourceActionHelper.IsNewSource(eawst.Sources, incomingAction.Sources)).ToList();

                // The order matters because IncludeInUpdateList always takes the first element.
                SortWithLeastPreferenceToProcessedActions(existingActionsWithSameActionTypeAndSource);

                IncludeInUpdateList(existingActionsWithSameActionTypeAndSource, incomingAction, actionsUpdated, markedAsMatched);
            }
        }

        /// <summary>
        /// The incoming action takes over the UUID of the first candidate. It also takes that
        /// candidate's ResourceUuid, but only when its own is Guid.Empty. On a null or empty
        /// collection nothing is added to either output.
        /// </summary>
        private void IncludeInUpdateList(ICollection<ActionModel> existingActionCollection, ActionModel incomingAction, ICollection<ActionModel> actionsUpdated, ICollection<Guid> markedAsMatched)
        {
            if (existingActionCollection == null || !existingActionCollection.Any())
            {
                logger.LogWarning("Found existingActionCollection as null or empty, exiting function with Data: {@incomingAction}, {@actionsUpdated}",
                    incomingAction,
                    actionsUpdated);

                return;
            }

            var actionToBeUpdated = existingActionCollection.First();

            incomingAction.ActionUuid = actionToBeUpdated.ActionUuid;

            if (incomingAction.ResourceUuid == Guid.Empty)
            {
                incomingAction.ResourceUuid = actionToBeUpdated.ResourceUuid;
            }

            actionsUpdated.Add(incomingAction);
            markedAsMatched.Add(actionToBeUpdated.ActionUuid);

            // Skip(1).Any() checks for a second element without counting the whole collection.
            if (existingActionCollection.Skip(1).Any())
            {
                logger.LogWarning(
                    "Found more than 1 matching existing actions, picking {@existingActionPickedForUpdate} and continuing the execution. {@existingActions}, {@incomingAction}",
                    actionToBeUpdated,
                    existingActionCollection,
                    incomingAction);
            }
        }

        /// <summary>
        /// Sorts in place with ActionStatusPriorityComparer only when at least one action is
        /// neither PROCESSED nor DEVICE_STATE_CONFIRMED. When all of them are, the incoming order
        /// is kept. List.Sort is unstable, so actions the comparer ranks as equal may change
        /// places.
        /// </summary>
        private void SortWithLeastPreferenceToProcessedActions(List<ActionModel> existingActionsWithSameActionTypeAndSource)
        {
            if (existingActionsWithSameActionTypeAndSource.Any(a => a.Status != ActionStatus.PROCESSED && a.Status != ActionStatus.DEVICE_STATE_CONFIRMED))
            {
                existingActionsWithSameActionTypeAndSource.Sort(ActionStatusPriorityComparer);
            }
        }

        /// <summary>
        /// Every exception from the processor, cancellation included, is logged and swallowed, so
        /// the caller always continues.
        /// </summary>
        private async Task ProcessActionResultsCoreAsync(
            IEnumerable<ResourceActionResult> actionResults,
            IEnumerable<DesiredResource> desiredResources,
            Guid deviceUuid,
            Guid userUuid,
            Guid tenantUuid,
            IDictionary<string, string> metaData,
            CancellationToken cancellationToken)
        {
            try
            {
                await actionResultProcessor.ProcessActionResultAsync(
                    actionResults,
                    desiredResources,
                    deviceUuid,
                    userUuid,
                    tenantUuid,
                    metaData,
                    cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                logger.LogError(ex, "Processing {@ActionResults} failed.", actionResults);
            }
        }

        /// <summary>
        /// Builds one ActionModel per result, saves them, and then publishes an update event for
        /// the fetched delta models and action events for the saved entities. All of them are
        /// tagged with one device state built from the given device, user and tenant UUIDs.
        /// </summary>
        private async Task UpdateActionStoreAsync(
            IEnumerable<ResourceActionResult> actionResults,
            Guid deviceUuid,
            Guid userUuid,
            Guid tenantUuid,
            CancellationToken cancellationToken)
        {
            try
            {
                var actionStoreEntities = new List<ActionModel>();

                foreach (var resourceActionResult in actionResults)
                {
                    // This logs when the status is UNKNOWN, or when a non-FAILED status maps to
                    // FAILED through GetActionStatus. In both cases the record is still saved with
                    // the mapped status.
                    if (resourceActionResult.ActionStatus == ResourceActionStatus.UNKNOWN ||
                        (resourceActionResult.ActionStatus != ResourceActionStatus.FAILED && resourceActionResult.ActionStatus.GetActionStatus() == ActionStatus.FAILED))
                    {
                        logger.LogError("Action Status for the the action {@ResourceAction} was UNKNOWN. Updating as FAILED.", resourceActionResult);
                    }

                    // Version comes from the "version" property when Properties exists and has
                    // that key, otherwise null. MetaData is the JSON of Properties, or an empty
                    // string when Properties is null.
                    var actionStoreEntity = new ActionModel
                    {
                        ActionUuid = resourceActionResult.ResourceAction.ActionUuid,
                        ResourceUuid = resourceActionResult.ResourceAction.ResourceUuid,
                        Status = resourceActionResult.ActionStatus.GetActionStatus(),
                        ActionType = resourceActionResult.ResourceAction.Action,
                        ResourceType = resourceActionResult.ResourceAction.Type,
                        Target = resourceActionResult.Target,
                        UserUuid = userUuid,
                        DeviceUuid = deviceUuid,
                        Version = resourceActionResult.ResourceAction.Properties is not null && resourceActionResult.ResourceAction.Properties.TryGetValue("version", out var version) ? version : null,
                        Sources = resourceActionResult.ResourceAction.Sources.ToJson(),
                        LastModifiedTime = DateTime.UtcNow,
                        MetaData = resourceActionResult.ResourceAction.Properties is not null ? Newtonsoft.Json.JsonConvert.SerializeObject(resourceActionResult.ResourceAction.Properties) : string.Empty
                    };

                    actionStoreEntities.Add(actionStoreEntity);
                }

                // The list is empty only when actionResults was empty, since every result adds
                // exactly one entity.
                if (actionStoreEntities.Count == 0)
                {
                    logger.LogDebug("No Action Store entities to be updated for the action results - {@ActionResults}", actionResults);
                    return;
                }

                // This is called before UpdateActionAsync, so whatever it returns is gathered
                // before the store is written.
                var deltaActionModels = await FetchMatchingActions(actionStoreEntities, deviceUuid, cancellationToken).ConfigureAwait(false);

                logger.LogDebug("ActionStore Entities to be updated - {@ActionsEntities}", actionStoreEntities);
                await actionProvider.UpdateActionAsync(actionStoreEntities, cancellationToken).ConfigureAwait(false);

                var deviceStateEntity = new DeviceStateEntity
                {
                    Uuid = deviceUuid,
                    EnrollmentUserUuid = userUuid,
                    TenantUuid = tenantUuid
                };

                // The update event is published before the per-action events. The same
                // single-device list is rebuilt for each call.
                await eventLogProvider.BuildAndPublishActionUpdatedEventAsync(deltaActionModels, new List<DeviceStateEntity> { deviceStateEntity }, cancellationToken).ConfigureAwait(false);
                await PublishActionEvents(actionStoreEntities, new List<DeviceStateEntity> { deviceStateEntity }, cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                // Any failure in building, fetching, saving or publishing ends here. Later steps
                // are skipped and nothing is rethrown.
                logger.LogError(ex, "Failed to update the IN_PROGRESS status for actions - {@Actions}", actionResults);
            }
        }

        /// <summary>
        /// Returns true only when the statuses differ and the stored version is blank or equals the
        /// requested one (case-sensitive). For example, stored PROCESSED "1.0" with a FAILED "1.0"
        /// request gives true, with FAILED "2.0" gives false, and a stored version of null gives
        /// true for any differing status.
        /// </summary>
        private bool ShouldActionBeUpdated(
            ActionModel existingAction,
            ResourceActionStatusRequest requestAction)
        {
            var existingVersion = existingAction.Version;
            var requestActionVersion = requestAction.Version;

            return existingAction.Status != requestAction.Status && (
                    string.IsNullOrWhiteSpace(existingVersion) ||
                    VersionHelper.Equals(existingVersion, requestActionVersion, ignoreCase: false));
        }
    }
}
