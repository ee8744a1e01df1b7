/*
 * Compares the profiles a device should have against the profiles its state reports, and produces
 * the install/remove actions that close the gap. CalculateDrift reads the installed profiles from
 * the device state's "profile" segment, then runs two passes over them. The first pass walks the
 * entitled auto resources and either records them as already in desired state or emits an action.
 * The second pass walks the installed profiles and emits REMOVE for those no entitled resource
 * claims. Both passes read the same driftProperties dictionary, which carries feature-flag
 * switches and the comma-separated list of imperative profiles delivered through DDM.
 */
using System;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;
using EnsureThat;
using FluentResults;
using Microsoft.Extensions.Logging;
using IsEqual = LanvaRen.UEM.DesiredStateManagement.Entity.VersionHelper;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    /// <summary>
    /// Stateless apart from the logger, so one instance can serve concurrent calls.
    /// </summary>
    public class ProfileDriftCalculator : IDriftCalculator
    {
        private readonly ILogger<ProfileDriftCalculator> logger;

        public ProfileDriftCalculator(ILogger<ProfileDriftCalculator> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Always returns Ok; actions from the entitled pass come before the removal actions in
        /// ResourceActions, and only the entitled pass fills ResourcesInDesiredState.
        /// </summary>
        public Result<DriftOutput> CalculateDrift(
            DesiredResources desiredResource,
            DeviceStateEntity deviceState,
            IDictionary<string, string> driftProperties)
        {
            Ensure.That(desiredResource, nameof(desiredResource)).IsNotNull();
            // A null AutoResources list or missing profile segment becomes an empty list, so a
            // device with no segment yields removal-free, action-free output only when nothing is
            // entitled.
            var autoResources = desiredResource.AutoResources ?? new List<DesiredResource>();

            var installedProfiles = deviceState.GetSegmentAs<ProfileList>("profile")?.InstalledProfiles
                                    ?? new List<InstalledProfile>();

            // The anonymous projections are built only when Debug is enabled, so the per-profile
            // allocations are skipped otherwise.
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug(
                    "Entitled Resources and profile segment of device state for drift calculation: {@EntitledResources}, {@ProfileSegment}",
                    autoResources.Select(r => new
                    {
                        r.Uuid,
                        r.ActionType,
                        r.Version,
                        r.ResourceIdentifier
                    }),
                    installedProfiles.Select(p => new
                    {
                        ProfileId = p.ProfileUuid,
                        p.Identifier,
                        p.Version,
                        p.ManagementType,
                        IsProvisioning = p.IsProvisioningEnabled
                    }));
            }

            var actions = new List<ResourceAction>();
            // Only auto resources are passed here; on-demand resources never produce install or
            // desired-state entries.
            var (desiredActions, desiredInState) =
                GenerateDesiredResourcesActions(installedProfiles, autoResources, driftProperties);
            // 1. Actions for entitled resources (install/remove as needed)
            actions.AddRange(desiredActions);
            // 2. Actions for installed profiles that are no longer entitled (remove only)
            actions.AddRange(GenerateUnEntitledResourcesActions(
                installedProfiles,
                autoResources,
                desiredResource.OnDemandResources ?? new List<DesiredResource>(),
                deviceState.Type,
                driftProperties));

            var result = new DriftOutput()
            {
                ResourceActions = actions,
                ResourcesInDesiredState = desiredInState
            };

            if (logger.IsEnabled(LogLevel.Information))
            {
                logger.LogInformation(
                    "CalculateDrift output for Profiles: {@DriftOutputResourceActions} {@DriftOutputResourceInDesiredState}",
                    result.ResourceActions.Select(a => new
                    {
                        a.Action,
                        a.ResourceUuid,
                        a.ActionUuid
                    }),
                    result.ResourcesInDesiredState.Select(r => new
                    {
                        r.ResourceUuid
                    }));
            }

            // The result is wrapped without any failure path; errors inside the passes surface as
            // exceptions instead.
            return FluentResults.Result.Ok(result);
        }

        /// <summary>
        /// Matches an installed profile on UUID (case-insensitive) and version, so an orphan flag
        /// on an older installed version does not suppress actions for a newer desired version.
        /// </summary>
        private static bool IsOrphanProfileResource(
            DesiredResource desiredResource,
            List<InstalledProfile> installedProfiles,
            IDictionary<string, string> driftProperties)
        {
            var installedResource = installedProfiles.FirstOrDefault(profile =>
                string.Equals(profile.ProfileUuid,
                    desiredResource.Uuid.ToString(),
                    StringComparison.OrdinalIgnoreCase) &&
                desiredResource.Properties.TryGetValue("version", out var resourceVersion) &&
                IsEqual.Equals(profile.Version, resourceVersion, true, ResourceType.PROFILES));

            // Returns false when the flag is off, when no installed profile matches, or when
            // IsOrphan is null.
            return IsOrphanProfileDetectionFeatureFlagEnabled(driftProperties) &&
                   (installedResource?.IsOrphan ?? false);
        }




        /// <summary>
        /// The flag is on only when the key is present and its value parses as a boolean true, e.g.
        /// "True" or "true"; "1" or "yes" leave it off, as does a null dictionary.
        /// </summary>
        private static bool IsOrphanProfileDetectionFeatureFlagEnabled(IDictionary<string, string> driftProperties)
        {
            return driftProperties != null && driftProperties.TryGetValue(Utilities.FeatureFlag.OrphanProfileDetectionFeatureFlag.ToString(), out var isOrphanProfileDetectionEnabled) &&
                   bool.TryParse(isOrphanProfileDetectionEnabled, out var isEnabled) &&
                   isEnabled;
        }

        /// <summary>
        /// Meant to be read together with the action type: a paused assignment or a
        /// workflow-deleted resource reports "installed" even when absent, so REMOVE for them still
        /// produces an action and INSTALL for a paused one counts as satisfied.
        /// </summary>
        private static bool IsProfileNotInstalled(DesiredResource resource, List<InstalledProfile> installedProfiles, bool wfDeletedResource)
        {
            // An installed profile with the same UUID but a different version counts as not
            // installed; e.g. installed "2" with desired "3" makes this true, which drives an
            // INSTALL action.
            return resource.Type == ResourceType.PROFILES
           && resource.AssignmentStatus != AssignmentStatus.Paused
           && !wfDeletedResource
           && !installedProfiles.Any
               (profile =>
                    string.Equals(profile.ProfileUuid,
                        resource.Uuid.ToString(),
                        StringComparison.OrdinalIgnoreCase) &&
                    resource.Properties.TryGetValue("version", out var resourceVersion) &&
                    IsEqual.Equals(profile.Version, resourceVersion, true, ResourceType.PROFILES));
        }

        /// <summary>
        /// Produces a case-insensitive set from the comma-separated value; for example " a , ,b"
        /// becomes {a, b}, since empty pieces are removed and whitespace-only pieces are trimmed to
        /// empty and filtered.
        /// </summary>
        private static HashSet<string> ParseImperativeDDMProfiles(IDictionary<string, string> driftProperties)
        {
            if (driftProperties == null || !driftProperties.TryGetValue("ProfileUuidsOfImperativeProfilesToBeDeliveredViaDDMProtocol", out var value) || string.IsNullOrWhiteSpace(value))
            {
                return new HashSet<string>();
            }

            // The set uses OrdinalIgnoreCase so installed ProfileUuid casing does not matter when
            // looked up later.
            return new HashSet<string>(value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                            .Select(profile => profile.Trim())
                                            .Where(profile => !string.IsNullOrEmpty(profile)),
                StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Null or empty UUIDs never match, even if the set somehow held such an entry.
        /// </summary>
        private static bool IsImperativeDdmProfile(string profileUuid, HashSet<string> excludedProfileUuids)
        {
            if (string.IsNullOrEmpty(profileUuid) || excludedProfileUuids == null)
            {
                return false;
            }

            return excludedProfileUuids.Contains(profileUuid);
        }

        /// <summary>
        /// Same feature-flag gate as IsOrphanProfileResource, but applied directly to an installed
        /// profile with no version matching.
        /// </summary>
        private static bool ShouldSkipOrphanProfile(InstalledProfile profile, IDictionary<string, string> driftProperties)
        {
            return IsOrphanProfileDetectionFeatureFlagEnabled(driftProperties) &&
                   (profile.IsOrphan ?? false);
        }

        /// <summary>
        /// Exact, case-sensitive comparison against the enum member name, so "imperative" in lower
        /// case does not match.
        /// </summary>
        private static bool IsImperativeProfile(InstalledProfile profile)
        {
            return profile?.ManagementType == nameof(SupportedProfileManagementType.IMPERATIVE);
        }

        private static bool IsDeliveryMethodDdm(InstalledProfile profile)
        {
            if (profile == null)
            {
                return false;
            }

            return profile.DeliveryMethod == ResourceDeliveryMethod.DDM;
        }

        /// <summary>
        /// Picks the reason from the installed profile matched by UUID alone, unlike the
        /// version-aware match used to decide whether an action is needed.
        /// </summary>
        private (string, ActionStatusReason) GetActionGenerationReason(List<InstalledProfile> installedProfiles, DesiredResource resource)
        {
            var installedResource = installedProfiles.FirstOrDefault(profile => string.Equals(profile.ProfileUuid,
                resource.Uuid.ToString(),
                StringComparison.OrdinalIgnoreCase));
            // "N/A" stands in for a missing version and is non-empty, so it still reaches the
            // version comparison below.
            var resourceVersion = resource.Properties.TryGetValue("version", out var version) ? version : "N/A";

            if (installedResource == null)
            {
                return ($"Profile assigned but not installed on device. Required version: '{resourceVersion}'.", ActionStatusReason.ResourceAssigned);
            }

            // REMOVE is checked before version mismatch, so a removal of a profile installed at
            // any version always gets ResourceRemovalRequired.
            if (resource.ActionType.EqualsIgnoreCase("REMOVE"))
            {
                return ("Profile removal required due to a system or admin change.", ActionStatusReason.ResourceRemovalRequired);
            }

            if (!string.IsNullOrEmpty(resourceVersion) &&
                !IsEqual.Equals(installedResource.Version, resourceVersion, true, ResourceType.PROFILES) &&
                resource.ActionType.EqualsIgnoreCase("INSTALL"))
            {
                // The message shows the installed version first and the desired version second,
                // using "Unknown" when the device reports no version.
                var desiredVersion = installedResource.Version ?? "Unknown";
                return ($"Profile version change required from '{desiredVersion}' to '{resourceVersion}'.", ActionStatusReason.ResourceVersionChanged);
            }

            // Reached, for example, for an INSTALL whose UUID and version both match, or for an
            // action type that is neither INSTALL nor REMOVE; the error log makes such cases
            // visible.
            logger.LogError("Reason undetermined.");
            return ("Reason undetermined.", ActionStatusReason.ReasonUndetermined);
        }

        /// <summary>
        /// Collects profile UUIDs referenced by app resources through their SDK and app-settings
        /// properties; values that are not valid GUIDs are ignored.
        /// </summary>
        private HashSet<string> GetAppBasedProfiles(IReadOnlyCollection<DesiredResource> desiredResources)
        {
            var profilesAttachedToAnApp = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Track profiles from app resource configurations
            var appResources = desiredResources?.Where(r => r.Type == ResourceType.APPS) ?? Enumerable.Empty<DesiredResource>();
            foreach (var appProperties in appResources.Select(r => r.Properties))
            {
                // SDK profile from app
                if (appProperties.TryGetValue("sdk_settings_profile_uuid", out var sdkProfileUuid) &&
                    Guid.TryParse(sdkProfileUuid, out var sdkGuid))
                {
                    // Guid.ToString() gives the lower-case hyphenated form, so an installed
                    // ProfileUuid only matches if it uses that layout, although casing is ignored
                    // by the set comparer.
                    profilesAttachedToAnApp.Add(sdkGuid.ToString());
                }

                // App settings profile from app
                if (appProperties.TryGetValue("app_settings_profile_uuid", out var appSettingsProfileUuid) &&
                    Guid.TryParse(appSettingsProfileUuid, out var appSettingsGuid))
                {
                    profilesAttachedToAnApp.Add(appSettingsGuid.ToString());
                }
            }

            return profilesAttachedToAnApp;
        }

        /// <summary>
        /// Keeps installed profiles that are not tied to an app, are not provisioning profiles, and
        /// are managed unless the device type is outside the Apple platform list.
        /// </summary>
        private IEnumerable<InstalledProfile> ExcludeAppBasedAndUnmanagedProfiles(
            IReadOnlyCollection<DesiredResource> desiredResources,
            List<InstalledProfile> installedProfiles,
            string deviceType)
        {
            var profilesAttachedToAnApp = GetAppBasedProfiles(desiredResources);
            // The filter is lazy, so each enumeration re-evaluates it; the app-based set is
            // computed once per call, though.
            return installedProfiles.Where(x => !profilesAttachedToAnApp.Contains(x.ProfileUuid) &&
                                                !x.IsProvisioningEnabled &&
                                                (x.IsManaged || !Constants.DeviceType.ApplePlatforms.Contains(deviceType)));
        }

        /// <summary>
        /// Returns the actions to send and the profiles already satisfied; a resource lands in at
        /// most one of the two lists, and skipped resources in neither.
        /// </summary>
        private (IReadOnlyCollection<ResourceAction>, List<ResourceInDesiredState>) GenerateDesiredResourcesActions(List<InstalledProfile> installedProfiles,
            IReadOnlyCollection<DesiredResource> desiredResources, IDictionary<string, string> driftProperties)
        {
            var actions = new List<ResourceAction>();
            var resourcesInDesiredState = new List<ResourceInDesiredState>();
            // Non-profile resources are ignored here, even though the same list also feeds
            // app-based exclusion in the removal pass.
            foreach (var desiredResource in desiredResources.Where(x => x.Type == ResourceType.PROFILES))
            {
                // Orphan check happens first, so an orphan resource is neither actioned nor
                // reported as in desired state.
                if (IsOrphanProfileResource(desiredResource, installedProfiles, driftProperties))
                {
                    // Skip actions for orphan profiles - they don't have valid entitlement data
                    continue;
                }

                // Declarative profiles are left to another calculator, so they too appear in
                // neither list.
                if (IsDeclarativeResource(desiredResource))
                {
                    continue;
                }

                var wfDeletedResource = IsWorkflowDeletedProfileResource(desiredResource);
                var notInstalled = IsProfileNotInstalled(desiredResource, installedProfiles, wfDeletedResource);

                // Desired state means REMOVE with the profile absent, or INSTALL with the matching
                // version present; every other combination, including unknown action types, falls
                // through to create an action.
                if ((notInstalled && desiredResource.ActionType.EqualsIgnoreCase("REMOVE")) ||
                    (!notInstalled && desiredResource.ActionType.EqualsIgnoreCase("INSTALL")))
                {
                    // Profile is already in the desired state
                    resourcesInDesiredState.Add(new ResourceInDesiredState(desiredResource.Uuid, desiredResource.ActionType));
                    logger.LogDebug("Profile Resource {@ResourceUuid} is already in desired state. Current status on device {IsNotInstalled}, {WFDeletedResources}", desiredResource.Uuid, notInstalled, wfDeletedResource);
                    continue;

                }

                // Uses only winning sources with a non-null Source; if none qualify, the action is
                // attributed to a single default "Entitlement" source.
                List<Source> actionSources = desiredResource.ActionSources?.Any(a => a?.Source != null && a.IsWinningSource) != true
                    ? new List<Source> { new Source { Type = "Entitlement" } }
                    : desiredResource.ActionSources.Where(a => a?.Source != null && a.IsWinningSource).Select(a => a.Source).ToList();
                var (reasonMessage, reason) = GetActionGenerationReason(installedProfiles, desiredResource);

                // The reason message is truncated to the configured maximum length before it is
                // stored on the action.
                actions.Add(new ResourceAction(reasonMessage.TruncateToMaxLength<ProfileDriftCalculator>(ActionReasonMessages.MaxActionCreationReasonLength, logger))
                {
                    ResourceUuid = desiredResource.Uuid,
                    Type = ResourceType.PROFILES,
                    Action = desiredResource.ActionType,
                    Properties = desiredResource.Properties,
                    Policy = desiredResource.Policy,
                    Sources = actionSources,
                    StatusReason = reason
                });
            }

            return (actions, resourcesInDesiredState);
        }

        /// <summary>
        /// Decides from the desired resource's "management_type" property with an exact comparison
        /// to the DECLARATIVE name; a missing property means not declarative.
        /// </summary>
        private bool IsDeclarativeResource(
            DesiredResource desiredResource)
        {
            return desiredResource.Properties.TryGetValue("management_type", out var managementType)
                   && managementType == nameof(SupportedProfileManagementType.DECLARATIVE);
        }

        /// <summary>
        /// Emits a REMOVE for each installed, eligible profile whose UUID matches no auto profile
        /// resource; on-demand resources only widen the app-based exclusion set.
        /// </summary>
        private List<ResourceAction> GenerateUnEntitledResourcesActions(
            List<InstalledProfile> installedProfiles,
            IReadOnlyCollection<DesiredResource> desiredResources,
            IReadOnlyCollection<DesiredResource> onDemandDesiredResources,
            string deviceType,
            IDictionary<string, string> driftProperties)
        {
            // ToList materialises the combined auto and on-demand list once before it is scanned
            // for app-attached UUIDs.
            var installedProfilesExcludingAppBasedProfiles = ExcludeAppBasedAndUnmanagedProfiles(desiredResources.Concat(onDemandDesiredResources).ToList(), installedProfiles, deviceType);
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug("InstalledProfilesExcludingAppBasedProfiles and DesiredResources for the profiles while calculating drift: {@InstalledProfilesExcludingAppBasedProfiles}, {@DesiredResources}", installedProfilesExcludingAppBasedProfiles.Select(p => new
                {
                    ProfileId = p.ProfileUuid,
                    p.Version,
                }),
                    desiredResources.Select(r => new
                    {
                        r.Uuid,
                        r.ActionType,
                        r.Version
                    }));
            }

            // Parsed once per call and reused for every installed profile in the loop.
            var imperativeProfilesToBeDeliveredViaDdmProtocol = ParseImperativeDDMProfiles(driftProperties);

            var actions = new List<ResourceAction>();
            foreach (var profile in installedProfilesExcludingAppBasedProfiles)
            {
                if (
                      ShouldSkipOrphanProfile(profile, driftProperties) ||
                      IsDeclarativeProfile(profile) ||
                      SkipRemoveActionForImperativeDdmProfile(profile, imperativeProfilesToBeDeliveredViaDdmProtocol, driftProperties)
                   )
                {
                    // Skip actions for orphan profiles - they don't have valid entitlement data
                    // Skip actions for declarative profiles - they don't have REMOVE action and should be handled by management drift calculator
                    // Skip actions for imperative+DDM profiles based on the list
                    continue;
                }

                // Installed UUIDs that are not GUIDs are skipped, since the action needs a Guid; a
                // UUID match ignores version because version changes are handled by the entitled
                // pass.
                if (!Guid.TryParse(profile.ProfileUuid, out Guid _) ||
                    desiredResources.Any(res =>
                        res.Type == ResourceType.PROFILES &&
                        string.Equals(profile.ProfileUuid,
                            res.Uuid.ToString(),
                            StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                // Properties are copied from the device report so the removal carries the
                // installed version, identifier, management type and name.
                var antiDriftAction = new ResourceAction(
                    "Profile is no longer assigned to the device.")
                {
                    ResourceUuid = Guid.Parse(profile.ProfileUuid),
                    Type = ResourceType.PROFILES,
                    Action = "REMOVE",
                    Sources = new List<Source>
                    {
                        new Source
                        {
                            Type = "DsmGenerated", Origin = SourceOrigin.Drift
                        }
                    },
                    Properties =
                    {
                        { "version", profile.Version },
                        { "identifier", profile.Identifier },
                        { "management_type", profile.ManagementType },
                        { "display_name", profile.Name }
                    },
                    StatusReason = ActionStatusReason.ResourceAssignmentRemoved
                };
                // Context is added only when the device reports one, leaving the key absent
                // otherwise.
                if (profile.Context.HasValue)
                {
                    antiDriftAction.Properties["context"] = profile.Context.Value.ToString();
                }
                actions.Add(antiDriftAction);
            }

            return actions;
        }
        /// <summary>
        /// Same exact name comparison as IsDeclarativeResource, but read from the installed
        /// profile's own ManagementType.
        /// </summary>
        private bool IsDeclarativeProfile(
            InstalledProfile profile)
        {
            return profile.ManagementType == nameof(SupportedProfileManagementType.DECLARATIVE);
        }

        /// <summary>
        /// Returns true only when the Apple DDM delivery flag is on and the profile is either
        /// listed in the DDM set or is imperative with DDM delivery; a null profile never skips.
        /// </summary>
        private bool SkipRemoveActionForImperativeDdmProfile(
            InstalledProfile profile,
            HashSet<string> imperativeProfilesToBeDeliveredViaDdmProtocol,
            IDictionary<string, string> driftProperties)
        {
            if (profile == null)
            {
                return false;
            }

            // With the flag off neither the list nor the delivery method is consulted, so such
            // profiles can still get REMOVE actions.
            if (!FeatureFlagResolver.IsAppleDeclarativeMdmProfileViaDdmDeliveryFeatureEnabled(driftProperties))
            {
                return false;
            }

            if (IsImperativeDdmProfile(profile.ProfileUuid, imperativeProfilesToBeDeliveredViaDdmProtocol))
            {
                LogSkippingActionGenerationForImperativeDdmProfile(profile);
                return true;
            }

            // Check by management type and delivery method
            if (IsImperativeProfile(profile) && IsDeliveryMethodDdm(profile))
            {
                LogSkippingActionGenerationForImperativeDdmProfile(profile);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Guards on Debug level so nothing is formatted when debug logging is off.
        /// </summary>
        private void LogSkippingActionGenerationForImperativeDdmProfile(InstalledProfile profile)
        {
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug(
                    "Skipping REMOVE action for installed profile (imperative+DDM). ProfileUuid: {ProfileUuid}, DisplayName: {DisplayName}",
                    profile.ProfileUuid,
                    profile.Name);
            }
        }

        /// <summary>
        /// An absent "is_workflow_deleted" property means not deleted.
        /// </summary>
        private bool IsWorkflowDeletedProfileResource(DesiredResource resource)
        {
            if (!resource.Properties.TryGetValue("is_workflow_deleted", out var value))
            {
                return false;
            }

            // A value Convert.ToBoolean cannot read, such as "yes", throws here rather than
            // returning false, which aborts the whole drift calculation.
            return Convert.ToBoolean(value);
        }
    }
}
