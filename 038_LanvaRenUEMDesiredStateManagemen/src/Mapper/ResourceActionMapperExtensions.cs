/*
 * Converts between ActionEntity rows, which hold policy, metadata and sources as JSON text, and
 * ResourceAction objects, using Newtonsoft.Json in both directions. Reading substitutes empty
 * objects for null or empty text. Writing serializes an empty object when a part is null, so these
 * three JSON fields are not null when written here. The sequence overloads are lazy Select
 * projections, so the mapping runs again each time a result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
namespace LanvaRen.UEM.DesiredStateManagement.Mapper
{
    using System.Collections.Generic;
    using System.Linq;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Utilities;

    public static class ResourceActionMapperExtensions
    {
        public static IEnumerable<ResourceAction> ToResourceActions(this IEnumerable<ActionEntity> actionEntities)
        {
            return actionEntities.Select(x => x.ToResourceAction());
        }

        public static ResourceAction ToResourceAction(this ActionEntity actionEntity)
        {
            return new ResourceAction(actionEntity.StatusReasonDescription)
            {
                ResourceUuid = actionEntity.ResourceUuid,
                ActionUuid = actionEntity.ActionUuid,
                Type = actionEntity.ResourceType,
                Action = actionEntity.ActionType,
                Policy = string.IsNullOrEmpty(actionEntity.Policy)
                    ? new ResourcePolicy()
                    : JsonConvert.DeserializeObject<ResourcePolicy>(actionEntity.Policy),
                Properties = string.IsNullOrEmpty(actionEntity.MetaData) ?
                new Dictionary<string, string>()
                : JsonConvert.DeserializeObject<Dictionary<string, string>>(actionEntity.MetaData),
                Sources = string.IsNullOrEmpty(actionEntity.Sources)
                    ? new List<Source>()
                    : JsonConvert.DeserializeObject<List<Source>>(actionEntity.Sources),
                IsGeneratedByOnetimeOverride = ResourceActionHelper.GetBoolValueForKey(actionEntity.MetaData ?? string.Empty, "IsGeneratedByOnetimeOverride"),
                Status = actionEntity.Status,
                StatusReason = actionEntity.StatusReason
            };
        }

        public static IEnumerable<ActionEntity> ToActionEntities(this IEnumerable<ResourceAction> resourceActions)
        {
            return resourceActions.Select(x => x.ToActionEntity());
        }

        /// <summary>
        /// IsGeneratedByOnetimeOverride has no field of its own here; it is read back later only if
        /// Properties carries that key, because MetaData is built from Properties.
        /// </summary>
        public static ActionEntity ToActionEntity(this ResourceAction resourceAction)
        {
            return new ActionEntity()
            {
                ResourceUuid = resourceAction.ResourceUuid,
                ResourceType = resourceAction.Type,
                ActionType = resourceAction.Action,
                Policy = resourceAction.Policy != null
                    ? JsonConvert.SerializeObject(resourceAction.Policy)
                    : JsonConvert.SerializeObject(new ResourcePolicy()),
                MetaData = resourceAction.Properties != null
                    ? JsonConvert.SerializeObject(resourceAction.Properties)
                    : JsonConvert.SerializeObject(new Dictionary<string, string>()),
                Sources = resourceAction.Sources != null
                    ? JsonConvert.SerializeObject(resourceAction.Sources)
                    : JsonConvert.SerializeObject(new List<Source>()),
                Status = resourceAction.Status,
                StatusReason = resourceAction.StatusReason,
                ActionUuid = resourceAction.ActionUuid,
                StatusReasonDescription = resourceAction.StatusReasonDescription
            };
        }
    }
}
