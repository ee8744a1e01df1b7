using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState;
using LanvaRen.UEM.DesiredStateManagement.Services.EventLog;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using FluentResults;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Action = LanvaRen.UEM.DesiredStateManagement.Entity.Action.ActionModel;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    /// <summary>
    /// Service to handle Actions
    /// </summary>
    public partial class ActionService : IActionService
    {
        /// <summary>
        /// Process Updated Action And ExecuteAction
        /// </summary>
        ///<param name="actionsUpdated">Action Data Updated</param>
        /// <param name="existingActions">The existing Action Data which passed originally by client</param>
        /// <param name="reprocessActionTimeInterval">Action Re ProcessTime.</param>
        /// <param name="deviceStateEntities">The device state entities</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>The list of updated action</returns>
        private async Task<IList<Action>> ProcessAndSaveUpdatedActionsAsync(IList<Action> actionsUpdated,
            IEnumerable<Action> existingActions,
            double reprocessActionTimeInterval,
            List<DeviceStateEntity> deviceStateEntities,
            CancellationToken cancellationToken)
        {
            var matchedActions = actionsUpdated.Select(updatedAction =>
            {
                var currentAction = existingActions.FirstOrDefault(x =>
                    ResourceActionHelper.MatchExistingAction(updatedAction, x));
                return (updatedAction, currentAction);
            }).Where(matchedAction => matchedAction.currentAction != null)
                .ToList()
                .Select(matchedAction =>
                {
                    var actionToBeProcessed = ActionStatusQualifyForUpdate(matchedAction, reprocessActionTimeInterval);
                    var (isActionUpdateRequired, updateSources) = IsActionUpdateRequired(matchedAction.currentAction, matchedAction.updatedAction);
                    return (matchedAction.updatedAction, existingAction: matchedAction.currentAction, checkCommandExecution: actionToBeProcessed, isActionUpdateRequired, updateSources);
                }).ToList();

            // 1) Determine actions which have to be updated
            // 2) Determine actions which have to be updated but are not leading to a potentia action complete scenario which will trigger command execution
            // 3) Determine actions whose action status has to be updated as new action status has been passed in the request.
            var actionsToBeUpdated = new List<(Action updatedAction, Action existingAction, bool checkCommandExecution, bool isActionUpdateRequired, string updateSources)>();
            var actionStatusesToBeUpdated = new List<(Action updatedAction, Action existingAction, bool checkCommandExecution, bool isActionUpdateRequired, string updateSources)>();

            foreach (var matchedAction in matchedActions)
            {
                if (matchedAction.isActionUpdateRequired == false && matchedAction.checkCommandExecution == false)
                {
                    matchedAction.updatedAction.Status = matchedAction.existingAction.Status;
                    continue;
                }

                if (matchedAction.isActionUpdateRequired)
                {
                    actionsToBeUpdated.Add(matchedAction);
                    continue;
                }

                if (matchedAction.isActionUpdateRequired == false && matchedAction.checkCommandExecution)
                {
                    actionStatusesToBeUpdated.Add(matchedAction);
                    continue;
                }
            }

            var hasActionStatusBeenUpdated = actionStatusesToBeUpdated.Count > 0;

            List<Action> actionsModelToBeUpdated;
            if (actionsToBeUpdated.Count > 0)
            {
                actionsModelToBeUpdated = new List<Action>();
                actionsModelToBeUpdated.AddRange(actionsToBeUpdated.Select(x => x.existingAction));

                await actionProvider.DeleteActionsAsync(actionsModelToBeUpdated, cancellationToken).ConfigureAwait(false);

                var updatedAndExistingActions = actionsModelToBeUpdated.Select(action => (action, action.DeepClone()))
                    .ToList();

                actionsToBeUpdated.ForEach((actionToBeUpdated) =>
                    UpdateExistingAction(actionToBeUpdated.existingAction, actionToBeUpdated.updatedAction, actionToBeUpdated.updateSources, true)
                );

                await actionProvider.SaveActionsAsync(actionsModelToBeUpdated, cancellationToken).ConfigureAwait(false);

                await eventLogProvider.BuildAndPublishActionUpdatedEventAsync(updatedAndExistingActions, deviceStateEntities, cancellationToken).ConfigureAwait(false);

                actionsToBeUpdated.ForEach(x =>
                {
                    x.updatedAction.ActionUuid = x.existingAction.ActionUuid;
                    x.updatedAction.ActionId = x.existingAction.ActionId;
                });
            }

            if (hasActionStatusBeenUpdated)
            {
                var existingActionMap = new Dictionary<Guid, Action>();

                actionsModelToBeUpdated = actionStatusesToBeUpdated.Select(action =>
                {
                    Action existingActionClone = action.existingAction.DeepClone();
                    existingActionClone.ActionId = action.existingAction.ActionId;

                    UpdateExistingAction(action.existingAction, action.updatedAction, action.updateSources);

                    existingActionMap.Add(existingActionClone.ActionUuid, existingActionClone);

                    return action.existingAction;
                }).ToList();

                await actionProvider.UpdateActionStatusAsync(actionsModelToBeUpdated, cancellationToken).ConfigureAwait(false);

                await eventLogProvider.BuildAndPublishActionStatusUpdatedEventAsync(actionsModelToBeUpdated, deviceStateEntities,
                        existingActionMap, cancellationToken)
                    .ConfigureAwait(false);
            }

            return actionsUpdated;
        }

        /// <summary>
        /// Updates the existing action match with submitted action request
        /// </summary>
        /// <param name="existingAction">The existing action to be updated</param>
        /// <param name="newAction">The submitted action</param>
        /// <param name="sources">The serialized sources</param>
        /// <param name="clearIds">Whether the action identifiers are reset</param>
        private void UpdateExistingAction(Action existingAction, Action newAction, string sources, bool clearIds = false)
        {
            existingAction.ActionType = newAction.ActionType;
            existingAction.Source = newAction.Source;
            existingAction.Sources = sources;
            existingAction.MetaData = newAction.MetaData;
            existingAction.Policy = newAction.Policy;
            existingAction.Target = newAction.Target;
            existingAction.Version = newAction.Version;
            existingAction.Status = newAction.Status;
            existingAction.LastModifiedTime = DateTime.UtcNow;
            existingAction.StatusReason = newAction.StatusReason;
            existingAction.StatusReasonDescription = newAction.StatusReasonDescription;

            if (existingAction.ResourceUuid == Guid.Empty)
            {
                existingAction.ResourceUuid = newAction.ResourceUuid;
            }

            if (clearIds)
            {
                existingAction.ActionId = 0;
                existingAction.ActionUuid = Guid.Empty;
            }
        }

        /// <summary>
        /// Determines if an Action has to be updated or had only Action Status has to be updated or no update is required
        /// </summary>
        /// <param name="existingAction">Existing action matching the action request</param>
        /// <param name="action">The action request</param>
        /// <returns>Whether an update is required and the serialized sources</returns>
        private (bool, string) IsActionUpdateRequired(Action existingAction, Action action)
        {
            var existingSources = string.IsNullOrWhiteSpace(existingAction.Sources)
                ? new List<Source>()
                : JsonConvert.DeserializeObject<List<Source>>(existingAction.Sources);

            var currentSource = JsonConvert.DeserializeObject<List<Source>>(action.Sources ?? string.Empty)?.FirstOrDefault();

            // Check if a new Source has been added
            var isSourceNotComplete = false;

            if (currentSource != null && !existingSources.Any(src => src.Type == currentSource.Type && src.SourceInfo?.Identifier == currentSource.SourceInfo?.Identifier))
            {
                existingSources.Add(currentSource);
                isSourceNotComplete = true;
            }

            var matchingSources = existingSources.Where(x => x.IsBeingUpdatedBy(currentSource)).ToList();
            foreach (var matchingSource in matchingSources)
            {
                matchingSource.SourceInfo = currentSource.SourceInfo;
            }

            var updateSources = existingSources.ToJson();

            var isUpdateRequired =
                matchingSources.Any() ||
                !existingAction.ActionType.EqualsIgnoreCase(action.ActionType) ||
                VersionHelper.Equals(existingAction.Version, action.Version, ignoreCase: false, resourceType: existingAction.ResourceType) == false ||
                isSourceNotComplete ||
                !MetaDataUtility.DoesMetadataMatchWithExcludedKeyCriteria(existingAction.MetaData, action.MetaData);

            return (isUpdateRequired, updateSources);
        }

        /// <summary>
        /// Collects the stored actions of a resource whose status has to be updated and records version faults
        /// </summary>
        /// <param name="actionsToBeUpdated">List of actions whose status has to be updated in the action store.</param>
        /// <param name="actions">The stored actions</param>
        /// <param name="resAction">The requested resource actions</param>
        /// <param name="faults">The collected faults</param>
        private void FilterActionsToBeUpdated(List<Action> actionsToBeUpdated, IEnumerable<Action> actions,
            ResourceActionStatusRequest resAction, List<BulkResponseFault<ResourceActionStatusRequest>> faults)
        {
            foreach (var action in actions)
            {
                if (ShouldActionBeUpdated(action, resAction))
                {
                    action.Status = resAction.Status;
                    action.LastModifiedTime = DateTime.UtcNow;
                    actionsToBeUpdated.Add(action);
                }
                else if (!string.IsNullOrWhiteSpace(action.Version) && !string.IsNullOrWhiteSpace(resAction.Version)
                && VersionHelper.Equals(action.Version, resAction.Version, ignoreCase: false, resourceType: action.ResourceType) == false)
                {
                    faults.Add(new BulkResponseFault<ResourceActionStatusRequest>(resAction,
                        $"Version provided for the resource {resAction.ResourceUuid} does not match the version (Version : {action.Version}) in the action store."));
                }
                else if (!string.IsNullOrWhiteSpace(action.Version) && string.IsNullOrWhiteSpace(resAction.Version))
                {
                    faults.Add(new BulkResponseFault<ResourceActionStatusRequest>(resAction,
                        $"Version not provided for the resource {resAction.ResourceUuid}."));
                }
            }
        }

        /// <summary>
        /// To get actions which qualify to be processed
        /// </summary>
        /// <param name="actionsRaw">The raw actions</param>
        /// <returns>The filtered actions</returns>
        private List<Action> GetFilteredActions(IEnumerable<Action> actionsRaw)
        {
            Dictionary<Guid, Action> actionsToBeAdded = new Dictionary<Guid, Action>();
            List<Action> filteredActions = new List<Action>();

            var orderedActions = actionsRaw.OrderBy(item => item.IsGeneratedByOnetimeOverride == true ? 1 : 2);

            UpdateActionLists(filteredActions, actionsToBeAdded, orderedActions);

            // Traverse backwards through the list to handle items when removing
            for (int i = filteredActions.Count - 1; i >= 0; i--)
            {
                var action = filteredActions[i];

                // Find the first matching record
                var result = actionsToBeAdded.FirstOrDefault(x => ResourceActionHelper.MatchExistingAction(x.Value, action));
                var currentAction = result.Value;

                if (currentAction?.IsGeneratedByOnetimeOverride == true)
                {
                    filteredActions.RemoveAt(i);
                }
                else if (result.Value != null)
                {
                    actionsToBeAdded.Remove(result.Key);
                }
            }

            filteredActions.AddRange(actionsToBeAdded.Values);

            return filteredActions;
        }

        /// <summary>
        /// To Get All Actions Async
        /// </summary>
        /// <param name="userUuid">The user uuid</param>
        /// <param name="deviceUuid">The device uuid</param>
        /// <param name="tenantUuid">The tenant uuid</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>The list of actions</returns>
        private async Task<IEnumerable<Action>> GetAllActionsAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid,
            CancellationToken cancellationToken)
        {
            var param = new QueryFilterAttributeModel()
            {
                UserUuid = userUuid,
                DeviceUuid = deviceUuid,
                TenantUuid = tenantUuid
            };

            return await actionProvider.LoadAllActionsAsync(new List<QueryFilterAttributeModel>() { param }, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns all the actions stored for the resource that need to be updated based on action name and state in the request
        /// </summary>
        /// <param name="existingActions">The stored actions</param>
        /// <param name="resAction">The requested resource action</param>
        /// <returns>The matching stored actions</returns>
        private IEnumerable<Action> ActionsToBeUpdated(IEnumerable<Action> existingActions,
            ResourceActionStatusRequest resAction)
        {
            if (string.IsNullOrWhiteSpace(resAction.Target))
                return existingActions.Where(x => x.ResourceUuid == resAction.ResourceUuid && x.ActionType.EqualsIgnoreCase(resAction.Action));

            return existingActions.Where(x => x.ResourceUuid == resAction.ResourceUuid && x.ActionType.EqualsIgnoreCase(resAction.Action) && string.Equals(x.Target, resAction.Target, StringComparison.OrdinalIgnoreCase));
        }
    }
}
