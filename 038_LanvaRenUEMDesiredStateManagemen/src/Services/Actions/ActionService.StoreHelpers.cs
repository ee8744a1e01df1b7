using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Services.EventLog;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using EnsureThat;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public partial class ActionService : IActionService
    {
        private static readonly ActionStatusPriorityComparer ActionStatusPriorityComparer = new ActionStatusPriorityComparer();

        /// <summary>
        /// This method deletes all actions provided in the list as well as onetime overrides provided.
        /// </summary>
        /// <param name="actionsToBeDeleted"></param>
        /// <param name="deleteRequest"></param>
        /// <param name="deleteOnetimeOverrides"></param>
        /// <param name="deviceStateEntity"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task DeleteActionsAndOverridesAsync(List<ActionModel> actionsToBeDeleted,
            ResourceActionOrOverrideDeleteRequest deleteRequest,
            bool deleteOnetimeOverrides,
            DeviceStateEntity deviceStateEntity,
            CancellationToken cancellationToken)
        {
            if (actionsToBeDeleted.Count > 0)
            {
                logger.LogDebug("Actions to be deleted {@ActionsToBeDeleted}",
                    actionsToBeDeleted);
                await actionProvider.DeleteActionsAsync(actionsToBeDeleted, cancellationToken).ConfigureAwait(false);
                await eventLogProvider.BuildAndPublishActionDeleteEventAsync(
                    actionsToBeDeleted,
                    new List<DeviceStateEntity>() { deviceStateEntity },
                    ActionStatusReason.ActionRemovedDueToOverrideDeleteAPICall,
                    cancellationToken)
                    .ConfigureAwait(false);
            }

            if (deleteOnetimeOverrides)
            {
                //Delete associated onetime overrides if any action is also deleted (or) on 0 matching actions.
                if (actionsToBeDeleted.Count > 0 || deleteRequest.Resources == null || deleteRequest.Resources.Count == 0)
                {
                    var overridesForDeviceUser = (await overrideRepository.LoadAllOverrideAsync(new QueryFilterAttributeModel()
                    {
                        UserUuid = deleteRequest.UserUuid,
                        DeviceUuid = deleteRequest.DeviceUuid,
                        TenantUuid = deleteRequest.TenantUuid,
                    }, cancellationToken).ConfigureAwait(false))
                            .Where(o => o.OverrideType == Entity.Overrides.OverrideType.ONE_TIME);
                    var onetimeOverridesToBeDeleted = new List<Override>();

                    if (deleteRequest.Resources == null || deleteRequest.Resources.Count == 0)
                    {
                        //Delete all onetime overrides
                        onetimeOverridesToBeDeleted.AddRange(overridesForDeviceUser);
                    }
                    else if (actionsToBeDeleted.Count > 0)
                    {
                        //Delete only onetime overrides associated with matching actions.
                        onetimeOverridesToBeDeleted = overridesForDeviceUser.Where(overrideEntity =>
                                    deleteRequest.Resources.Any((res) => res.ResourceUuid == overrideEntity.ResourceUuid
                                    && VersionHelper.Equals(res.Version, overrideEntity.Version, true, overrideEntity.ResourceType)
                                    && (string.IsNullOrWhiteSpace(res.Target)
                                            || res.Target.Equals(overrideEntity.Target, StringComparison.OrdinalIgnoreCase)))).ToList();
                    }

                    if (onetimeOverridesToBeDeleted.Count > 0)
                    {
                        logger.LogDebug("Overrides to be deleted {@OverridesToBeDeleted}",
                            onetimeOverridesToBeDeleted);
                        await overrideRepository.DeleteAsync(onetimeOverridesToBeDeleted, cancellationToken).ConfigureAwait(false);
                    }
                }
            }
        }


        /// <summary>
        /// This Method publishes Action Events to Kafka
        /// </summary>
        /// <param name="actions"></param>
        /// <param name="deviceStateList"></param>
        /// <param name="cancellationToken"></param>
        private async Task PublishActionEvents(List<ActionModel> actions,
            List<DeviceStateEntity> deviceStateList,
            CancellationToken cancellationToken)
        {
            var actionsToBePublished = actions
                .Where(action => action.ActionCategory != ActionCategory.ADMIN_ACTION)
                .ToList();
            var publishResult = await actionEventPublisher.PublishAsync(actionsToBePublished,
                deviceStateList, cancellationToken)
                .ConfigureAwait(false);
            if (publishResult.IsFailure)
            {
                if (publishResult.ErrorInfo.Exception != null)
                    logger.LogError(publishResult.ErrorInfo.Exception,
                        $"Exception encountered and being ignored in ActionService when trying to publish device actions list to Kafka.");
                else
                    logger.LogError(
                        $"Error with reason {{Reason}} encountered and being ignored in ActionService when trying to publish device actions list to Kafka.",
                        publishResult.ErrorInfo.Reason);
            }
        }

        /// <summary>
        /// Method to add new actions to the existing map.
        /// </summary>
        /// <param name="existingActionMap"></param>
        /// <param name="actions"></param>
        private void UpdateExistingActionMap(Dictionary<Guid, ActionModel> existingActionMap,
            IEnumerable<ActionModel> actions)
        {
            foreach (var action in actions)
            {
                if (!existingActionMap.ContainsKey(action.ActionUuid))
                {
                    // clone the action and add it to the existing action's dictionary
                    var actionClone = action.DeepClone();
                    existingActionMap.Add(action.ActionUuid, actionClone);
                }
            }
        }

        /// <summary>
        /// Method to check and fetch matching action
        /// </summary>
        /// <param name="updatedActionStoreEntities"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="cancellationToken"></param>
        private async Task<List<(ActionModel updatedActionStoreEntity, ActionModel existingAction)>> FetchMatchingActions(
            List<ActionModel> updatedActionStoreEntities,
            Guid deviceUuid,
            CancellationToken cancellationToken)
        {
            IEnumerable<ActionModel> existingActions = Enumerable.Empty<ActionModel>();
            List<(ActionModel updatedActionStoreEntity, ActionModel existingAction)> matchingActionSet = new List<(ActionModel updatedActionStoreEntity, ActionModel existingAction)>();
            try
            {
                existingActions = await actionProvider
                            .LoadAllActionsAsync(new List<Guid> { deviceUuid }, cancellationToken)
                            .ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                logger.LogError(
                "Exception encountered while fetching records from DB for event log publish {@exp}", ex);
            }
            foreach (var updatedAction in updatedActionStoreEntities)
            {
                var existingModel = existingActions.FirstOrDefault(a => a.ActionUuid == updatedAction.ActionUuid);
                if (existingModel != null)
                {
                    // to make sure updatedActionStoreEntity has same action uuid as existing action.
                    updatedAction.ActionUuid = existingModel.ActionUuid;
                    matchingActionSet.Add((updatedAction, existingModel));
                }
            }
            return matchingActionSet;
        }

        /// <summary>
        /// Method to Update Action Lists to be saved to Device actions table
        /// </summary>
        /// <param name="resourceActions"></param>
        /// <param name="actionDic"></param>
        /// <param name="actions"></param>
        private void UpdateActionLists(List<ActionModel> resourceActions,
               Dictionary<Guid, ActionModel> actionDic,
               IOrderedEnumerable<ActionModel> actions)
        {
            foreach (var action in actions)
            {
                // Last Modified time should be UTC to check if REMOVE action is stale
                action.LastModifiedTime = DateTime.UtcNow;
                if (action.ResourceUuid == Guid.Empty)
                {
                    resourceActions.Add(action);
                }
                else if (actionDic.ContainsKey(action.ResourceUuid))
                {
                    if (action.ActionType.EqualsIgnoreCase("REMOVE") &&
                        !actionDic[action.ResourceUuid].ActionType.EqualsIgnoreCase("REMOVE"))
                    {
                        //If the current action is Remove, then we should pick it irrespective of the Action Status
                        actionDic[action.ResourceUuid] = action;
                    }
                    else if (action.ActionType.EqualsIgnoreCase(actionDic[action.ResourceUuid].ActionType))
                    {
                        // in case the action already exists, just update the source list and meta data.
                        UpdateActionSourceAndMetaData(action, actionDic[action.ResourceUuid]);
                    }
                }
                else
                {
                    actionDic[action.ResourceUuid] = action;
                }
            }
        }

        /// <summary>
        /// Method to update Action Source and Action Metadata
        /// </summary>
        /// <param name="incomingAction"></param>
        /// <param name="existingAction"></param>
        private void UpdateActionSourceAndMetaData(ActionModel incomingAction, ActionModel existingAction)
        {
            logger.LogDebug("Updating metadata and sources for {@ExistingAction} from incoming action {@IncomingAction}",
                existingAction,
                incomingAction);
            // merge the source and metadata keys to create a single list of sources and metadata
            var existingActionSources = existingAction.Sources != null ?
                JsonConvert.DeserializeObject<List<Source>>(existingAction.Sources) : new List<Source>();
            var incomingActionSources = incomingAction.Sources != null ?
                JsonConvert.DeserializeObject<List<Source>>(incomingAction.Sources) : new List<Source>();

            // Append new Sources existingAction
            existingAction.Sources = existingActionSources.Union(incomingActionSources).ToJson();

            // add new metadata from action to the existing action
            var existingMetaData = existingAction.MetaData != null ?
                JsonConvert.DeserializeObject<Dictionary<string, string>>(existingAction.MetaData) : new Dictionary<string, string>();
            var incommingMetaData = incomingAction.MetaData != null ?
                JsonConvert.DeserializeObject<Dictionary<string, string>>(incomingAction.MetaData) : new Dictionary<string, string>();

            // Add only new key-value pair from the new action into the existing action.
            var metadataToAdd = incommingMetaData.Where(x => !existingMetaData.ContainsKey(x.Key));

            existingAction.MetaData = JsonConvert
                .SerializeObject(existingMetaData.Concat(metadataToAdd).ToDictionary(x => x.Key, x => x.Value));
        }
    }
}
