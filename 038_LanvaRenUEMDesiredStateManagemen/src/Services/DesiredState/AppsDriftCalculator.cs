/*
 * Works out which application install and removal actions one device needs so that its reported
 * application segment matches the app resources assigned to it. CalculateDrift merges the auto and
 * on-demand APPS resources and reads the device's installed apps, managed apps and deployment
 * parameters. It then runs three passes: per-resource install or removal actions, removal of
 * managed apps that are no longer assigned, and deployment-policy actions from the injected
 * calculator. Assigned resources that are checked and need nothing are reported as already in
 * desired state. For each resource, ValidateAppToGenerateAction picks between the installed and
 * not-installed generators, which share TryGenerateInstallAction and the status-reason builders.
 */
using ManagedStatus = LanvaRen.UEM.DeviceSampling.Models.ManagedStatus;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using EnsureThat;
using FluentResults;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    /// <summary>
    /// Holds no state besides its two injected dependencies, so nothing carries over from one
    /// CalculateDrift call to the next.
    /// </summary>
    public class AppsDriftCalculator : IDriftCalculator
    {
        private readonly ILogger<AppsDriftCalculator> logger;
        /// <summary>
        /// Produces the deployment-policy actions; it receives the same filtered APPS list and
        /// deployment parameters that the install and removal passes use.
        /// </summary>
        private readonly IAdpDriftCalculator adpDriftCalculator;

        public AppsDriftCalculator(ILogger<AppsDriftCalculator> logger, IAdpDriftCalculator adpDriftCalculator)
        {
            this.logger = logger;
            this.adpDriftCalculator = adpDriftCalculator;
        }

        /// <summary>
        /// Every path shown returns Ok, so failures surface only as exceptions, for example from
        /// Enum.Parse on an unrecognised deployment_mode. driftProperties is used only by the
        /// deployment-policy calculator.
        /// </summary>
        public Result<DriftOutput> CalculateDrift(DesiredResources desiredResource, DeviceStateEntity deviceState, IDictionary<string, string> driftProperties)
        {
            Ensure.That(desiredResource, nameof(desiredResource)).IsNotNull();
            // Either list may be null and falls back to empty. Only APPS resources are kept, auto
            // ones first, and the per-resource actions keep that order.
            var autoResources = desiredResource.AutoResources ?? Enumerable.Empty<DesiredResource>();
            var onDemandResources = desiredResource.OnDemandResources ?? Enumerable.Empty<DesiredResource>();
            var desiredResourceList = new List<DesiredResource>();
            desiredResourceList.AddRange(autoResources.Where(static resource => resource.Type == ResourceType.APPS));
            desiredResourceList.AddRange(onDemandResources.Where(static resource => resource.Type == ResourceType.APPS));

            // A device with no application segment counts as having no apps at all, so AUTO
            // resources go down the not-installed path and on-demand ones produce nothing.
            var appSegment = deviceState.GetSegmentAs<ApplicationList>("application");
            var managedApps = appSegment?.ManagedApps ?? new List<ManagedApplication>();
            var installedApps = appSegment?.InstalledApps ?? new List<DeviceApplication>();
            var appDeploymentParameters = appSegment?.ApplicationDeploymentParameters ?? [];

            // The anonymous projections are built only when debug logging is on, so both lists are
            // not enumerated for logging otherwise.
            if (this.logger.IsEnabled(LogLevel.Debug))
            {
                this.logger.LogDebug("Entitled Resources and application segment of device state for drift calculation: {@EntitledResources}", desiredResourceList.Select(r => new
                {
                    r.Uuid,
                    r.Type,
                    r.Version,
                    BundleId = r.Properties.GetBundleIdentifier(),
                    r.ResourceIdentifier
                }));

                this.logger.LogDebug("Application Segment: {@InstalledApps} {@ManagedApps} {@ApplicationDeploymentParameters}", installedApps.Select(ia => new
                {
                    ia.ApplicationUuid,
                    ia.BuildVersion,
                    ia.BundleIdentifier,
                    ia.Version
                }), managedApps.Select(ma => new
                {
                    ma.AppDeploymentVersionUUID,
                    ma.BuildVersion,
                    ma.Version,
                    ma.BundleIdentifier,
                    ma.Status
                }), appDeploymentParameters.Select(ad => new { ad.AppDeploymentVersionUUID, ad.DeploymentParameters, ad.ParentResourceUuid }));
            }

            var resourceActions = new List<ResourceAction>();
            (var actions, var generatedActionsResourcesInDesiredState) = GenerateDesiredResourcesActions(installedApps, managedApps, desiredResourceList, deviceState);
            resourceActions.AddRange(actions);

            // This pass uses the full APPS list, deferred and paused entries included, so an app
            // whose assignment is only deferred or paused still counts as assigned and is not
            // removed.
            resourceActions.AddRange(GenerateUnEntitledResourcesActions(managedApps, installedApps, desiredResourceList));

            // generate/validate DeploymentPolicyActions
            IReadOnlyCollection<ResourceDeploymentPolicyAction> deploymentPolicyActions = this.adpDriftCalculator.GetDriftedAdpActions(desiredResourceList, deviceState, appDeploymentParameters, driftProperties);

            // Install and REMOVE actions from both passes share ResourceActions, with the
            // per-resource ones first.
            var driftOutput = new DriftOutput()
            {
                ResourceActions = resourceActions,
                ResourcesInDesiredState = generatedActionsResourcesInDesiredState,
                DeploymentPolicyActions = deploymentPolicyActions
            };

            if (this.logger.IsEnabled(LogLevel.Information))
            {
                this.logger.LogInformation("CalculateDrift output: {@DriftOutputResourceActions} {@DriftOutputDeploymentPolicyActions} {@DriftOutputResourceInDesiredState}",
                driftOutput.ResourceActions.Select(a => new { a.ActionUuid, a.Action, a.ResourceUuid, bundleId = a.Properties.GetBundleIdentifier() }),
                driftOutput.DeploymentPolicyActions.Select(a => new { a.ActionUuid, a.Action }),
                driftOutput.ResourcesInDesiredState.Select(r => new { r.ResourceUuid }));
            }

            return FluentResults.Result.Ok(driftOutput);
        }

        /// <summary>
        /// Priority order, traced: version and retry both true give ResourceConfigurationChanged,
        /// not ResourceVersionChanged. Version alone gives ResourceVersionChanged, and deployment
        /// alone gives ResourceConfigurationChanged. Retry alone gives InstallRetryRequired, and
        /// all false gives ReasonUndetermined.
        /// </summary>
        private static ActionStatusReason ResolveInstallStatusReason(bool versionChanged, bool deploymentChanged, bool requiresRetry)
        {
            if (versionChanged && (deploymentChanged || requiresRetry))
            {
                return ActionStatusReason.ResourceConfigurationChanged;
            }

            if (versionChanged)
            {
                return ActionStatusReason.ResourceVersionChanged;
            }

            if (deploymentChanged)
            {
                return ActionStatusReason.ResourceConfigurationChanged;
            }

            return requiresRetry ? ActionStatusReason.InstallRetryRequired : ActionStatusReason.ReasonUndetermined;
        }

        /// <summary>
        /// A null managed app short-circuits to false. TryGenerateInstallAction covers that case
        /// separately through its no-managed-entry rule.
        /// </summary>
        private static bool HasRetryableAppCondition(
            DesiredResource resource,
            ManagedApplication managedApp,
            string deploymentVersionUUID,
            bool isAppDeploymentVersionUUIDEmpty)
        {
            if (managedApp == null)
            {
                return false;
            }

            var hasRetryableInstallationStatus = HasRetryableInstallationStatus(managedApp, resource);
            var hasDeploymentVersionChanged = HasDeploymentVersionChanged(managedApp, deploymentVersionUUID, isAppDeploymentVersionUUIDEmpty);

            return hasRetryableInstallationStatus || hasDeploymentVersionChanged;
        }

        /// <summary>
        /// On-demand resources never retry automatically. A resource without deployment_mode counts
        /// as AUTO and can retry.
        /// </summary>
        private static bool HasRetryableInstallationStatus(ManagedApplication managedApp, DesiredResource resource)
        {
            return managedApp != null
                && managedApp.RequiresInstallationOnDevice()
                && ExtractDeploymentMode(resource) != DeploymentMode.ON_DEMAND;
        }

        /// <summary>
        /// Only apps reported as Managed are compared, and a blank desired UUID never counts as a
        /// change. The comparison ignores case, so "ABC" and "abc" count as the same deployment
        /// version.
        /// </summary>
        private static bool HasDeploymentVersionChanged(
            ManagedApplication managedApp,
            string deploymentVersionUUID,
            bool isAppDeploymentVersionUUIDEmpty)
        {
            return managedApp != null
                && managedApp.Status == ManagedStatus.Managed
                && !isAppDeploymentVersionUUIDEmpty
                && !deploymentVersionUUID.EqualsIgnoreCase(managedApp.AppDeploymentVersionUUID);
        }

        /// <summary>
        /// A missing key means AUTO. Enum.Parse here is case-sensitive and throws ArgumentException
        /// for a name that matches no member, and nothing in this class catches it.
        /// </summary>
        private static DeploymentMode ExtractDeploymentMode(DesiredResource entitledResource)
        {
            if (!entitledResource.Properties.TryGetValue("deployment_mode", out var deploymentMode))
            {
                return DeploymentMode.AUTO;
            }

            return (DeploymentMode)Enum.Parse(typeof(DeploymentMode), deploymentMode);
        }

        /// <summary>
        /// Convert.ToBoolean accepts only "true" or "false" in any case and maps a null value to
        /// false. Any other text, such as "1", throws FormatException.
        /// </summary>
        private static bool IsAppWorkflowDeleted(DesiredResource entitledResource)
        {
            return entitledResource != null
                && entitledResource.Properties.TryGetValue("is_workflow_deleted", out var isAppWorkflowRecentlyDeleted)
                && Convert.ToBoolean(isAppWorkflowRecentlyDeleted);
        }

        /// <summary>
        /// Builds the human-readable reason and status for an INSTALL.
        /// isDifferentVersionAlreadyInstalled is true only on the not-installed path when a Managed
        /// copy exists.
        /// </summary>
        private (ActionStatusReason StatusReason, string Reason) BuildInstallActionStatusReason(
            DesiredResource resource,
            ManagedApplication? managedApp,
            bool isDifferentVersionAlreadyInstalled)
        {
            // "N/A" is used in the messages and is also what the version comparison below receives
            // when the resource has no version.
            string requiredVersion = resource.Properties.TryGetValue("version", out var v) ? v : "N/A";

            if (managedApp is null)
            {
                // With no managed entry, the required version is left out of the message for
                // EXTERNAL sources and for sources named like ApplicationType.PUBLIC, compared
                // case-insensitively, so "public" gives the short message.
                var isApplicationSourceExternal = resource.Properties.TryGetValue("application_source_type", out var applicationSourceType) &&
                    (applicationSourceType.Equals(ApplicationSourceType.EXTERNAL.ToString(), StringComparison.OrdinalIgnoreCase) ||
                    applicationSourceType.Equals(ApplicationType.PUBLIC.ToString(), StringComparison.OrdinalIgnoreCase));

                var reasonMessage = isApplicationSourceExternal
                    ? "Application assigned but not installed on device."
                    : $"Application assigned but not installed on device. Required version: '{requiredVersion}'.";

                return (ActionStatusReason.ResourceAssigned, reasonMessage);
            }

            var changedVersion = managedApp.Version ?? "Unknown";
            // The UUID is blanked when adp_properties is present, the same rule
            // TryGenerateInstallAction applies, so the message and the install decision agree.
            var deploymentVersionUUID = resource.Properties.TryGetValue("app_deployment_version_uuid", out var deploymentVersionUUIDObject) && !resource.Properties.ContainsKey("adp_properties") ? deploymentVersionUUIDObject : string.Empty;
            bool deploymentVersionChanged = HasDeploymentVersionChanged(managedApp, deploymentVersionUUID, string.IsNullOrWhiteSpace(deploymentVersionUUID));
            var hasRetryableInstallationStatus = HasRetryableInstallationStatus(managedApp, resource);
            var reasons = new List<string>();

            if (isDifferentVersionAlreadyInstalled)
            {
                // A Compare result of 1 means the managed copy is newer: managed "5.0" against
                // required "4.2" gives the rollback wording. Any other result gives the upgrade
                // wording.
                var verReason = VersionHelper.Compare(managedApp.Version, requiredVersion, false, ResourceType.APPS) == 1
                    ? $"Application version rollback required: '{changedVersion}' -> '{requiredVersion}'."
                    : $"Application version upgrade required: '{changedVersion}' -> '{requiredVersion}'.";
                reasons.Add(verReason);
            }

            if (deploymentVersionChanged)
            {
                // deploymentVersionChanged being true implies the UUID above was non-blank, so
                // this reads back the same value.
                resource.Properties.TryGetValue("app_deployment_version_uuid", out var newDeploymentVersionUUID);
                var verReason = $"Application configuration changed. Deployment version updated from '{managedApp.AppDeploymentVersionUUID}' to '{newDeploymentVersionUUID}'.";
                reasons.Add(verReason);
            }

            if (hasRetryableInstallationStatus)
            {
                var verReason = $"Retrying Application installation. Last reported managed app status: '{managedApp.Status}'.";
                reasons.Add(verReason);
            }

            var statusMessage = new StringBuilder();
            // Several reasons are joined with "; ", for example a version-upgrade sentence
            // followed by the retry sentence.
            if (reasons.Count > 0)
            {
                statusMessage.Append(string.Join("; ", reasons));
            }
            else
            {
                // No condition matched. The error log and the fixed text keep the action's reason
                // from being empty.
                this.logger.LogError("Reason undetermined.");
                statusMessage.Append("Reason undetermined.");
            }

            // The status comes from the same three flags that chose the messages, so it always
            // agrees with them.
            var finalStatus = ResolveInstallStatusReason(isDifferentVersionAlreadyInstalled, deploymentVersionChanged, hasRetryableInstallationStatus);
            return (finalStatus, statusMessage.ToString());
        }

        private IReadOnlyCollection<ResourceAction> GenerateUnEntitledResourcesActions(IEnumerable<ManagedApplication> managedApplications, IEnumerable<DeviceApplication> applications, List<DesiredResource> entitlements)
        {
            // This is a deferred query, re-run for every installed app tested. Resources without
            // package_identifier contribute "", which matches only an empty bundle identifier.
            var entitledPackageIds = entitlements.Select(entitlement =>
            entitlement.Properties.TryGetValue("package_identifier", out var bundleId) ? bundleId : string.Empty);

            // Candidates are apps flagged installed, not provisioning-enabled, whose bundle
            // identifier matches no assigned resource, ignoring case.
            var nonEntitledApps = applications.Where(installedApp => !entitledPackageIds.Contains(installedApp.BundleIdentifier, StringComparer.InvariantCultureIgnoreCase) && !installedApp.IsProvisioningEnabled && installedApp.IsInstalled);
            if (this.logger.IsEnabled(LogLevel.Debug))
            {
                this.logger.LogDebug("NonEntitledApps and EntitledPackageIds for the apps while calculating drift: {@NonEntitledApps}, {@EntitledPackageIds}",
                    nonEntitledApps.Select(a => new { a.BundleIdentifier, a.ApplicationUuid, a.Version }), entitledPackageIds);
            }

            var actions = new List<ResourceAction>();
            foreach (var app in nonEntitledApps)
            {
                // Only the first managed entry with the same bundle identifier that is still
                // managed is used. An unassigned app with no such entry is left alone.
                var managedApp = managedApplications.FirstOrDefault(ma => ma.BundleIdentifier.EqualsIgnoreCase(app.BundleIdentifier) && !ma.IsNotManaged());
                // The properties describe the installed copy. version_identifier falls back to the
                // managed build version when the device reported none, and ResourceUuid is the
                // device's application UUID because no assigned resource exists.
                if (managedApp is not null)
                {
                    // build out desired state
                    actions.Add(new ResourceAction("Application is no longer assigned to the device.")
                    {
                        Action = "REMOVE",
                        Type = ResourceType.APPS,
                        Sources = [new Source { Type = "DsmGenerated", Origin = SourceOrigin.Drift }],
                        Properties = new Dictionary<string, string>
                        {
                            { "package_identifier", app.BundleIdentifier },
                            { "version", app.Version },
                            { "application_type", app.ApplicationType },
                            { "is_system_app", app.IsSystemApp.GetValueOrDefault().ToString() },
                            { "sample_source", app.Source },
                            { "is_device_scope", app.IsDeviceScope.ToString() },
                            { "version_identifier", string.IsNullOrEmpty(app.BuildVersion) ? managedApp.BuildVersion : app.BuildVersion },
                            { "display_name", app.Name }
                        },
                        ResourceUuid = app.ApplicationUuid,
                        StatusReason = ActionStatusReason.ResourceAssignmentRemoved
                    });
                }
            }

            if (this.logger.IsEnabled(LogLevel.Debug))
            {
                this.logger.LogDebug("GenerateRemoveActions output for the apps while calculating drift: {@ResourceActions}", actions.Select(a => new { a.ActionUuid, a.Action, a.ResourceUuid, bundleId = a.Properties.GetBundleIdentifier() }));
            }

            return actions;
        }

        /// <summary>
        /// Each non-deferred, non-paused resource ends up in at most one of the two returned lists,
        /// and may end up in neither.
        /// </summary>
        private (IReadOnlyCollection<ResourceAction> DesiredResourceActions, List<ResourceInDesiredState> GeneratedActionOnDesiredResources) GenerateDesiredResourcesActions(
            IEnumerable<DeviceApplication> installedApps,
            ICollection<ManagedApplication> managedApplications,
            List<DesiredResource> desiredResources,
            DeviceStateEntity deviceState)
        {
            var actions = new List<ResourceAction>();
            var generatedActionOnDesiredResources = new List<ResourceInDesiredState>();

            foreach (var resource in desiredResources.Where(r => r.AssignmentStatus != AssignmentStatus.Deferred && !r.IsDeploymentStatusPaused))
            {
                ProcessResource(resource, installedApps, managedApplications, deviceState, actions, generatedActionOnDesiredResources);
            }

            if (this.logger.IsEnabled(LogLevel.Debug))
            {
                this.logger.LogDebug("GenerateInstallActions output for the apps while calculating drift: {@ResourceActions}, {@ResourceInDesiredState}",
                    actions.Select(a => new { a.Action, a.ResourceUuid, bundleId = a.Properties.GetBundleIdentifier() }),
                    generatedActionOnDesiredResources.Select(r => new { r.ResourceUuid }));
            }

            return (actions, generatedActionOnDesiredResources);
        }

        /// <summary>
        /// Routes one resource to the installed or not-installed generator and records whichever
        /// result that generator produced.
        /// </summary>
        private void ProcessResource(
            DesiredResource resource,
            IEnumerable<DeviceApplication> installedApps,
            ICollection<ManagedApplication> managedApplications,
            DeviceStateEntity deviceState,
            List<ResourceAction> resourceActions,
            List<ResourceInDesiredState> resourceInDesiredState)
        {
            (var isAppEntitled, var isAppInstalled) = ValidateAppToGenerateAction(resource, installedApps, deviceState);

            // Both flags false means a non-AUTO resource with no copy installed at its version and
            // no auto-update upgrade due. It gets neither an action nor a desired-state entry.
            if (!isAppEntitled && !isAppInstalled)
            {
                return;
            }

            // Non-null winning sources are used, with a single "Entitlement" source as the
            // fallback. They replace whatever Sources the generator set, including null.
            var winningSources = resource.ActionSources?.Any(a => a?.Source != null && a.IsWinningSource) == true
                ? resource.ActionSources.Where(a => a?.Source != null && a.IsWinningSource).Select(a => a.Source).ToList()
                : [new Source { Type = "Entitlement" }];

            (var action, var resourceInState) = isAppEntitled
                ? GenerateActionForInstalledResource(resource, managedApplications)
                : GenerateActionForNotInstalledResource(resource, managedApplications);

            // Each generator returns exactly one non-null element of its pair.
            if (action != null)
            {
                action.Sources = winningSources;
                resourceActions.Add(action);
            }
            else
            {
                resourceInDesiredState.Add(resourceInState);
            }
        }

        /// <summary>
        /// The first flag is true when an installed copy matches the resource's version. The second
        /// is true for every AUTO resource, or for an on-demand resource with
        /// keep_app_updated_automatically "true" whose installed copy is older.
        /// </summary>
        private (bool IsAppEntitled, bool IsAppInstalled) ValidateAppToGenerateAction(
            DesiredResource entitledResource,
            IEnumerable<DeviceApplication> installedApps,
            DeviceStateEntity deviceState)
        {
            (var packageId, var version, var versionString, var deploymentMode, var isAutoUpdateOn) = ExtractAppProperties(entitledResource);

            var hasUnknownOrZeroVersion = string.IsNullOrWhiteSpace(version) || version.Equals("0.0.0.0");
            var isEntitledAppInstalled = false;
            var isAppVersionMoreThanInstalledVersion = false;

            // Because every AUTO resource sets the second flag, ProcessResource never drops an
            // AUTO resource without a result.
            if (deploymentMode == DeploymentMode.AUTO)
            {
                isAppVersionMoreThanInstalledVersion = true;
            }

            // In most device checkins, both sets of checks are executed  based on whether the entitled app is not installed and whether there is version difference
            // between the entitled app and the installed app.
            foreach (var installedApp in installedApps.Where(a => a.IsInstalled))
            {
                // VersionHelper.Equals receives both the raw version and the composed
                // versionString, so how it weighs the two is decided there.
                if (packageId.EqualsIgnoreCase(installedApp.BundleIdentifier))
                {
                    // Ignore isEntitledAppInstalled if version is empty or 0.0.0.0 and Package IDs are same.
                    if (hasUnknownOrZeroVersion || VersionHelper.Equals(version, installedApp.Version, versionString, deviceState, packageId, this.logger, ResourceType.APPS))
                    {
                        isEntitledAppInstalled = true;
                    }
                }

                // Example: on-demand version "2.0" with keep_app_updated_automatically "true" and
                // installed "1.5" gives Compare -1, so the flag is set and the not-installed path
                // can upgrade. With "false", the resource is dropped.
                if (!isAppVersionMoreThanInstalledVersion && packageId.EqualsIgnoreCase(installedApp.BundleIdentifier) && VersionHelper.Compare(installedApp.Version, version, false, ResourceType.APPS) == -1 && bool.TryParse(isAutoUpdateOn, out var runsUntilInstallOnAllDevices) && runsUntilInstallOnAllDevices)

                {
                    isAppVersionMoreThanInstalledVersion = true;
                }
            }

            return (isEntitledAppInstalled, isAppVersionMoreThanInstalledVersion);
        }

        private (string PackageId, string Version, string VersionString, DeploymentMode DeploymentMode, string IsAutoUpdateOn) ExtractAppProperties(DesiredResource entitledResource)
        {
            var packageId = entitledResource.Properties.TryGetValue("package_identifier", out var bundleIdentfier) ? bundleIdentfier : string.Empty;
            var version = entitledResource.Properties.TryGetValue("version", out var v) ? v : string.Empty;
            var major = entitledResource.Properties.TryGetValue("version_major", out var m) ? m : "0";
            var minor = entitledResource.Properties.TryGetValue("version_minor", out var mi) ? mi : "0";
            var build = entitledResource.Properties.TryGetValue("version_build", out var b) ? b : "0";
            var revision = entitledResource.Properties.TryGetValue("version_revision", out var r) ? r : "0";
            var deploymentMode = entitledResource.Properties.TryGetValue("deployment_mode", out var d) ? (DeploymentMode)Enum.Parse(typeof(DeploymentMode), d) : DeploymentMode.AUTO;
            // && binds before ?:, so the auto-update value is read only for ON_DEMAND. For any
            // other mode it is empty, and bool.TryParse then fails.
            var isAutoUpdateOn = deploymentMode == DeploymentMode.ON_DEMAND && entitledResource.Properties.TryGetValue("keep_app_updated_automatically", out var runsUntilInstallOnAllDevices) ? runsUntilInstallOnAllDevices : string.Empty;
            var versionString = major + "." + minor + "." + build + "." + revision;
            return (packageId, version, versionString, deploymentMode, isAutoUpdateOn);
        }

        /// <summary>
        /// A resource without package_identifier compares "" and matches only a managed app whose
        /// bundle identifier is the empty string.
        /// </summary>
        private bool ResourceMatchesManagedApplication(ManagedApplication managedApplication, DesiredResource resource)
        {
            var packageId = resource.Properties.TryGetValue("package_identifier", out var bundleIdentfier) ? bundleIdentfier : string.Empty;
            return string.Equals(packageId, managedApplication.BundleIdentifier, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reached when a copy at the assigned version is installed. The outcome is a REMOVE, an
        /// INSTALL, or a desired-state entry.
        /// </summary>
        private (ResourceAction ResourceAction, ResourceInDesiredState ResourceInState) GenerateActionForInstalledResource(DesiredResource resource, ICollection<ManagedApplication> managedApplications)
        {
            var managedApplication = managedApplications.FirstOrDefault(ma => ResourceMatchesManagedApplication(ma, resource));

            // A REMOVE is also issued when there is no managed entry, because a null status
            // differs from MDMRemoved. If the managed app already reports MDMRemoved, flow
            // continues to the install check.
            if (resource.ActionType.EqualsIgnoreCase("REMOVE") || resource.ActionType.EqualsIgnoreCase("BLOCK_OR_REMOVE"))
            {
                var app = managedApplication;
                if (app?.Status != ManagedStatus.MDMRemoved)
                {
                    var actionSources = resource.ActionSources?.Where(s => s.IsWinningSource && s.Source != null)?.Select(s => s.Source)?.ToList();
                    return (new ResourceAction("Application removal required due to a system or admin change.")
                    {
                        Action = "REMOVE",
                        ResourceUuid = resource.Uuid,
                        Type = ResourceType.APPS,
                        Properties = resource.Properties,
                        Policy = resource.Policy,
                        Sources = actionSources?.Count > 0 ? actionSources : null,
                        StatusReason = ActionStatusReason.ResourceRemovalRequired
                    }, null);
                }
            }

            // On this path an INSTALL follows only for a retry or deployment change on the managed
            // app, or when there is no managed entry and is_resource_management_allowed is true.
            if (TryGenerateInstallAction(resource, managedApplications, out var resourceAction, out _))
            {
                return resourceAction;
            }

            if (this.logger.IsEnabled(LogLevel.Debug))
            {
                this.logger.LogDebug("Desired Resource with {@Resource} is already in desired state, current installation status on device is Installed", new { resource.Uuid, BundleId = resource.Properties.GetBundleIdentifier() });
            }

            return (null, new ResourceInDesiredState(resource.Uuid, resource.ActionType));
        }

        /// <summary>
        /// Decides whether an INSTALL is due and builds it. The managed entry found is also handed
        /// back through managedApp.
        /// </summary>
        private bool TryGenerateInstallAction(
            DesiredResource resource,
            IEnumerable<ManagedApplication> managedApplications,
            out (ResourceAction ResourceAction, ResourceInDesiredState ResourceInState) generatedActionForResource,
            out ManagedApplication managedApp,
            bool generateActionForNotInstalled = false)
        {
            managedApp = managedApplications.FirstOrDefault(ma => ResourceMatchesManagedApplication(ma, resource));
            // Despite its name, this holds the deployment version UUID. It is blank when the key
            // is missing or adp_properties is present.
            var adpProperties = resource.Properties.TryGetValue("app_deployment_version_uuid", out var deploymentVersionUUIDObject) && !resource.Properties.ContainsKey("adp_properties") ? deploymentVersionUUIDObject : string.Empty;
            bool isAppDeploymentVersionUUIDEmpty = string.IsNullOrWhiteSpace(adpProperties);

            // On the not-installed path a Managed entry means another version is managed. This
            // flag drives the version message and the rollback properties.
            bool shouldUpdateNotInstalledApp = generateActionForNotInstalled &&
                managedApp?.Status is ManagedStatus.Managed;
            bool hasActionConditionOnInstalledApp = HasRetryableAppCondition(
                resource,
                managedApp,
                adpProperties,
                isAppDeploymentVersionUUIDEmpty);

            bool shouldInstallInstalledApp = !generateActionForNotInstalled && hasActionConditionOnInstalledApp;
            bool hasActionConditionOnManagedApp = shouldUpdateNotInstalledApp || hasActionConditionOnInstalledApp;
            // With no managed entry, the not-installed path always installs, while the installed
            // path installs only when management is allowed.
            bool shouldInstallNotInstalledApp = managedApp == null && (generateActionForNotInstalled || IsAppManagementAllowed(resource));

            // Taken together, an install follows when the managed app has a retry or deployment
            // condition, or the not-installed path finds a Managed entry, or there is no managed
            // entry and either the not-installed path applies or management is allowed.
            bool shouldInstallApp = shouldInstallInstalledApp || hasActionConditionOnManagedApp || shouldInstallNotInstalledApp;

            if (shouldInstallApp)
            {
                generatedActionForResource = GeneratedResourceAction(resource, managedApp, shouldUpdateNotInstalledApp);
                return true;
            }

            // The default tuple has both elements null, and the callers read it only when the
            // method returns true.
            generatedActionForResource = default;
            return false;
        }

        private (ResourceAction ResourceAction, ResourceInDesiredState ResourceInState) GeneratedResourceAction(DesiredResource resource, ManagedApplication managedApp, bool isDifferentVersionAlreadyInstalled)
        {
            var (statusReason, reason) = BuildInstallActionStatusReason(resource, managedApp, isDifferentVersionAlreadyInstalled);
            // The reason is cut to the action-reason length limit. Sources set here are replaced
            // by ProcessResource.
            var generatedInstallActionForResource = new ResourceAction(reason.TruncateToMaxLength<AppsDriftCalculator>(Utilities.ActionReasonMessages.MaxActionCreationReasonLength, this.logger))
            {
                Action = "INSTALL",
                ResourceUuid = resource.Uuid,
                Type = ResourceType.APPS,
                Properties = resource.Properties,
                Policy = resource.Policy,
                StatusReason = statusReason,
                Sources = resource.ActionSources?.Where(s => s != null && s.IsWinningSource).Select(s => s.Source).ToList() is { Count: > 0 } sources ? sources : null
            };

            var version = resource.Properties.TryGetValue("version", out var l) ? l : string.Empty;
            // Rollback properties are added only when a differing Managed copy is newer. For
            // example, managed "3.0" against desired "2.5" gives Compare 1, with context "device"
            // or "user" from IsDeviceScope.
            if (managedApp != null && isDifferentVersionAlreadyInstalled && VersionHelper.Compare(managedApp.Version, version, false, ResourceType.APPS) == 1)
            {
                generatedInstallActionForResource.Properties.Add("rollback_app_build_version", managedApp.BuildVersion);
                generatedInstallActionForResource.Properties.Add("rollback_app_context", managedApp.IsDeviceScope ? "device" : "user");
            }

            return (generatedInstallActionForResource, null);
        }

        /// <summary>
        /// Reached when no installed copy matches the assigned version, which covers AUTO resources
        /// and on-demand upgrades that are due.
        /// </summary>
        private (ResourceAction ResourceAction, ResourceInDesiredState ResourceInState) GenerateActionForNotInstalledResource(DesiredResource resource, ICollection<ManagedApplication> managedApplications)
        {
            // Removal or a deleted workflow is already satisfied here, since no copy at the
            // assigned version is installed.
            if (resource.ActionType.EqualsIgnoreCase("REMOVE")
                || resource.ActionType.EqualsIgnoreCase("BLOCK_OR_REMOVE")
                || IsAppWorkflowDeleted(resource))
            {
                ////present in desired state
                if (this.logger.IsEnabled(LogLevel.Debug))
                {
                    this.logger.LogDebug("Desired Resource with {@Resource} is already in desired state, current installation status is not installed.", new { resource.Uuid, BundleId = resource.Properties.GetBundleIdentifier() });
                }

                return (null, new ResourceInDesiredState(resource.Uuid, resource.ActionType));
            }

            // add install action if it is applicable for uninstalled app.
            if (TryGenerateInstallAction(resource, managedApplications, out var generatedActionForResource, out var app, true))
            {
                return generatedActionForResource;
            }

            if (this.logger.IsEnabled(LogLevel.Debug))
            {
                this.logger.LogDebug("Desired Resource with {@Resource} is already in desired state, current installation status on device is {@Status}", new { resource.Uuid, BundleId = resource.Properties.GetBundleIdentifier() }, app?.Status);
            }

            return (null, new ResourceInDesiredState(resource.Uuid, resource.ActionType));
        }

        /// <summary>
        /// Only text that bool.TryParse reads as true, such as "True", allows management. A missing
        /// key or text like "yes" gives false.
        /// </summary>
        private bool IsAppManagementAllowed(DesiredResource resource)
        {
            return resource.Properties.TryGetValue("is_resource_management_allowed", out var isResourceManagementAllowed) && bool.TryParse(isResourceManagementAllowed, out var managementAllowed) && managementAllowed;
        }
    }
}
