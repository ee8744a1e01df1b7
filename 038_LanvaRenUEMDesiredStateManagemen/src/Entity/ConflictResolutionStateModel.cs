/*
 * Flattens an action into the state used for conflict resolution. One factory reads a
 * ResourceAction whose policy, sources and properties are already parsed. The other reads an
 * ActionModel whose policy, sources and metadata arrive as JSON strings. Both set identifier and
 * version to empty strings and stamp the current UTC time, filling package identifier and version
 * only for APPS. The nested comparer orders models by version, with nulls first.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class ConflictResolutionStateModel
    {
        public Guid DeviceUuid { get; set; }

        public Guid UserUuid { get; set; }

        public Guid TenantUuid { get; set; }

        public ResourceType ResourceType { get; set; }

        /// <summary>
        /// This field would always hold the package identifier for an app
        /// </summary>
        public string ResourceIdentifier { get; set; }
        public string ActionType { get; set; }

        public ActionStatus ActionStatus { get; set; }

        public Guid ResourceUuid { get; set; }

        public string Version { get; set; }

        public List<Source> Sources { get; set; }

        public ResourcePolicy Policy { get; set; }

        public DateTime LastModifiedTime { get; set; }

        /// <summary>
        /// Status always starts as INITIALIZED, whatever the source action holds; tenant, device
        /// and user UUIDs stay unset.
        /// </summary>
        public static ConflictResolutionStateModel CreateFromAction(ResourceAction action)
        {
            var conflictResolutionStateModel = new ConflictResolutionStateModel
            {
                Policy = action.Policy,
                Sources = action.Sources,
                ActionStatus = ActionStatus.INITIALIZED,
                ActionType = action.Action,
                ResourceType = action.Type,
                ResourceIdentifier = string.Empty,
                Version = string.Empty,
                ResourceUuid = action.ResourceUuid,
                LastModifiedTime = DateTime.UtcNow
            };

            // Only APPS read properties, so other types keep empty strings; Properties must be
            // non-null here. Example: properties with package_identifier "p" and no version give
            // ResourceIdentifier "p" and Version "".
            if (conflictResolutionStateModel.ResourceType == ResourceType.APPS)
            {
                conflictResolutionStateModel.ResourceIdentifier =
                    action.Properties.TryGetValue("package_identifier", out var package) ? package : string.Empty;
                
                conflictResolutionStateModel.Version =
                    action.Properties.TryGetValue("version", out var version) ? version : string.Empty;
            }

            return conflictResolutionStateModel;
        }

        /// <summary>
        /// Unlike the other overload, this copies the action's status. Blank or whitespace strings
        /// become null instead of being parsed, while non-blank invalid JSON makes JsonConvert
        /// throw.
        /// </summary>
        public static ConflictResolutionStateModel CreateFromAction(LanvaRen.UEM.DesiredStateManagement.Entity.Action.ActionModel action)
        {
            ResourcePolicy policy = string.IsNullOrWhiteSpace(action.Policy) ? null : JsonConvert.DeserializeObject<ResourcePolicy>(action.Policy);

            List<Source> sources = string.IsNullOrWhiteSpace(action.Sources) ? null : JsonConvert.DeserializeObject<List<Source>>(action.Sources);

            // Metadata is parsed for every resource type but only read for APPS.
            Dictionary<string, string> metadata = string.IsNullOrWhiteSpace(action.MetaData) ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(action.MetaData);


            var conflictResolutionStateModel = new ConflictResolutionStateModel
            {
                ResourceUuid = action.ResourceUuid,
                ActionStatus = action.Status,
                ActionType = action.ActionType,
                ResourceType = action.ResourceType,
                ResourceIdentifier = string.Empty,
                Version = string.Empty,
                Policy = policy,
                Sources = sources,
                LastModifiedTime = DateTime.UtcNow
            };

            if (conflictResolutionStateModel.ResourceType == ResourceType.APPS)
            {
                // When metadata is null the comparison gives null, and "== true" sends both null
                // and false to the empty string.
                conflictResolutionStateModel.ResourceIdentifier =
                    metadata?.TryGetValue("package_identifier", out var package) == true ? package : string.Empty;

                conflictResolutionStateModel.Version =
                    metadata?.TryGetValue("version", out var version) == true ? version : string.Empty;
            }

            return conflictResolutionStateModel;
        }
        public class ConflictResolutionStateModelComparer : IComparer<ConflictResolutionStateModel>
        {
            public int Compare(ConflictResolutionStateModel x, ConflictResolutionStateModel y)
            {
                // Nulls sort before any instance, and two nulls compare equal.
                if (x == null)
                {
                    return y == null ? 0 : -1;
                }

                if (y == null)
                {
                    return 1;
                }

                // Always compares as APPS with the third argument false, whatever the models'
                // resource types are.
                return VersionHelper.Compare(x.Version, y.Version, false, ResourceType.APPS);
            }
        }
    }

}
