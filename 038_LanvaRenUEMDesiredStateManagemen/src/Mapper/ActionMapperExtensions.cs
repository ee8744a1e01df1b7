/*
 * Converts actions between their stored forms (ActionEntity, UnifiedActionEntity) and the
 * ActionModel used by callers, and builds ActionStatusUpdateResult records that describe a status
 * change. An entity may carry its status in a nested ActionStatusEntity; the model keeps status,
 * time and status id flat, so the two directions split and merge those fields. Metadata is a JSON
 * string on entities and models but a string dictionary on unified models and update results, so
 * Newtonsoft.Json converts it at those points. The list helpers apply the single-item mappers and
 * build the list at once with ToList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Mapper
{
    public static class ActionMapperExtensions
    {
        public static List<ActionEntity> ToActionEntities(this IEnumerable<ActionModel> actionModels)
        {
            // A null sequence makes Select throw ArgumentNullException; there is no guard that
            // returns an empty list.
            return actionModels.Select(x => x.ToActionEntity()).ToList();
        }

        public static List<ActionModel> ToActionModels(this IEnumerable<ActionEntity> actionEntities)
        {
            return actionEntities.Select(x => x.ToActionModel()).ToList();
        }

        public static List<UnifiedActionModel> ToUnifiedActionModels(this IEnumerable<UnifiedActionEntity> actionEntities)
        {
            // Both metadata columns are parsed here. A null column becomes an empty string,
            // Newtonsoft returns null for empty input or the JSON literal null, and the ?? turns
            // that into an empty dictionary, so callers never see a null dictionary. Malformed
            // JSON throws and fails the whole list.
            return actionEntities.Select(x => new UnifiedActionModel
            {
                ActionId = x.ActionId,
                ActionUuid = x.ActionUuid,
                ActionCategory = x.ActionCategory,
                Action = x.Action,
                DeviceUuid = x.DeviceUuid,
                UserUuid = x.UserUuid,
                TenantUuid = x.TenantUuid,
                Properties = JsonConvert.DeserializeObject<Dictionary<string,string>>(x.MetaData ?? string.Empty) ?? new Dictionary<string, string>(),
                AdminActionProperties = JsonConvert.DeserializeObject<Dictionary<string,string>>(x.AdminActionMetaData ?? string.Empty) ?? new Dictionary<string, string>(),
                Policy = x.Policy,
                ResourceType = x.ResourceType,
                ResourceUuid = x.ResourceUuid,
                Source = x.Source,
                Sources = x.Sources,
                ActionStatus = x.ActionStatus,
                AdminActionStatus = x.AdminActionStatus,
                StatusReason = x.StatusReason,
                AdminActionStatusReason = x.AdminActionStatusReason,
                Target = x.Target,
                Version = x.Version,
                LastModifiedTime = x.LastModifiedTime,
                Audit = x.Audit
            }).ToList();
        }

        /// <summary>
        /// Status and LastModifiedTime are written twice: onto the entity itself and onto a new
        /// nested ActionStatusEntity. That nested entity shares ActionId with its parent and takes
        /// the model's ActionStatusId, which is 0 when the model came from an entity with no nested
        /// status.
        /// </summary>
        public static ActionEntity ToActionEntity(this ActionModel actionModel)
        {
            return new ActionEntity
            {
                ActionId = actionModel.ActionId,
                ActionUuid = actionModel.ActionUuid,
                ActionCategory = actionModel.ActionCategory,
                ActionType = actionModel.ActionType,
                ActionTypeLegacy = actionModel.ActionTypeLegacy,
                DeviceUuid = actionModel.DeviceUuid,
                UserUuid = actionModel.UserUuid,
                TenantUuid = actionModel.TenantUuid,
                MetaData = actionModel.MetaData,
                Policy = actionModel.Policy,
                ResourceType = actionModel.ResourceType,
                ResourceUuid = actionModel.ResourceUuid,
                Source = actionModel.Source,
                Sources = actionModel.Sources,
                StatusReason = actionModel.StatusReason,
                Target = actionModel.Target,
                Version = actionModel.Version,
                Status = actionModel.Status,
                LastModifiedTime = actionModel.LastModifiedTime,
                ActionStatus = new ActionStatusEntity
                {
                    ActionStatusId = actionModel.ActionStatusId,
                    ActionId = actionModel.ActionId,
                    Status = actionModel.Status,
                    LastModifiedTime = actionModel.LastModifiedTime,
                },
                StatusReasonDescription = actionModel.StatusReasonDescription,
            };
        }

        /// <summary>
        /// The reverse of ToActionEntity. Every field except the three status fields is copied
        /// directly, and those three are chosen below.
        /// </summary>
        public static ActionModel ToActionModel(this ActionEntity actionEntity)
        {
            var actionModel = new ActionModel
            {
                ActionId = actionEntity.ActionId,
                ActionUuid = actionEntity.ActionUuid,
                ActionCategory = actionEntity.ActionCategory,
                ActionType = actionEntity.ActionType,
                ActionTypeLegacy = actionEntity.ActionTypeLegacy,
                DeviceUuid = actionEntity.DeviceUuid,
                UserUuid = actionEntity.UserUuid,
                TenantUuid = actionEntity.TenantUuid,
                MetaData = actionEntity.MetaData,
                Policy = actionEntity.Policy,
                ResourceType = actionEntity.ResourceType,
                ResourceUuid = actionEntity.ResourceUuid,
                Source = actionEntity.Source,
                Sources = actionEntity.Sources,
                StatusReason = actionEntity.StatusReason,
                Target = actionEntity.Target,
                Version = actionEntity.Version,
                StatusReasonDescription = actionEntity.StatusReasonDescription,
            };

            // The nested status entity wins over the entity's own columns. For example, an entity
            // with Status X and a nested status with Status Y yields a model with Status Y and the
            // nested row's id.
            if(actionEntity.ActionStatus != null)
            {
                actionModel.Status = actionEntity.ActionStatus.Status;
                actionModel.LastModifiedTime = actionEntity.ActionStatus.LastModifiedTime;
                actionModel.ActionStatusId = actionEntity.ActionStatus.ActionStatusId;
            } else
            {
                actionModel.Status = actionEntity.Status;
                actionModel.LastModifiedTime = actionEntity.LastModifiedTime;
                // Without a nested status there is no status row id, so 0 marks its absence.
                // ToActionEntity then carries that 0 into the nested entity it creates.
                actionModel.ActionStatusId = 0;
            }

            return actionModel;
        }

        /// <summary>
        /// Rebuilds a model from an update result, taking the New* status fields as the current
        /// status. The metadata dictionary is serialized back to a JSON string; a null dictionary
        /// becomes the text "null", not an empty object.
        /// </summary>
        public static ActionModel ToActionModel(this ActionStatusUpdateResult actionStatusUpdateResult)
        {
            var actionModel = new ActionModel
            {
                ActionId = actionStatusUpdateResult.ActionId,
                ActionUuid = actionStatusUpdateResult.ActionUuid,
                ActionCategory = actionStatusUpdateResult.ActionCategory,
                ActionType = actionStatusUpdateResult.ActionType,
                DeviceUuid = actionStatusUpdateResult.DeviceUuid,
                UserUuid = actionStatusUpdateResult.UserUuid,
                TenantUuid = actionStatusUpdateResult.TenantUuid,
                MetaData = JsonConvert.SerializeObject(actionStatusUpdateResult.MetaData),
                Policy = actionStatusUpdateResult.Policy,
                Source = actionStatusUpdateResult.Source,
                Sources = actionStatusUpdateResult.Sources,
                Status = actionStatusUpdateResult.NewStatus,
                LastModifiedTime = actionStatusUpdateResult.LastModifiedTime,
                StatusReason = actionStatusUpdateResult.NewStatusReason,
                Target = actionStatusUpdateResult.Target,
                Version = actionStatusUpdateResult.Version,
                StatusReasonDescription = actionStatusUpdateResult.NewStatusReasonDescription,
            };

            // ResourceType and ResourceUuid are nullable on the result. They are copied only when
            // present; otherwise the model keeps its default values.
            if (actionStatusUpdateResult.ResourceType != null) {
                actionModel.ResourceType = actionStatusUpdateResult.ResourceType.Value;
            }

            if (actionStatusUpdateResult.ResourceUuid != null)
            {
                actionModel.ResourceUuid = actionStatusUpdateResult.ResourceUuid.Value;
            }
            return actionModel;
        }

        /// <summary>
        /// Pairs the action after the update with the action before it. The New* fields come from
        /// updatedAction, and the Old* fields are filled only when existingAction is given.
        /// </summary>
        public static ActionStatusUpdateResult ToActionStatusUpdateResult(this ActionModel updatedAction, ActionModel existingAction, bool updateSuccessful)
        {
            var actionStatusUpdateResult = new ActionStatusUpdateResult
            {
                ActionId = updatedAction.ActionId,
                ActionUuid = updatedAction.ActionUuid,
                UserUuid = updatedAction.UserUuid,
                DeviceUuid = updatedAction.DeviceUuid,
                TenantUuid = updatedAction.TenantUuid,
                ResourceType = updatedAction.ResourceType,
                ActionType = updatedAction.ActionType,
                Source = updatedAction.Source,
                Sources = updatedAction.Sources,
                Target = updatedAction.Target,
                Version = updatedAction.Version,
                Policy = updatedAction.Policy,
                ActionCategory = updatedAction.ActionCategory,
                ResourceUuid = updatedAction.ResourceUuid,
                NewStatus = updatedAction.Status,
                NewStatusReason = updatedAction.StatusReason,
                NewStatusReasonDescription = updatedAction.StatusReasonDescription,
                LastModifiedTime = updatedAction.LastModifiedTime,
                UpdateSuccessful = updateSuccessful,
            };

            // With no existing action, OldStatus, OldStatusReason and OldStatusReasonDescription
            // keep their defaults, so a result can describe a newly created action.
            if (existingAction != null)
            {
                actionStatusUpdateResult.OldStatus = existingAction.Status;
                actionStatusUpdateResult.OldStatusReason = existingAction.StatusReason;
                actionStatusUpdateResult.OldStatusReasonDescription = existingAction.StatusReasonDescription;
            }

            // Metadata is parsed only when it holds non-blank text, so an empty or whitespace
            // string leaves MetaData unset. The stored text "null" passes this check and still
            // deserializes to null.
            if (!string.IsNullOrWhiteSpace(updatedAction.MetaData))
            {
                actionStatusUpdateResult.MetaData = JsonConvert.DeserializeObject<Dictionary<string, string>>(updatedAction.MetaData);
            }

            return actionStatusUpdateResult;
        }

        /// <summary>
        /// Builds one result for each non-admin action and looks up its prior state by ActionUuid.
        /// Admin actions are dropped entirely, so the output can be shorter than the input.
        /// </summary>
        public static List<ActionStatusUpdateResult> ToActionStatusUpdateResults(this IEnumerable<ActionModel> updatedActions, IDictionary<Guid, ActionModel> existingActionModelMap, bool updateSuccessful)
        {
            return updatedActions.Where(a =>  a.ActionCategory != ActionCategory.ADMIN_ACTION).Select(a =>
            {
                // TryGetValue sets existingAction to null when the UUID is missing from the map,
                // and ToActionStatusUpdateResult then leaves the Old* fields unset. If the same
                // UUID appears twice in updatedActions, both results get the same existing action.
                existingActionModelMap.TryGetValue(a.ActionUuid, out var existingAction);
                return ToActionStatusUpdateResult(a, existingAction, updateSuccessful);
            }).ToList();
        }
    }
}
