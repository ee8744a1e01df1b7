/*
 * Turns a device's resource actions into ActionModel records, one per ResourceAction, in input
 * order. User, device and tenant identifiers come from the device state. Resource identity, type
 * and action come from each item. The optional source, target and version properties, the policy
 * and the whole property map are written into the model's string fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class ResourceActionExtensions
    {
        public static List<ActionModel> GetActionModel(this List<ResourceAction> resourceActions, DeviceStateEntity deviceState)
        {
            // Every generated model shares these three device-state values; only the per-item
            // fields differ.
            var userUuid = deviceState.EnrollmentUserUuid;
            var deviceUuid = deviceState.Uuid;
            var tenantUuid = deviceState.TenantUuid;

            var actions = new List<ActionModel>();

            foreach (var item in resourceActions)
            {
                // A missing source leaves source null, which becomes an empty Source below.
                item.Properties.TryGetValue("source", out var source);
                // Target falls back to an empty string but Version falls back to null when absent.
                // Policy is serialized with default options, while Sources and MetaData use the
                // snake_case DefaultSerializerOptions.
                var actionModel = new ActionModel
                {
                    UserUuid = userUuid,
                    DeviceUuid = deviceUuid,
                    TenantUuid = tenantUuid,
                    ResourceUuid = item.ResourceUuid,
                    ResourceType = item.Type,
                    ActionType = item.Action,
                    Source = source ?? string.Empty,
                    Sources = string.IsNullOrWhiteSpace(source) ? string.Empty : JsonSerializer.Serialize(
                        new List<Source>
                        {
                            new ()
                            {
                                Type = source
                            }
                        }, JsonUtility.DefaultSerializerOptions),
                    Target = item.Properties.TryGetValue("target", out var target) ? target : string.Empty,
                    Version = item.Properties.TryGetValue("version", out var version) ? version : null,
                    Policy = item.Policy != null ? JsonSerializer.Serialize(item.Policy) : string.Empty,
                    ActionCategory = ActionCategory.RESOURCE_ACTION,
                    MetaData = item.Properties != null ? JsonSerializer.Serialize(item.Properties, JsonUtility.DefaultSerializerOptions) : string.Empty
                };

                // The item's own Sources list is always written. When a source property exists,
                // one extra entry of that type is appended; for example, item Sources [{type: A}]
                // with source B yields [{type: A}, {type: B}].
                if (string.IsNullOrEmpty(source))
                {
                    actionModel.Sources = JsonSerializer.Serialize(item.Sources, JsonUtility.DefaultSerializerOptions);
                }
                else
                {
                    actionModel.Sources = JsonSerializer.Serialize(
                        item.Sources.AsEnumerable().Concat(new List<Source>() { new() { Type = source } }),
                        JsonUtility.DefaultSerializerOptions);
                }

                actions.Add(actionModel);
            }

            return actions;
        }
    }
}
