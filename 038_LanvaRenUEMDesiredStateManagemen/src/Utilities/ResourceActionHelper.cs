using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public static class ResourceActionHelper
    {
        public static bool CompareBundleIdAndVersionForApp(IDictionary<string, string> existingProperties, IDictionary<string, string> newProperties)
        {
            if(existingProperties == null || newProperties == null)
            {
                return false;
            }

            return CompareApplicationBundleId(existingProperties, newProperties)
                && CompareApplicationVersion(existingProperties, newProperties);
        }

        public static bool IsNewSource(string existingSourceList, string newSources)
        {
            List<Source> existingSources = string.IsNullOrWhiteSpace(existingSourceList)
                ? new List<Source>()
                : JsonConvert.DeserializeObject<List<Source>>(existingSourceList);
            List<Source> requestSources = JsonConvert.DeserializeObject<List<Source>>(newSources ?? string.Empty);

            // only support one source at this moment. If there is source, top is the owner
            // 1. existing source empty and request source is empty, then not new
            // 2. existing source empty and request source is not empty, then it's new
            // 3. existing source is not empty and request source is empty, then it's new
            // 4. existing source is not empty and request source is not empty, and source info is different, then it's new
            var currentSource = requestSources?.FirstOrDefault();

            return (currentSource == null && existingSources != null && existingSources.Any())
                || (currentSource != null && !existingSources.Any(src =>
                    src.Type == currentSource.Type && src.SourceInfo?.Identifier == currentSource.SourceInfo?.Identifier));
        }

        public static bool MatchExistingAction(ActionModel requestedAction, ActionModel existingAction)
        {
            var userUuidMatch = existingAction.UserUuid == requestedAction.UserUuid;
            var deviceUuidMatch = existingAction.DeviceUuid == requestedAction.DeviceUuid;
            var resourceUuidMatch = (requestedAction.ResourceUuid != Guid.Empty) && existingAction.ResourceUuid == requestedAction.ResourceUuid;

            // check for metadata match only if resource uuid is not available to match actions
            // For example; app install action can be at device level or package level
            var metaDataMatch = (requestedAction.ResourceUuid == Guid.Empty || existingAction.ResourceUuid == Guid.Empty)
                && MetaDataMatch(existingAction.MetaData.ToDictionary(), requestedAction.MetaData.ToDictionary(), requestedAction.ActionCategory);

            var actionsMatch = userUuidMatch && deviceUuidMatch && (resourceUuidMatch || metaDataMatch);

            // for one-time override actions, filter out if the agent had already processed the requested action
            if (requestedAction.IsGeneratedByOnetimeOverride == true)
            {
                actionsMatch = actionsMatch && (existingAction.Status != ActionStatus.PROCESSED);
            }

            return actionsMatch;
        }

        /// <summary>
        /// Assign action IDs and UUIDs from matching new actions to existing actions.
        /// </summary>
        public static void CopyActionIdentifiersFromActionEntity(
            IEnumerable<ActionEntity> existingActions, IEnumerable<ActionEntity> newActions)
        {
            foreach (var action in existingActions)
            {
                var actionInfo = action.ActionCategory == ActionCategory.ADMIN_ACTION
                    // Admin action does't have any meta data so match user and device uuid and action type
                    ? newActions.Where(x => x.UserUuid == action.UserUuid && x.DeviceUuid == action.DeviceUuid
                        && string.Equals(x.ActionType, action.ActionType, StringComparison.OrdinalIgnoreCase))
                        .Select(x => (x.ActionId, x.ActionUuid)).FirstOrDefault()
                    // 2025.9+ Skip the status check from existing actions to copy action identifiers
                    // since one-time actions has action status of RECEIVED so it'll recreate new actions
                    : newActions.Where(x => MatchExistingActionEntity(action, x)
                        && string.Equals(x.ActionType, action.ActionType, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(x.Source ?? string.Empty, action.Source ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                        .Select(x => (x.ActionId, x.ActionUuid)).FirstOrDefault();

                if (actionInfo.ActionId == 0 && actionInfo.ActionUuid == default)
                {
                    continue;
                }

                action.ActionId = actionInfo.ActionId;
                action.ActionUuid = actionInfo.ActionUuid;
            }
        }

        /// <summary>
        /// Matches the existing action.
        /// </summary>
        /// <param name="requestedActionModel">The requested action.</param>
        /// <param name="existingAction">The existing action.</param>
        public static bool MatchExistingActionModel(ActionModel requestedActionModel, ActionEntity existingAction)
        {
            var userUuidMatch = existingAction.UserUuid == requestedActionModel.UserUuid;
            var deviceUuidMatch = existingAction.DeviceUuid == requestedActionModel.DeviceUuid;

            // 1.1.1028+ Check resource uuid and meta data match options for one time actions
            // Example: RotateHUBAgentCertificate and any one time actions that triggered by test connection endpoint (hub config)
            var resourceUuidMatch = (requestedActionModel.ResourceUuid != Guid.Empty) && existingAction.ResourceUuid == requestedActionModel.ResourceUuid;

            // check for metadata match only if resource uuid is not available to match actions
            // For example; app install action can be at device level or package level
            var metaDataMatch = (requestedActionModel.ResourceUuid == Guid.Empty || existingAction.ResourceUuid == Guid.Empty)
                && MetaDataMatch(existingAction.MetaData.ToDictionary(), requestedActionModel.MetaData.ToDictionary(), requestedActionModel.ActionCategory);

            // 2020.12+ Fix for app install retry for two apps with same bundle id and version issue
            // @see b569267 and (payload have target as install and other resource uuid which is package uuid and target universal)
            // @see bac1377 (payload have target as install_retry and no resource uuid and metadata as available in db)
            var actionsMatch = userUuidMatch && deviceUuidMatch && (resourceUuidMatch || metaDataMatch);

            if (actionsMatch && !string.IsNullOrWhiteSpace(requestedActionModel.Target))
            {
                // For actions like retry_install we need to also check for "target" as there multiple action of retry
                // "retry_install" -> base case
                // "retry_install_universal" -> default status harmonize
                // "retry_install_specific_package_uuid" -> Can't retry due to ResourceUpdated for specific package uuid
                // Just in case of the payload if target is not sent, then desired and current status mismatch do not arise
                // This was added to prevent creation of pending actions due to desiredState maintainer copy over target from a specif AA resource to universal AA resource
                actionsMatch = requestedActionModel.Target.Equals(existingAction.Target, StringComparison.OrdinalIgnoreCase);
            }

            return actionsMatch;
        }

        public static bool MatchExistingActionEntity(ActionEntity requestedActionEntity, ActionEntity existingAction)
        {
            var userUuidMatch = existingAction.UserUuid == requestedActionEntity.UserUuid;
            var deviceUuidMatch = existingAction.DeviceUuid == requestedActionEntity.DeviceUuid;

            // 1.1.1028+ Check resource uuid and meta data match options for one time actions
            // Example: RotateHUBAgentCertificate and any one time actions that triggered by test connection endpoint (hub config)
            var resourceUuidMatch = (requestedActionEntity.ResourceUuid != Guid.Empty) && existingAction.ResourceUuid == requestedActionEntity.ResourceUuid;

            // check for metadata match only if resource uuid is not available to match actions
            // For example; app install action can be at device level or package level
            var metaDataMatch = (requestedActionEntity.ResourceUuid == Guid.Empty || existingAction.ResourceUuid == Guid.Empty)
                && MetaDataMatch(existingAction.MetaData.ToDictionary(), requestedActionEntity.MetaData.ToDictionary(), requestedActionEntity.ActionCategory);

            // 2020.12+ Fix for app install retry for two apps with same bundle id and version issue
            // @see b569267 and (payload have target as install and other resource uuid which is package uuid and target universal)
            // @see bac1377 (payload have target as install_retry and no resource uuid and metadata as available in db)
            var actionsMatch = userUuidMatch && deviceUuidMatch && (resourceUuidMatch || metaDataMatch);

            if (actionsMatch && !string.IsNullOrWhiteSpace(requestedActionEntity.Target))
            {
                // For actions like retry_install we need to also check for "target" as there multiple action of retry
                // "retry_install" -> base case
                // "retry_install_universal" -> default status harmonize
                // "retry_install_specific_package_uuid" -> Can't retry due to ResourceUpdated for specific package uuid
                // Just in case of the payload if target is not sent, then desired and current status mismatch do not arise
                // This was added to prevent creation of pending actions due to desiredState maintainer copy over target from a specif AA resource to universal AA resource
                actionsMatch = requestedActionEntity.Target.Equals(existingAction.Target, StringComparison.OrdinalIgnoreCase);
            }

            return actionsMatch;
        }

        /// <summary>
        /// Obtain boolean value from the meta data given the key to lookup
        /// </summary>
        /// <param name="metadata">meta data string to lookup</param>
        /// <param name="keyToLookup">key to lookup</param>
        public static bool GetBoolValueForKey(string metadata, string keyToLookup)
        {
            if (string.IsNullOrWhiteSpace(keyToLookup))
            {
                throw new ArgumentNullException(nameof(keyToLookup));
            }
            if (string.IsNullOrWhiteSpace(metadata))
            {
                return false;
            }

            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(metadata);

            if(dict?.TryGetValue(keyToLookup, out string metadataValue) ?? false)
            {
                if(bool.TryParse(metadataValue, out bool result))
                {
                    return result;
                }
            }

            return false;
        }

        public static List<ResourceAction> PopulateResourceActionsFromActionsModel(IEnumerable<ActionModel> actionsResult)
        {
            var resourceActions = new List<ResourceAction>();

            foreach (var action in actionsResult ?? Enumerable.Empty<ActionModel>())
            {
                ResourceAction resourceAction = new ResourceAction(action.StatusReasonDescription)
                {
                    Properties = string.IsNullOrWhiteSpace(action.MetaData) ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(action.MetaData)
                };

                if (action.ActionCategory == ActionCategory.RESOURCE_DEPLOYMENT_POLICY_ACTION)
                {
                    resourceAction = ConvertToDeploymentPolicyAction(resourceAction);
                }

                resourceAction.ResourceUuid = action.ResourceUuid;
                resourceAction.ActionUuid = action.ActionUuid;
                resourceAction.Type = action.ResourceType;
                resourceAction.Action = action.ActionType;
                resourceAction.IsGeneratedByOnetimeOverride = action.IsGeneratedByOnetimeOverride;
                resourceAction.Policy = string.IsNullOrWhiteSpace(action.Policy)
                    ? null
                    : JsonConvert.DeserializeObject<ResourcePolicy>(action.Policy);
                resourceAction.Sources = string.IsNullOrWhiteSpace(action.Sources)
                    ? null
                    : JsonConvert.DeserializeObject<List<Source>>(action.Sources);
                resourceAction.ModifiedAt = action.LastModifiedTime;

                // 2022.9 - Admin action which does running command have version metadata field which should be sent to interaction but Device CMD
                // and Resource CMD do not have version metadata field and so version is sent explicitly. Android agent need version as
                // part of Deploy actions and so we need to explicitly set for these types of admin actions. Note that key in properties field
                // is "version" which is used by interaction & android agents also MobileUEM sends requests with same key
                string versionMetadata;
                if (!resourceAction.Properties.TryGetValue("version", out versionMetadata)
                    && !string.IsNullOrWhiteSpace(action.Version))
                {
                    resourceAction.Properties["version"] = action.Version;
                }

                resourceActions.Add(resourceAction);
            }

            return resourceActions;
        }

        /// <summary>
        /// Attempts to get a value from a dictionary. Returns an empty string if the key does not exist.
        /// </summary>
        /// <param name="propertyBag">The dictionary.</param>
        /// <param name="key">The resource ID.</param>
        /// <returns>The requested value or an empty string.</returns>
        public static string TryGetValue(IDictionary<string, string> propertyBag, string key)
        {
            return propertyBag != null && propertyBag.TryGetValue(key, out string value)
                ? value
                : string.Empty;
        }

        /// <summary>
        /// Returns a ResourceDeploymentPolicyAction
        /// </summary>
        /// <param name="resourceAction">The ResourceAction to cast as a ResourceDeploymentPolicyAction.</param>
        /// <returns>A ResourceDeploymentPolicyAction with existing properties set.</returns>
        private static ResourceDeploymentPolicyAction ConvertToDeploymentPolicyAction(ResourceAction resourceAction)
        {
            return new ResourceDeploymentPolicyAction(resourceAction.StatusReasonDescription ?? string.Empty)
            {
                DeploymentPolicyUuid = resourceAction.Properties.TryGetValue(
                    "app_deployment_policy_uuid",
                    out string deploymentPolicyUuidString)
                        ? Guid.Parse(deploymentPolicyUuidString)
                        : Guid.Empty,
                DeploymentPolicyVersionUuid = resourceAction.Properties.TryGetValue(
                    "app_deployment_version_uuid",
                    out string deploymentPolicyVersionUuidString)
                        ? Guid.Parse(deploymentPolicyVersionUuidString)
                        : Guid.Empty,
                DeploymentPolicySettingsName = resourceAction.Properties.TryGetValue(
                    "adp_settings_name",
                    out string deploymentPolicySettingsName)
                        ? deploymentPolicySettingsName
                        : null,
                ParentResourceUuid = resourceAction.Properties.TryGetValue(
                    "parent_resource_uuid", out string parentResourceUuid)
                    ? Guid.Parse(parentResourceUuid)
                    : Guid.Empty,
                Properties = resourceAction.Properties
            };
        }

        private static bool CompareApplicationVersion(IDictionary<string, string> existingProperties, IDictionary<string, string> newProperties)
        {
            var newVersion = String.Empty;
            //skip version comparison if version is not present in existing and new properties (For ex: for system or internal app)
            return !existingProperties.TryGetValue("version", out var existingVersion) || !newProperties.TryGetValue("version", out newVersion) || string.IsNullOrWhiteSpace(existingVersion) || string.IsNullOrWhiteSpace(newVersion) || @existingVersion.Equals("0.0.0.0") || @newVersion.Equals("0.0.0.0")
                                || VersionHelper.Equals(existingVersion, newVersion, true, ResourceType.APPS);
        }

        private static bool CompareApplicationBundleId(IDictionary<string, string> existingProperties, IDictionary<string, string> newProperties)
        {
            return existingProperties.TryGetValue("package_identifier", out var existingBundleId)
                && newProperties.TryGetValue("package_identifier", out var newBundleId)
                && string.Equals(existingBundleId, newBundleId, StringComparison.OrdinalIgnoreCase);
        }

        private static bool MetaDataMatch(IDictionary<string, string> existingProperties, IDictionary<string, string> newProperties, ActionCategory actionCategory)
        {
            if (actionCategory != ActionCategory.RESOURCE_DEPLOYMENT_POLICY_ACTION)
            {
                return CompareBundleIdAndVersionForApp(existingProperties, newProperties);
            }

            return CompareDeploymentPolicyAndGroup(existingProperties, newProperties);
        }

        private static bool CompareDeploymentPolicyAndGroup(IDictionary<string, string> existingProperties, IDictionary<string, string> newProperties)
        {
            if (existingProperties == null || newProperties == null)
            {
                return false;
            }

            return existingProperties.TryGetValue("app_deployment_policy_uuid", out var existingDeploymentPolicyUuid)
                   && newProperties.TryGetValue("app_deployment_policy_uuid", out var newDeploymentPolicyUuid)
                   && string.Equals(existingDeploymentPolicyUuid, newDeploymentPolicyUuid, StringComparison.OrdinalIgnoreCase)
                   && existingProperties.TryGetValue("adp_settings_name", out var existingDeploymentPolicyGroup)
                   && newProperties.TryGetValue("adp_settings_name", out var newDeploymentPolicyGroup)
                   && string.Equals(existingDeploymentPolicyGroup, newDeploymentPolicyGroup, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Determines whether [is seeded resource actions] [the specified resource action].
        /// </summary>
        /// <param name="resourceAction">The resource action.</param>
        /// <param name="seededResources">The seeded resources.</param>
        /// <returns>
        ///   <c>true</c> if [is seeded resource actions] [the specified resource action]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSeededResourceActions(ResourceAction resourceAction, Dictionary<ResourceType, List<SeededResource>> seededResources)
        {

            if (resourceAction.Type == ResourceType.APPS)
            {
                var systemAppProperty = TryGetValue(resourceAction.Properties, "is_system_app");
                var isSystemApp = !string.IsNullOrEmpty(systemAppProperty)
                    && bool.TryParse(systemAppProperty, out bool result)
                    && result;

                var packageId = TryGetValue(resourceAction.Properties, "package_identifier");
                var versionId = TryGetValue(resourceAction.Properties, "version_identifier");

                var isInternalApp = seededResources.TryGetValue(ResourceType.APPS, out var apps)
                    && apps.Any(s => s.Identifier.Equals(packageId, StringComparison.OrdinalIgnoreCase)
                        || s.Identifier.Equals(versionId, StringComparison.OrdinalIgnoreCase));
                return isSystemApp || isInternalApp;
            }

            return false;
        }
    }
}
