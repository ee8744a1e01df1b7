/*
 * Converts admin actions between AdminActionModel and its stored form AdminActionEntity, using
 * System.Text.Json. ActionType is stored as a description string produced by ToDescriptionString
 * and read back with ToAdminActionTypeFromDescription, so those two conversions must stay inverse
 * to each other. Audit and Metadata are stored as JSON text. Null input sequences yield empty
 * lists instead of throwing.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Mapper
{
    using System.Collections.Generic;
    using System.Text.Json;
    using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;

    public static class AdminActionV2MapperExtensions
    {
        public static List<AdminActionEntity> ToAdminActionEntities(this IEnumerable<AdminActionModel> actionModels)
        {
            if (actionModels == null)
            {
                return new List<AdminActionEntity>();
            }

            return actionModels.Select(x => x.ToAdminActionEntity()).ToList();
        }

        /// <summary>
        /// A null Audit is stored as null, but null Metadata is stored as the text of an empty
        /// dictionary. As a result, that metadata comes back as an empty dictionary, not null, on
        /// the next read.
        /// </summary>
        public static AdminActionEntity ToAdminActionEntity(this AdminActionModel actionModel)
        {
            return new AdminActionEntity
            {
                AdminActionId = actionModel.AdminActionId,
                Uuid = actionModel.Uuid,
                ActionType = actionModel.ActionType.ToDescriptionString(),
                DeviceUuid = actionModel.DeviceUuid,
                UserUuid = actionModel.UserUuid,
                TenantUuid = actionModel.TenantUuid,
                StatusReason = actionModel.StatusReason,
                Status = actionModel.Status,
                LastModifiedTime = actionModel.LastModifiedTime,
                Audit = actionModel.Audit != null ? JsonSerializer.Serialize(actionModel.Audit) : null,
                Metadata = JsonSerializer.Serialize(actionModel.Metadata ?? new Dictionary<string, string>()),
                IsActive = actionModel.IsActive,
                MetadataHash = actionModel.MetadataHash
            };
        }

        public static List<AdminActionModel> ToAdminActionModels(this IEnumerable<AdminActionEntity> actionEntities)
        {
            if (actionEntities == null)
                return new List<AdminActionModel>();
            
            return actionEntities.Select(x => x.ToAdminActionModel()).ToList();
        }

        /// <summary>
        /// An empty or null Audit or Metadata column maps to null. Any other text must be valid
        /// JSON for its target type or JsonSerializer throws.
        /// </summary>
        public static AdminActionModel ToAdminActionModel(this AdminActionEntity actionEntity)
        {
            return new AdminActionModel
            {
                AdminActionId = actionEntity.AdminActionId,
                Uuid = actionEntity.Uuid,
                ActionType = actionEntity.ActionType.ToAdminActionTypeFromDescription(),
                DeviceUuid = actionEntity.DeviceUuid,
                UserUuid = actionEntity.UserUuid,
                TenantUuid = actionEntity.TenantUuid,
                StatusReason = actionEntity.StatusReason,
                Status = actionEntity.Status,
                LastModifiedTime = actionEntity.LastModifiedTime,
                Audit = string.IsNullOrEmpty(actionEntity.Audit) ? null : JsonSerializer.Deserialize<AuditContext>(actionEntity.Audit),
                Metadata = string.IsNullOrEmpty(actionEntity.Metadata) ? null : JsonSerializer.Deserialize<Dictionary<string, string>>(actionEntity.Metadata),
                IsActive = actionEntity.IsActive,
                MetadataHash = actionEntity.MetadataHash
            };
        }
    }
}
