/*
 * Produces a copy of an ActionModel by building a new instance and assigning each listed property
 * from the source. The result is a separate object, so reassigning a property on the copy leaves
 * the original untouched.
 */
using System.Text.Json;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions;

#nullable enable

internal static class ModelExtensions
{
    public static ActionModel DeepClone(this ActionModel action)
    {
        // A property is copied only if it is named here. Any ActionModel property left out of this
        // list keeps its default value on the copy, so new properties must be added here too.
        return new ActionModel
        {
            ActionUuid = action.ActionUuid,
            UserUuid = action.UserUuid,
            DeviceUuid = action.DeviceUuid,
            ResourceUuid = action.ResourceUuid,
            ActionCategory = action.ActionCategory,
            MetaData = action.MetaData,
            ResourceType = action.ResourceType,
            ActionType = action.ActionType,
            Target = action.Target,
            LastModifiedTime = action.LastModifiedTime,
            Status = action.Status,
            StatusReason = action.StatusReason,
            StatusReasonDescription = action.StatusReasonDescription,
            Version = action.Version,
            ActionId = action.ActionId,
            ActionStatusId = action.ActionStatusId,
            ActionTypeLegacy = action.ActionTypeLegacy,
            IsGeneratedByOnetimeOverride = action.IsGeneratedByOnetimeOverride,
            Policy = action.Policy,
            Source = action.Source,
            Sources = action.Sources,
            TenantUuid = action.TenantUuid
        };
    }
}
