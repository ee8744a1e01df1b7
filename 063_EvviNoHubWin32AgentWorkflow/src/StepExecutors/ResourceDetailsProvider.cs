/*
 * Turns a workflow step's resource tag and JSON parameter into a ResourceDetails record for
 * desired-state delivery, and answers whether a tag may take that route. A static table maps each
 * supported tag to its resource type, the feature flag that gates DSM delivery and a parser for
 * that tag's parameter JSON. Two smaller tables give REMOVE action and override types to the
 * removal tags, with INSTALL and OVERRIDE as the defaults. IsWorkflowOverrideSupportedAsync checks
 * the flag and DSM type support. GetResourceDetailsAsync runs the parser, stamps device, user and
 * tenant ids, adds a local-override marker and, for offline domain join, fetches the join
 * configuration.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using LanvaRen.UEM.WorkflowEngine.Entity.Device;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Interfaces.Host;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.OfflineDomainJoin;
using EvviNo.Hub.DeviceManagementResources.OfflineDomainJoin.Entities;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using ResourceType = LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums.ResourceType;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    /// <summary>
    /// Provides the basic details of the resources required by the WFE.
    /// This implementation handles the way each resource type gets the basic information corresponding to the resource.
    /// The <see cref="IResourceDetailsProvider" /> decides if a resource can be delivered via workflow based on the result of <see cref="IResourceDetailsProvider.IsWorkflowOverrideSupportedAsync" />
    /// </summary>
    /// <see cref="ResourceDetails" />
    public class ResourceDetailsProvider : IResourceDetailsProvider
    {
        /// <summary>
        /// Injected collaborators: feature flags and DSM type support, logging, device and user
        /// identifiers, and the domain join config lookup, which is used only for
        /// DOMAIN_JOIN_CONFIG resources.
        /// </summary>
        private readonly IFeatureHelper featureHelper;
        private readonly ILogger<ResourceDetailsProvider> logger;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly IOfflineDomainJoinConfigRequest offlineDomainJoinConfigRequest;

        #region Static Data Members

        // If addition of one more resource type is required, make sure the tags required for such decisions are also accessible here.
        private static readonly IDictionary<string, ResourceTagDetails> ResourceTagToDetailsMap =
            new Dictionary<string, ResourceTagDetails>
        {
            { "Windows10.InstallApplication", AppResourceTagDetails() },
            { "Windows10.InstallProfile", ProfileResourceTagDetails() },
            { "Windows10.ExecuteScript", ScriptsResourceTagDetails() },
            { "RunSensor", SensorsResourceTagDetails() },
            { "Windows.RemoveApplication", AppResourceTagDetails() },
            { "Windows.RemoveProfile", ProfileResourceTagDetails() },
            { "Windows10.ExecuteOfflineDomainJoin", DomainJoinResourceTagDetails() }
        };

        // NOTE : Not all tags are mapped to action types
        // Action type is a generic form of the information about the action to be performed
        // e.g. tag 'abc' can define the action as 'INSTALL'
        // this map helps us get if some information is missing in the action type to resource type mapping.
        private static readonly IDictionary<string, string> ResourceTagToActionTypeMap = new Dictionary<string, string>
        {
            { "Windows.RemoveApplication", "REMOVE" },
            { "Windows.RemoveProfile", "REMOVE" }
        };

        // NOTE : Not all tags are mapped to override types
        // Override type defines how the resource can be installed or uninstalled on device
        // e.g. tag 'abc' can define the resource needs to be uninstalled with the override type 'Remove'
        // This map helps us get if some information is missing in the resource tag to override type mapping.
        private static readonly IDictionary<string, OverrideType> ResourceTagToOverrideTypeMap = new Dictionary<string, OverrideType>
        {
            { "Windows.RemoveApplication", OverrideType.REMOVE },
            { "Windows.RemoveProfile", OverrideType.REMOVE }
        };

        // Populates the resource details from the given resource type.
        // This is a generic tag based call, removing the /then when /else logic  
        private static ResourceTagDetails AppResourceTagDetails() =>
            new ResourceTagDetails
            {
                ResourceType = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.APPS,
                WorkflowResourceViaDsmOverrideFlag = "AppDeliveryAtScale",
                ResourceDetailsFromInstallParam = PopulateResourceForApps,
            };

        /// <summary>
        /// Each factory call builds a new instance, but the map is built only once, at type
        /// initialization. Install and remove profile tags get equal entries, so a removal
        /// parameter is also parsed as InstallProfileParameters and differs only through the action
        /// and override maps.
        /// </summary>
        private static ResourceTagDetails ProfileResourceTagDetails() =>
            new ResourceTagDetails
            {
                ResourceType = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.PROFILES,
                WorkflowResourceViaDsmOverrideFlag = "ProfileDeliveryAtScale",
                ResourceDetailsFromInstallParam = PopulateResourceForProfiles,
            };

        /// <summary>
        /// Offline domain join is gated by its own flag, and its resources are enriched later in
        /// GetResourceDetailsAsync with config fields fetched by identifier.
        /// </summary>
        private static ResourceTagDetails DomainJoinResourceTagDetails() => new ResourceTagDetails
        {
            ResourceType = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.DOMAIN_JOIN_CONFIG,
            WorkflowResourceViaDsmOverrideFlag = "OfflineDomainJoinEnhancementFlag",
            ResourceDetailsFromInstallParam = PopulateResourceForODJ,
        };

        /// <summary>
        /// Scripts and sensors have no removal tags, so they always resolve to INSTALL and
        /// OVERRIDE.
        /// </summary>
        private static ResourceTagDetails ScriptsResourceTagDetails() =>
            new ResourceTagDetails
            {
                ResourceType = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.SCRIPTS,
                WorkflowResourceViaDsmOverrideFlag = "WorkflowScriptResourceViaDsmOverrideFlag",
                ResourceDetailsFromInstallParam = PopulateResourceForScripts,
            };

        private static ResourceTagDetails SensorsResourceTagDetails() =>
            new ResourceTagDetails
            {
                ResourceType = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.SENSORS,
                WorkflowResourceViaDsmOverrideFlag = "WorkflowSensorResourceViaDsmOverrideFlag",
                ResourceDetailsFromInstallParam = PopulateResourceForSensors,
            };

        /// <summary>
        /// The fixed target string is written both to Target and to the metadata 'target' key, and
        /// the two booleans are stored in their ToString forms, "True" or "False".
        /// </summary>
        private static ResourceDetails PopulateResourceForApps(string installParam)
        {
            // Deserializes with Newtonsoft defaults: JSON members without a matching property are
            // ignored, and absent members leave their properties at default values.
            var installAppParams = JsonConvert.DeserializeObject<InstallParameters>(installParam);

            return new ResourceDetails
            {
                ResourceType = ResourceType.APPS,
                ResourceUuid = installAppParams.ApplicationUuid,
                Version = installAppParams.Version,
                Target = "com.lanvaren.appdeployment",
                Metadata = new Dictionary<string, string>
                            {
                                { "package_identifier", installAppParams.PackageIdentifier },
                                { "version_identifier", installAppParams.ProductCode },
                                { "target", "com.lanvaren.appdeployment" },
                                { "version", installAppParams.Version },
                                { "is_evm", installAppParams.IsExactVersion.ToString() },
                                { "is_required", installAppParams.IsRequiredApp.ToString() },
                            }
            };
        }

        /// <summary>
        /// Profiles take their Target from the enum member name of TargetType, and the same text
        /// goes into the metadata 'target' entry.
        /// </summary>
        private static ResourceDetails PopulateResourceForProfiles(string installParam)
        {
            var installProfileParams = JsonConvert.DeserializeObject<InstallProfileParameters>(installParam);

            return new ResourceDetails
            {
                ResourceType = ResourceType.PROFILES,
                ResourceUuid = installProfileParams.ProfileUuid,
                Version = installProfileParams.ProfileVersion,
                Target = installProfileParams.TargetType.ToString(),
                Metadata = new Dictionary<string, string>
                            {
                                { "target", installProfileParams.TargetType.ToString() },
                                { "version", installProfileParams.ProfileVersion },
                                { "payload_types", installProfileParams.PayloadTypes },
                            }
            };
        }

        /// <summary>
        /// Domain join resources carry only the config UUID and organization unit here and ask for
        /// Feedback override behavior. Version and Target are left unset, and the config name,
        /// domain and machine name format are added later by GetResourceDetailsAsync.
        /// </summary>
        private static ResourceDetails PopulateResourceForODJ(string installParam)
        {
            var installODJParams = JsonConvert.DeserializeObject<OfflineDomainJoinParameters>(installParam);

            return new ResourceDetails
            {
                ResourceType = ResourceType.DOMAIN_JOIN_CONFIG,
                ResourceUuid = installODJParams.DomainConfigUUID,
                OverrideBehavior = OverrideBehavior.Feedback,
                Metadata = new Dictionary<string, string>
                {
                    { "organization_unit", installODJParams.DomainOrganizationUnit.ToString() }
                }
            };
        }

        /// <summary>
        /// Scripts use the version UUID, rendered with ToString, both as Version and as the
        /// metadata 'version'; no Target is set.
        /// </summary>
        private static ResourceDetails PopulateResourceForScripts(string installParam)
        {
            var scriptParams = JsonConvert.DeserializeObject<ScriptExecutorParameters>(installParam);

            return new ResourceDetails
            {
                ResourceType = ResourceType.SCRIPTS,
                ResourceUuid = scriptParams.ScriptUuid,
                Version = scriptParams.VersionUuid.ToString(),
                Metadata = new Dictionary<string, string> { { "version", scriptParams.VersionUuid.ToString() } },
            };
        }

        /// <summary>
        /// Sensors mirror scripts but store the version under the 'version_identifier' key instead.
        /// </summary>
        private static ResourceDetails PopulateResourceForSensors(string installParam)
        {
            var sensorParams = JsonConvert.DeserializeObject<RunSensorParameters>(installParam);

            return new ResourceDetails
            {
                ResourceType = ResourceType.SENSORS,
                ResourceUuid = sensorParams.SensorUUid,
                Version = sensorParams.VersionUUid.ToString(),
                Metadata = new Dictionary<string, string>
                            {
                                { "version_identifier", sensorParams.VersionUUid.ToString() },
                            }
            };
        }
        #endregion

        /// <summary>
        /// All four dependencies are stored as given, with no null checks here.
        /// </summary>
        public ResourceDetailsProvider(
            IFeatureHelper featureHelper,
            ILogger<ResourceDetailsProvider> logger,
            IDeviceSettingsProvider deviceSettingsProvider,
            IOfflineDomainJoinConfigRequest offlineDomainJoinConfigRequest)
        {
            this.featureHelper = featureHelper;
            this.logger = logger;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.offlineDomainJoinConfigRequest = offlineDomainJoinConfigRequest;
        }

        /// <summary>
        /// Returns false for an unmapped tag without touching feature flags. Otherwise the tag's
        /// flag must be enabled and, evaluated only then because of &amp;&amp;, the resource type
        /// must be supported on DSM. Example: "Windows.RemoveApplication" is true only when
        /// AppDeliveryAtScale is on and APPS is supported.
        /// </summary>
        public async Task<bool> IsWorkflowOverrideSupportedAsync(string resourceTag)
        {
            if (!ResourceTagToDetailsMap.TryGetValue(resourceTag, out var resourceTagDetails))
            {
                return false;
            }

            var isResourceWorkflowOverrideSupported =
                await featureHelper.IsFeatureEnabledAsync(resourceTagDetails.WorkflowResourceViaDsmOverrideFlag)
                    .ConfigureAwait(false) && featureHelper.IsSupportedTypeOnDsm(resourceTagDetails.ResourceType);
            // Logged at debug level so the decision for each tag can be traced.
            logger.LogDebug(
                "Workflow override support for {ResourceTag} is {IsResourceWorkflowOverrideSupported}",
                resourceTag, isResourceWorkflowOverrideSupported);
            return isResourceWorkflowOverrideSupported;
        }

        /// <summary>
        /// The tag must be one of the map keys, because the dictionary indexer throws
        /// KeyNotFoundException for any other tag.
        /// </summary>
        public async Task<ResourceDetails> GetResourceDetailsAsync(string resourceTag, string parameter)
        {
            var resourceTagDetails = ResourceTagToDetailsMap[resourceTag];
            // Device settings are fetched before parsing. Their DeviceId and UserUuid must be Guid
            // strings, since Guid.Parse below throws FormatException otherwise.
            var deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);

            // The tag's parser creates a fresh Metadata dictionary, and none of the parsers use
            // the keys added below, so those Add calls do not hit duplicate keys.
            var resourceDetails = resourceTagDetails.ResourceDetailsFromInstallParam(parameter);
            resourceDetails.DeviceUuid = Guid.Parse(deviceSettings.DeviceId);
            resourceDetails.UserUuid = Guid.Parse(deviceSettings.UserUuid);
            // The tenant id comes from a shared constant rather than from device settings.
            resourceDetails.TenantUuid = EvviNo.Hub.Common.Constants.TenantUuid;

            // Example: "Windows.RemoveProfile" yields "REMOVE", so IsLocalOverride becomes "True".
            // "Windows10.ExecuteScript" is absent from the action map, so it yields "INSTALL" and
            // "False".
            var actionType = GetActionType(resourceTag);

            resourceDetails.Metadata.Add("IsLocalOverride", isLocalOverride(actionType));

            if (resourceDetails.ResourceType == ResourceType.DOMAIN_JOIN_CONFIG)
            {
                // Only domain join resources make this extra request, keyed by the parsed config
                // UUID. A failed Result aborts the whole call with an exception, so no partly
                // filled record is returned.
                Result<DomainJoinConfig> configRes = await offlineDomainJoinConfigRequest.RequestDomainJoinConfig(resourceDetails.ResourceUuid).ConfigureAwait(false);
                if (configRes.IsFailure)
                {
                    throw new Exception($"Failed to retrieve domain join config for identifier:{resourceDetails.ResourceUuid}");
                }

                // Value is read only after the failure check has passed.
                resourceDetails.Metadata.Add("domain_join_config_name", configRes.Value.ConfigName);
                resourceDetails.Metadata.Add("domain_name", configRes.Value.DomainName);
                resourceDetails.Metadata.Add("machine_name_format", configRes.Value.MachineNameFormat);
            }

            return resourceDetails;
        }

        /// <summary>
        /// Removal tags give REMOVE; every other tag, mapped or not, gives OVERRIDE.
        /// </summary>
        public OverrideType GetOverrideType(string resourceTag) =>
            ResourceTagToOverrideTypeMap.TryGetValue(resourceTag, out var overrideType)
                ? overrideType
                : OverrideType.OVERRIDE;

        /// <summary>
        /// Unknown tags are not rejected here; like install tags, they fall through to INSTALL.
        /// </summary>
        public string GetActionType(string resourceTag)
        {
            if (ResourceTagToActionTypeMap.TryGetValue(resourceTag, out var actionType))
            {
                return actionType;
            }

            return "INSTALL";
        }
        
        /// <summary>
        /// The comparison ignores case, so "remove" also counts. The result is the string "True" or
        /// "False" because metadata values are strings.
        /// </summary>
        private static string isLocalOverride(string actionType)
        {
            if (actionType.EqualsIgnoreCase("REMOVE"))
            {
                return bool.TrueString;
            }
            return bool.FalseString;
        }
    }
}
