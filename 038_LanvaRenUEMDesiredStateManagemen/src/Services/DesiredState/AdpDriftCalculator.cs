/*
 * Computes which ADP settings on a device differ from the ADPs of its entitled resources, and
 * turns each difference into an INSTALL or REMOVE action. GetDriftedAdpActions first checks the
 * device type and a per-platform feature flag. It then builds desired ADPs from resource property
 * bags, keyed by parent resource UUID, and compares them with the installed ADPs by version UUID.
 * When versions differ it diffs the parameters property by property. The drifted parameters are
 * wrapped in a platform-specific delivery group, and reflection over JSON property names yields
 * one action per setting. Each action is finally given the policy, winning sources and version of
 * its entitled resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using LanvaRen.UEM.SchemaRegistry.V1.ApplicationNs;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using EnsureThat;
using Microsoft.Extensions.Logging;
using ApplicationDeploymentParameters = LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ApplicationDeploymentParameters;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    /// <summary>
    ///     Logic for calculating ADP related drift.
    /// </summary>
    public class AdpDriftCalculator : IAdpDriftCalculator
    {
        /// <summary>
        /// Device types that can get ADP actions. List Contains uses case-sensitive ordinal
        /// comparison, so "android" is rejected while "ANDROID" passes.
        /// </summary>
        private static readonly IReadOnlyList<string> SupportedDeviceTypes = new List<string>
        {
            "ANDROID",
            "APPLE"
        };

        /// <summary>
        /// Used for debug dumps of the compared ADPs and created actions, and passed to message
        /// truncation.
        /// </summary>
        private readonly ILogger<AdpDriftCalculator> logger;

        /// <summary>
        ///     Initializes a new instance of the <see cref="AdpDriftCalculator"/> class.
        /// </summary>
        /// <param name="logger">Logger.</param>
        public AdpDriftCalculator(
            ILogger<AdpDriftCalculator> logger)
        {
            this.logger = logger;
        }

        /// <inheritdoc />
        public IReadOnlyCollection<ResourceDeploymentPolicyAction> GetDriftedAdpActions(
            List<DesiredResource> entitledResources,
            DeviceStateEntity deviceState,
            List<InstalledDeploymentPolicy> installedAdps,
            IDictionary<string, string> driftProperties)
        {
            Ensure.That(entitledResources, nameof(entitledResources)).IsNotNull();
            Ensure.That(deviceState, nameof(deviceState)).IsNotNull();

            // This filter is lazy and runs in the foreach below. Deferred and paused resources are
            // left out of the comparison, but PopulateActionProperties still searches the
            // unfiltered list.
            var desiredResources =
                entitledResources.Where(r => r.AssignmentStatus != AssignmentStatus.Deferred && !r.IsDeploymentStatusPaused);
            var deviceType = deviceState.Type;
            
            // The device must have a supported type and an enabled feature flag for its platform.
            // A null driftProperties also ends here, so the caller gets an empty list rather than
            // an exception.
            if (string.IsNullOrEmpty(deviceType) ||
                SupportedDeviceTypes.Contains(deviceType) == false ||
                AdpActionsSupportedForDevice(deviceState, driftProperties) == false)
            {
                return new List<ResourceDeploymentPolicyAction>();
            }

            // Key is parent resource uuid of the ADP.
            var entitledAdps = new Dictionary<Guid, DesiredDeploymentPolicy>();
            foreach (var resource in desiredResources)
            {
                // A resource counts as an ADP only when its property bag holds a non-empty version
                // UUID. A missing bag or key yields string.Empty through TryGetValue, not null.
                var adpVersion = TryGetValue(resource.Properties, "app_deployment_version_uuid");
                if (string.IsNullOrEmpty(adpVersion))
                {
                    // Skip if the app deployment version uuid is not set, indicating that the resource is not an ADP.
                    continue;
                }

                // The ADP parameters are stored as a JSON string in the property bag. A resource
                // with a version but no parameters is skipped.
                var adpProperties = TryGetValue(resource.Properties, "adp_properties");
                if (string.IsNullOrEmpty(adpProperties))
                {
                    continue;
                }

                // Throws JsonException if the stored JSON is malformed. Nothing here catches it,
                // so one bad resource stops the whole calculation.
                var adp = JsonSerializer.Deserialize<ApplicationDeploymentParameters>(adpProperties);
                // An empty result is kept as is; it later becomes the bundle_identifier and
                // display_name of each action for this ADP.
                var packageId = TryGetValue(resource.Properties, "package_identifier");

                var desiredDeploymentPolicy = new DesiredDeploymentPolicy
                {
                    AppDeploymentVersionUUID = adpVersion,
                    DeploymentParameters = adp,
                    ParentResourceUuid = resource.Uuid,
                    ParentResourcePackageIdentifier = packageId,
                };

                // Indexer assignment: if two resources share a UUID, the later one silently
                // replaces the earlier.
                entitledAdps[resource.Uuid] = desiredDeploymentPolicy;
            }

            // Only a small projection of each ADP is logged, and only when debug is on, so the
            // projection is not built otherwise.
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug(
                    "Entitled ADPs and installed ADPs from device state for drift calculation: {@EntitledAdps}, {@InstalledAdps}",
                    entitledAdps.Values.Select(a => new { a.AppDeploymentVersionUUID, a.ParentResourceUuid, a.ParentResourcePackageIdentifier }),
                    installedAdps.Select(a => new { a.AppDeploymentVersionUUID, a.ParentResourceUuid }));
            }

            // Installed ADPs are indexed by parent resource UUID so desired ADPs can be matched to
            // them. ToDictionary throws ArgumentException if two installed ADPs share that UUID.
            var installedAdpsDictionary = installedAdps.ToDictionary(x => x.ParentResourceUuid);

            // Holds only the UUIDs that need action. For each, the values are either the full
            // desired parameters (nothing installed) or just the properties that differ.
            IReadOnlyDictionary<Guid, ApplicationDeploymentParameters> driftedGroups =
                GetDriftedAdpGroups(entitledAdps, installedAdpsDictionary);

            var resourceActions = new List<ResourceDeploymentPolicyAction>();
            // Each branch wraps the drifted parameters, the installed ADPs and the entitled ADPs
            // in the same delivery group class. SerializePropertiesToJTokenStrings reads values
            // from one object using the PropertyInfo of another, which needs them to share a type.
            // Any other device type leaves the list empty, though the earlier check already
            // ensures one of these two types.
            switch (deviceType)
            {
                case "ANDROID":
                    // Reads the same enrollment target as AdpActionsSupportedForDevice, so the
                    // delivery class chosen here matches the feature flag that was checked.
                    if (deviceState.GetSegmentAs<DefaultProperties>("default_attribute").AndroidEnrollmentTarget.GetValueOrDefault() == AndroidDeviceEnrollmentType.ANDROID_MANAGEMENT_API)
                    {
                        var driftedGroupsAmapi = driftedGroups.ToDictionary(x => x.Key, x => (IAdpDeliveryGroup)new AdpDeliveryAndroidManagementApi(x.Value));
                        // The ToDictionary selector changes AdpDeliveryGroup on the caller's
                        // InstalledDeploymentPolicy objects as a side effect. Only entries for
                        // drifted UUIDs are kept.
                        var installedAdpAmapi = installedAdpsDictionary
                            .Where(x => driftedGroups.Keys.Contains(x.Key))
                            .ToDictionary(
                                x => x.Key,
                                x =>
                                {
                                    x.Value.AdpDeliveryGroup = new AdpDeliveryAndroidManagementApi(x.Value.DeploymentParameters);
                                    return x.Value;
                                });
                        // Same side effect on the DesiredDeploymentPolicy instances held in
                        // entitledAdps. The later lookup by drifted key always succeeds, because
                        // drifted keys come from entitledAdps.
                        var desiredAdpAmapi = entitledAdps
                            .Where(x => driftedGroups.Keys.Contains(x.Key))
                            .ToDictionary(
                                x => x.Key,
                                x =>
                                {
                                    x.Value.AdpDeliveryGroup = new AdpDeliveryAndroidManagementApi(x.Value.DeploymentParameters);
                                    return x.Value;
                                });

                        resourceActions = GetDriftedAdpResourceActions(driftedGroupsAmapi, desiredAdpAmapi, installedAdpAmapi).ToList();
                    }
                    else
                    {
                        // Any enrollment target other than the management API one, including the
                        // enum default for a missing value, is handled with the Android for Work
                        // delivery class.
                        var driftedGroupsAfw = driftedGroups.ToDictionary(x => x.Key, x => (IAdpDeliveryGroup)new AdpDeliveryAndroidForWork(x.Value));
                        var installedAdpAfw = installedAdpsDictionary
                            .Where(x => driftedGroups.Keys.Contains(x.Key))
                            .ToDictionary(
                                x => x.Key,
                                x =>
                                {
                                    x.Value.AdpDeliveryGroup = new AdpDeliveryAndroidForWork(x.Value.DeploymentParameters);
                                    return x.Value;
                                });
                        var desiredAdpAfw = entitledAdps
                            .Where(x => driftedGroups.Keys.Contains(x.Key))
                            .ToDictionary(
                                x => x.Key,
                                x =>
                                {
                                    x.Value.AdpDeliveryGroup = new AdpDeliveryAndroidForWork(x.Value.DeploymentParameters);
                                    return x.Value;
                                });
                        resourceActions = GetDriftedAdpResourceActions(driftedGroupsAfw, desiredAdpAfw, installedAdpAfw).ToList();
                    }
                    
                    break;

                case "APPLE":
                    // Apple devices use a single delivery class, applied the same way to drifted,
                    // installed and entitled ADPs.
                    var driftedGroupsIos = driftedGroups.ToDictionary(x => x.Key, x => (IAdpDeliveryGroup)new AdpDeliveryIos(x.Value));
                    var installedAdpIos = installedAdpsDictionary
                        .Where(x => driftedGroups.Keys.Contains(x.Key))
                        .ToDictionary(x => x.Key, x => { x.Value.AdpDeliveryGroup = new AdpDeliveryIos(x.Value.DeploymentParameters); return x.Value; });
                    var desiredAdpIos = entitledAdps
                        .Where(x => driftedGroups.Keys.Contains(x.Key))
                        .ToDictionary(x => x.Key, x => { x.Value.AdpDeliveryGroup = new AdpDeliveryIos(x.Value.DeploymentParameters); return x.Value; });

                    resourceActions = GetDriftedAdpResourceActions(driftedGroupsIos, desiredAdpIos, installedAdpIos).ToList();
                    break;
            }

            // Populate action properties required for conflict resolution!
            PopulateActionProperties(resourceActions, entitledResources);

            // The list may be empty, either because nothing drifted or because no drifted setting
            // had a non-null value.
            return resourceActions;
        }

        /// <summary>
        /// Copies conflict-resolution data from each action's entitled resource onto the action.
        /// Actions whose parent UUID matches no resource are left unchanged. The lookup is linear
        /// per action, and the first resource with that UUID wins.
        /// </summary>
        private static void PopulateActionProperties(List<ResourceDeploymentPolicyAction> adpActions, List<DesiredResource> entitledResources)
        {
            foreach (var action in adpActions)
            {
                var entitledResource = entitledResources.FirstOrDefault(x => x.Uuid == action.ParentResourceUuid);
                if (entitledResource != null)
                {
                    action.Policy = entitledResource.Policy;
                    // Only winning sources are kept. If ActionSources is null, Sources becomes
                    // null instead of an empty list.
                    action.Sources = entitledResource.ActionSources?
                        .Where(s => s != null && s.IsWinningSource)
                        .Select(s => s?.Source)
                        .ToList();

                    // Properties.Add would throw on a duplicate key. The dictionaries built by
                    // CreateAdpInstallActions and CreateAdpRemoveActions never contain "version",
                    // so this is the only add.
                    entitledResource.Properties.TryGetValue("version", out var version);
                    if (string.IsNullOrEmpty(version) == false)
                    {
                        action.Properties.Add("version", version);
                    }
                }
            }
        }

        /// <summary>
        /// Returns string.Empty, never null, for a missing bag or key. Callers can therefore test
        /// with string.IsNullOrEmpty.
        /// </summary>
        private static string TryGetValue(IDictionary<string, string> propertyBag, string key)
        {
            return propertyBag != null && propertyBag.TryGetValue(key, out var value)
                ? value
                : string.Empty;
        }

        /// <summary>
        /// The first object picks which settings appear: a property must carry a JSON name, be
        /// non-null and pass NonNullChild. The second object supplies the value that is written.
        /// For example, if drifted obj has X set and entitledObj has X = 5 under JSON name "x", the
        /// entry is "x" -&gt; {"x":5}. Passing the same object twice serializes its own non-null
        /// settings. entitledObj must share obj's type, because the PropertyInfo comes from obj.
        /// </summary>
        private static Dictionary<string, string> SerializePropertiesToJTokenStrings(object obj, object entitledObj)
        {
            // This method will return dictionary where the Key is the JSON name from System.Text.Json.Serialization attributes,
            // and the value is a JSON string representing the {[Key]: Value} pair for that parameter.
            // Remember that when using ADP configuration, the JSON property names in the C# class
            // are actually the "settings_name" parameters which are used in the ADPs.

            var output = new Dictionary<string, string>();

            foreach (var property in obj.GetType().GetProperties())
            {
                var jsonName = GetJsonPropertyName(property);
                if (jsonName == null)
                {
                    continue;
                }

                // The selected value is the one from obj, so a drifted group containing only
                // differing properties limits the output to changed settings.
                var value = property.GetValue(obj);
                if (value != null && NonNullChild(value))
                {
                    var entitledValue = property.GetValue(entitledObj);
                    var valPair = new Dictionary<string, object>
                    {
                        { jsonName, entitledValue },
                    };
                    var jsonPair = JsonSerializer.Serialize(valPair);
                    output.Add(jsonName, jsonPair);
                }
            }

            return output;
        }

        private static string GetJsonPropertyName(PropertyInfo property)
        {
            // Properties without JsonPropertyName give null, and both callers treat them as not
            // part of the ADP.
            return property.GetCustomAttribute<JsonPropertyNameAttribute>()?.Name;
        }

        /// <summary>
        /// Returns false only for an object that has JSON-named properties, all of them null. An
        /// object with no JSON-named properties, such as a string or a number, always returns true.
        /// So a nested settings object with all fields unset is treated as absent.
        /// </summary>
        private static bool NonNullChild(object obj)
        {
            var properties = obj.GetType().GetProperties();
            var hasProperty = false;
            var hasNonNullProperty = false;

            foreach (var property in properties)
            {
                if (GetJsonPropertyName(property) == null)
                {
                    continue;
                }

                hasProperty = true;

                if (property.GetValue(obj) != null)
                {
                    hasNonNullProperty = true;
                    // Stops at the first non-null JSON-named property, since one is enough for a
                    // true result.
                    break;
                }
            }

            return !hasProperty || hasNonNullProperty;
        }

        /// <summary>
        /// Builds a new parameters object that keeps the desired value where it differs from the
        /// installed one, and null where they match. Comparison uses object.Equals, so
        /// reference-type values compare by their own Equals. Example: desired A=1, B=2 and
        /// installed A=1, B=3 gives A=null, B=2. The result feeds
        /// SerializePropertiesToJTokenStrings, where null properties are dropped.
        /// </summary>
        private static ApplicationDeploymentParameters CalculateDriftedProperties(ApplicationDeploymentParameters desiredDeploymentPolicy, ApplicationDeploymentParameters installedDeploymentPolicy)
        {
            var driftedDeploymentPolicy = new ApplicationDeploymentParameters();

            foreach (var desiredProperty in typeof(ApplicationDeploymentParameters).GetProperties())
            {
                var installedValue = desiredProperty.GetValue(installedDeploymentPolicy);
                var desiredValue = desiredProperty.GetValue(desiredDeploymentPolicy);
                if (!Equals(installedValue, desiredValue))
                {
                    desiredProperty.SetValue(driftedDeploymentPolicy, desiredValue);
                }
                else
                {
                    // Clearing matching values is what keeps unchanged settings out of the INSTALL
                    // actions.
                    desiredProperty.SetValue(driftedDeploymentPolicy, null);
                }
            }

            return driftedDeploymentPolicy;
        }

        /// <summary>
        /// The flag value must parse with bool.TryParse, which ignores case and surrounding
        /// whitespace: "TRUE" enables, while "1" or a missing key does not. Android picks the
        /// management API or the Android for Work flag from the enrollment target.
        /// </summary>
        private static bool AdpActionsSupportedForDevice(
            DeviceStateEntity deviceStateEntity,
            IDictionary<string, string> driftProperties)
        {
            if (driftProperties == null)
            {
                return false;
            }

            switch (deviceStateEntity.Type)
            {
                case "ANDROID":
                    if (deviceStateEntity.GetSegmentAs<DefaultProperties>("default_attribute").AndroidEnrollmentTarget.GetValueOrDefault() == AndroidDeviceEnrollmentType.ANDROID_MANAGEMENT_API)
                    {
                        return driftProperties.TryGetValue(Utilities.FeatureFlag.AmapiAdpModernStackSupportFeatureFlag.ToString(), out var amapiResult) &&
                               bool.TryParse(amapiResult, out var amapiIsEnabled) && amapiIsEnabled;
                    }

                    return driftProperties.TryGetValue(Utilities.FeatureFlag.AfwAdpModernStackSupportFeatureFlag.ToString(), out var afwResult) &&
                           bool.TryParse(afwResult, out var afwIsEnabled) && afwIsEnabled;
                case "APPLE":
                    return driftProperties.TryGetValue(Utilities.FeatureFlag.IosAdpModernStackSupportFeatureFlag.ToString(), out var result) &&
                           bool.TryParse(result, out var isEnabled) && isEnabled;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns one entry per desired ADP that needs action. ADPs whose installed version UUID
        /// equals the desired one are skipped even if their parameters differ. With nothing
        /// installed, the full desired parameters are used. With a different installed version,
        /// only the differing properties are kept. Installed ADPs without a desired counterpart are
        /// not visited.
        /// </summary>
        private IReadOnlyDictionary<Guid, ApplicationDeploymentParameters> GetDriftedAdpGroups(
            Dictionary<Guid, DesiredDeploymentPolicy> desiredAdps,
            Dictionary<Guid, InstalledDeploymentPolicy> installedAdps)
        {
            Ensure.That(desiredAdps, nameof(desiredAdps)).IsNotNull();
            Ensure.That(installedAdps, nameof(installedAdps)).IsNotNull();

            var driftedGroups = new Dictionary<Guid, ApplicationDeploymentParameters>();

            foreach (var desiredUuid in desiredAdps.Keys)
            {
                var desiredAdp = desiredAdps[desiredUuid];
                var installedAdp = installedAdps.ContainsKey(desiredUuid) ? installedAdps[desiredUuid] : null;
                // Version UUIDs are compared as strings with ordinal equality, so differences in
                // letter case count as different versions.
                var versionsMatch = installedAdp != null && installedAdp.AppDeploymentVersionUUID == desiredAdp.AppDeploymentVersionUUID;

                if (!versionsMatch)
                {
                    var newParameters = desiredAdp.DeploymentParameters;
                    if (installedAdp != null)
                    {
                        newParameters = CalculateDriftedProperties(desiredAdp.DeploymentParameters, installedAdp.DeploymentParameters);
                    }

                    driftedGroups.Add(desiredUuid, newParameters);
                }
            }

            return driftedGroups;
        }

        /// <summary>
        /// For each drifted ADP, emits INSTALL actions for the changed or new settings first, then
        /// REMOVE actions for settings only the installed ADP has. The three dictionaries must
        /// share keys for the entitled lookup to succeed.
        /// </summary>
        private IReadOnlyCollection<ResourceDeploymentPolicyAction> GetDriftedAdpResourceActions(
            IReadOnlyDictionary<Guid, IAdpDeliveryGroup> driftedAdps,
            IReadOnlyDictionary<Guid, DesiredDeploymentPolicy> entitledAdps,
            IReadOnlyDictionary<Guid, InstalledDeploymentPolicy> installedAdps)
        {
            var driftedAdpResourceActions = new List<ResourceDeploymentPolicyAction>();

            foreach (var adpGroup in driftedAdps)
            {
                var entitledAdp = entitledAdps[adpGroup.Key];
                // The drifted group decides which settings are included, and the entitled group
                // provides the values that are sent.
                var adpTokens = SerializePropertiesToJTokenStrings(adpGroup.Value, entitledAdp.AdpDeliveryGroup);

                var installAdpResourceActions = CreateAdpInstallActions(adpGroup.Key, adpTokens, entitledAdp, installedAdps);
                driftedAdpResourceActions.AddRange(installAdpResourceActions);

                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug(
                        "Install ADP actions to be delivered from drift: {@InstallAdpActions}",
                        installAdpResourceActions.Select(a => new { a.ActionUuid, a.ParentResourceUuid }));
                }

                // Returns an empty list when nothing is installed for this UUID, so a newly
                // entitled ADP only produces INSTALL actions.
                var removeAdpResourceActions = CreateAdpRemoveActions(adpGroup.Key, entitledAdp, installedAdps);
                if (removeAdpResourceActions.Any())
                {
                    if (logger.IsEnabled(LogLevel.Debug))
                    {
                        logger.LogDebug(
                            "Remove ADP actions to be delivered from drift: {@RemoveAdpActions}",
                            removeAdpResourceActions.Select(a => new { a.ActionUuid, a.ParentResourceUuid }));
                    }

                    driftedAdpResourceActions.AddRange(removeAdpResourceActions);
                }
            }

            return driftedAdpResourceActions;
        }

        /// <summary>
        /// Creates one INSTALL action per setting token. The action uses the entitled policy and
        /// version, and its adp_settings property holds the JSON pair. Guid.Parse throws
        /// FormatException if the entitled version UUID is not a GUID string.
        /// </summary>
        private List<ResourceDeploymentPolicyAction> CreateAdpInstallActions(
            Guid parentResourceUuid,
            IReadOnlyDictionary<string, string> adpTokens,
            DesiredDeploymentPolicy matchingEntitledAdp,
            IReadOnlyDictionary<Guid, InstalledDeploymentPolicy> installedAdps)
        {
            var adpActions = new List<ResourceDeploymentPolicyAction>();
            var matchingInstalledAdp = installedAdps.ContainsKey(parentResourceUuid) ? installedAdps[parentResourceUuid] : null;

            foreach (var adpSetting in adpTokens)
            {
                string settingsValueFromDevice = null;
                if (matchingInstalledAdp != null)
                {
                    // The installed group is serialized against itself, so its current non-null
                    // settings are available for the reason message. A match marks the setting as
                    // updated; no match marks it as newly added.
                    var adpDeliveryTokens = SerializePropertiesToJTokenStrings(matchingInstalledAdp.AdpDeliveryGroup, matchingInstalledAdp.AdpDeliveryGroup);
                    if (adpDeliveryTokens.TryGetValue(adpSetting.Key, out var settingsValue))
                    {
                        settingsValueFromDevice = settingsValue;
                    }
                }

                // The reason text is cut to the maximum reason length so long JSON values do not
                // exceed it.
                var message = settingsValueFromDevice != null ? $"Deployment parameter updated: '{adpSetting.Key}' changed from '{settingsValueFromDevice}' to '{adpSetting.Value}'." : $"New deployment parameter added: '{adpSetting.Key}' = '{adpSetting.Value}'.";
                var adpAction = new ResourceDeploymentPolicyAction(message.TruncateToMaxLength(ActionReasonMessages.MaxActionCreationReasonLength, logger))
                {
                    DeploymentPolicyUuid = matchingEntitledAdp.DeploymentParameters.Uuid,
                    DeploymentPolicyVersionUuid = Guid.Parse(matchingEntitledAdp.AppDeploymentVersionUUID),
                    DeploymentPolicySettingsName = adpSetting.Key,
                    ParentResourceUuid = matchingEntitledAdp.ParentResourceUuid,
                    Action = "INSTALL",
                    StatusReason = ActionStatusReason.AdpChanged,
                    Properties = new Dictionary<string, string>
                    {
                        { "parent_resource_uuid", matchingEntitledAdp.ParentResourceUuid.ToString() },
                        { "app_deployment_policy_uuid", matchingEntitledAdp.DeploymentParameters.Uuid.ToString() },
                        { "app_deployment_version_uuid", matchingEntitledAdp.AppDeploymentVersionUUID },
                        { "adp_settings_name", adpSetting.Key },
                        { "bundle_identifier", matchingEntitledAdp.ParentResourcePackageIdentifier },
                        { "adp_settings", adpSetting.Value },
                        { "display_name", matchingEntitledAdp.ParentResourcePackageIdentifier },
                    }
                };

                adpActions.Add(adpAction);
            }

            return adpActions;
        }

        /// <summary>
        /// Creates one REMOVE action for each setting that is non-null on the installed ADP but
        /// absent or null on the entitled one. Both groups are serialized against themselves. The
        /// policy and version identifiers come from the installed ADP, since that is where the
        /// setting exists, while bundle and display name come from the entitled ADP.
        /// </summary>
        private List<ResourceDeploymentPolicyAction> CreateAdpRemoveActions(
            Guid parentResourceUuid,
            DesiredDeploymentPolicy matchingEntitledAdp,
            IReadOnlyDictionary<Guid, InstalledDeploymentPolicy> installedAdps)
        {
            var adpActions = new List<ResourceDeploymentPolicyAction>();
            var matchingInstalledAdp = installedAdps.ContainsKey(parentResourceUuid) ? installedAdps[parentResourceUuid] : null;
            if (matchingInstalledAdp == null)
            {
                return adpActions;
            }

            var installedAdpTokens = SerializePropertiesToJTokenStrings(matchingInstalledAdp.AdpDeliveryGroup, matchingInstalledAdp.AdpDeliveryGroup);
            var entitledAdpTokens = SerializePropertiesToJTokenStrings(matchingEntitledAdp.AdpDeliveryGroup, matchingEntitledAdp.AdpDeliveryGroup);
            // Compares only setting names, not values. A setting present on both sides with a
            // different value is handled by an INSTALL action instead.
            foreach (var adpSetting in installedAdpTokens.Where(x => !entitledAdpTokens.Keys.Contains(x.Key)).ToList())
            {
                // Unlike INSTALL actions, REMOVE actions carry no adp_settings property; the
                // removed value appears only in the reason message.
                var adpAction = new ResourceDeploymentPolicyAction($"Deployment parameter removed: '{adpSetting.Key}': '{adpSetting.Value}'.".TruncateToMaxLength(ActionReasonMessages.MaxActionCreationReasonLength, logger))
                {
                    DeploymentPolicyUuid = matchingInstalledAdp.DeploymentParameters.Uuid,
                    DeploymentPolicyVersionUuid = Guid.Parse(matchingInstalledAdp.AppDeploymentVersionUUID),
                    DeploymentPolicySettingsName = adpSetting.Key,
                    ParentResourceUuid = matchingInstalledAdp.ParentResourceUuid,
                    Action = "REMOVE",
                    StatusReason = ActionStatusReason.AdpChanged,
                    Properties = new Dictionary<string, string>
                    {
                        { "parent_resource_uuid", matchingInstalledAdp.ParentResourceUuid.ToString() },
                        { "app_deployment_policy_uuid", matchingInstalledAdp.DeploymentParameters.Uuid.ToString() },
                        { "app_deployment_version_uuid", matchingInstalledAdp.AppDeploymentVersionUUID },
                        { "adp_settings_name", adpSetting.Key },
                        { "bundle_identifier", matchingEntitledAdp.ParentResourcePackageIdentifier },
                        { "display_name", matchingEntitledAdp.ParentResourcePackageIdentifier },
                    }
                };

                adpActions.Add(adpAction);
            }

            return adpActions;
        }
    }
}
