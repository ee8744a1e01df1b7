/*
 * Converts between the AdminAction shape and the generic ActionModel, with metadata stored as a
 * JSON string on the model and as a string dictionary on AdminAction. The list helpers return lazy
 * Select sequences, so the mapping runs again each time the result is enumerated. When
 * ToActionModel is used through them, each pass stamps a fresh DateTime.UtcNow.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Mapper
{
    public static class AdminActionMapperExtensions
    {
        public static IEnumerable<AdminAction> ToAdminActions(this IEnumerable<ActionModel> actionModels)
        {
            return actionModels.Select(x => x.ToAdminAction());
        }

        public static IEnumerable<ActionModel> ToActionModels(this IEnumerable<AdminAction> adminActions)
        {
            return adminActions.Select(x => x.ToActionModel());
        }

        /// <summary>
        /// Builds a new model for an incoming admin action: the status is always INITIALIZED and
        /// the time is the current UTC time, whatever the source held. Null or empty metadata is
        /// stored as the JSON text of an empty dictionary rather than null.
        /// </summary>
        public static ActionModel ToActionModel(this AdminAction adminAction)
        {
            return new ActionModel
            {
                ActionUuid = adminAction.Uuid,
                DeviceUuid = adminAction.DeviceUuid,
                UserUuid = adminAction.UserUuid,
                TenantUuid = adminAction.TenantUuid,
                ActionType = adminAction.Action,
                ActionCategory = adminAction.ActionCategory,
                MetaData = (adminAction.Metadata == null || adminAction.Metadata.Count == 0) ? JsonConvert.SerializeObject(new Dictionary<string, string>()) : JsonConvert.SerializeObject(adminAction.Metadata),
                Status = ActionStatus.INITIALIZED,
                LastModifiedTime = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Null TenantUuid becomes Guid.Empty. A null or empty MetaData string becomes an empty
        /// dictionary, but the text "null" deserializes to a null dictionary.
        /// </summary>
        public static AdminAction ToAdminAction(this ActionModel actionModel)
        {
            return new AdminAction
            {
                Uuid = actionModel.ActionUuid,
                Action = actionModel.ActionType,
                ActionCategory = actionModel.ActionCategory,
                DeviceUuid = actionModel.DeviceUuid,
                UserUuid = actionModel.UserUuid,
                TenantUuid = actionModel.TenantUuid ?? Guid.Empty,
                Metadata = string.IsNullOrEmpty(actionModel.MetaData) ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(actionModel.MetaData),
                ModifiedAt = actionModel.LastModifiedTime,
                Status = actionModel.Status,
                StatusReason = actionModel.StatusReason
            };
        }
    }
}
