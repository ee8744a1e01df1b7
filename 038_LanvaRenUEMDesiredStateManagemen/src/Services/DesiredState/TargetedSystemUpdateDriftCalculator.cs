/*
 * Compares the targeted system updates assigned to a device with those recorded in the device's
 * software_update segment and returns the actions needed to reconcile them. CalculateDrift filters
 * the desired resources to TARGETED_SYSTEM_UPDATE entries and passes them through two separate
 * checks. The first check matches each desired resource to a device update by Uuid and produces
 * INSTALL actions or desired-state records. The second check matches by external_update_uuid and
 * produces STOP_TRACKING actions for device updates that no desired resource still claims. Both
 * sets of actions go into one DriftOutput. INSTALL actions come first, followed by STOP_TRACKING
 * actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;
using EnsureThat;
using FluentResults;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using Ensure = EnsureThat.Ensure;
using TargetedSystemUpdate = LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.TargetedSystemUpdate;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    /// <summary>
    /// Keeps no state apart from the logger, so one instance can serve many calculations.
    /// </summary>
    public class TargetedSystemUpdateDriftCalculator : IDriftCalculator
    {
        /// <summary>
        /// Used for debug and information tracing, and also passed to the reason-truncation helper
        /// so it can log when it shortens a message.
        /// </summary>
        private readonly ILogger<TargetedSystemUpdateDriftCalculator> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetedSystemUpdateDriftCalculator"/> class.
        /// </summary>
        /// <param name="logger"></param>
        public TargetedSystemUpdateDriftCalculator(ILogger<TargetedSystemUpdateDriftCalculator> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Installs a targeted system update on the platform with current state, if not already installed.
        /// </summary>
        /// <param name="desiredResource"></param>
        /// <param name="deviceState"></param>
        /// <param name="driftProperties"></param>
        /// <returns><see cref="DriftOutput"/></returns>
        public Result<DriftOutput> CalculateDrift(DesiredResources desiredResource,
            DeviceStateEntity deviceState, IDictionary<string, string> driftProperties)
        {
            // Both checks throw through EnsureThat on null, which is why the method never returns
            // a failed Result. The second check requires the software_update segment to exist on
            // the device state before any drift is calculated.
            Ensure.That(desiredResource, nameof(desiredResource)).IsNotNull();
            Ensure.That(deviceState.Segments["software_update"], "SoftwareUpdate").IsNotNull();

            // A null AutoResources list is treated as empty. Only resources of the
            // targeted-system-update type take part, so resources of other types can neither
            // trigger installs nor keep a device update from being stopped.
            var desiredResources = (desiredResource.AutoResources ?? Enumerable.Empty<DesiredResource>())
                .Where(x => x.Type == ResourceType.TARGETED_SYSTEM_UPDATE)
                .ToArray();

            // The segment is treated as possibly null from here on, and every later access goes
            // through null-conditional operators.
            var softwareUpdateSegment = deviceState.GetSegmentAs<SoftwareUpdateSegmentEntity>("software_update");

            // The guard avoids building the anonymous projections when debug logging is off.
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug("Entitled Resources and segment of device state for drift calculation: {@EntitledResources}",
                    desiredResources.Select(r => new
                {
                    r.Uuid,
                    r.ActionType,
                    r.Version,
                    r.ResourceIdentifier,
                }));
                logger.LogDebug("SoftwareUpdateSegment: {@TargetedSystemUpdates} {@ScheduleOsUpdates}",
                    softwareUpdateSegment?.TargetedSystemUpdates?.Select(tsu => new
                    {
                        tsu.Uuid,
                        tsu.RevisionNumber,
                        tsu.DeploymentVersionUuid,
                        tsu.ArticleId
                    }),
                    softwareUpdateSegment?.ScheduleOsUpdates?.Select(sou => new
                    {
                        sou.UpdateIdentifier,
                        sou.Version
                    })
                );
            }

            // May be null. FindExistingUpdate then reports no match, so every desired resource
            // gets an INSTALL action.
            var targetedUpdates = softwareUpdateSegment?.TargetedSystemUpdates;
            List<ResourceAction> resourceActions = new List<ResourceAction>();
            // desiredResources is already an array, so the cast reuses it. Arrays satisfy the
            // IReadOnlyCollection parameter of GenerateDesiredResourcesActions.
            var arrDesiredResources = desiredResources as DesiredResource[] ?? desiredResources.ToArray();

            (IReadOnlyCollection<ResourceAction> entitledResourceActions, List<ResourceInDesiredState> resourcesInDesiredState) =
                GenerateDesiredResourcesActions(targetedUpdates, arrDesiredResources);

            // Entitled actions are added first, so INSTALL actions always come before
            // STOP_TRACKING actions in the output list.
            resourceActions.AddRange(entitledResourceActions);
            // Receives the same filtered resources. Entitlement here is judged by the
            // external_update_uuid property, not by the Uuid used for installs.
            resourceActions.AddRange(GenerateUnEntitledResourcesActions(softwareUpdateSegment,
                desiredResources));

            var driftResult = new DriftOutput
            {
                ResourceActions = resourceActions,
                ResourcesInDesiredState = resourcesInDesiredState,
            };

            if (logger.IsEnabled(LogLevel.Information))
            {
                logger.LogInformation("Drift output for TargetedSystemUpdate: {@DriftOutputResourceActions} {@DriftOutputResourceInDesiredState}",
                 driftResult.ResourceActions.Select(a => new
                 {
                     a.Action,
                     a.ResourceUuid,
                     a.ActionUuid,
                 }),

                 driftResult.ResourcesInDesiredState.Select(r => new
                 {
                     r.ResourceUuid
                 }));
            }

            // Always succeeds once the guards pass. An empty desired set against an empty segment
            // yields an output with no actions and no desired-state entries.
            return FluentResults.Result.Ok(driftResult);
        }

        /// <summary>
        /// A missing Status counts as not retriable, so such an update can only be reinstalled
        /// through a deployment version change.
        /// </summary>
        private static bool IsRetriableStatus(TargetedSystemUpdate existingUpdate)
        {
            // Only FAILED status should trigger retry - in-flight statuses (Downloading, Installing, etc.) should not be retried as they may succeed
            return existingUpdate.Status.HasValue && existingUpdate.Status.Value is SupportedTargetedSystemUpdateStatus.DOWNLOAD_FAILED or SupportedTargetedSystemUpdateStatus.INSTALL_FAILED;
        }

        /// <summary>
        /// Returns null for a null or empty list.
        /// </summary>
        private static TargetedSystemUpdate? FindExistingUpdate(List<TargetedSystemUpdate>? targetedUpdates,
            DesiredResource resource)
        {
            // Short-circuits before LINQ so that a null list from a missing segment needs no
            // special handling by the caller.
            if (targetedUpdates == null || targetedUpdates.Count == 0)
            {
                return null;
            }

            // Match by uuid from resource
            return targetedUpdates.SingleOrDefault(update => update.Uuid == resource.Uuid);
        }

        /// <summary>
        /// Every desired resource ends up in exactly one of the two returned lists: either an
        /// INSTALL action or a desired-state record. For example, an update whose status is
        /// INSTALL_FAILED and whose deployment_version_uuid still matches gets an INSTALL with
        /// InstallRetryRequired. An INSTALLED update is recorded as in desired state even if its
        /// deployment version differs.
        /// </summary>
        private (IReadOnlyCollection<ResourceAction>, List<ResourceInDesiredState>) GenerateDesiredResourcesActions(
            List<TargetedSystemUpdate>? targetedUpdates,
            IReadOnlyCollection<DesiredResource> desiredResources)
        {
            var resourceActions = new List<ResourceAction>();
            var resourcesInDesiredState = new List<ResourceInDesiredState>();

            foreach (var resource in desiredResources)
            {
                // SingleOrDefault throws InvalidOperationException if the device reports two
                // updates with the same Uuid, so duplicates stop the whole calculation rather than
                // picking one.
                var existingUpdate = FindExistingUpdate(targetedUpdates, resource);

                if (existingUpdate == null)
                {
                    // No existing update - install it
                    logger.LogDebug("Device does not have assigned targeted_system_update_uuid, generating INSTALL action: ResourceUuid={ResourceUuid}",
                        resource.Uuid);
                    // Passing null for the existing update selects the ResourceAssigned branch,
                    // whatever the two flags are.
                    var (actionReason, statusReason) = GetActionGenerationReason(resource, null, false, false);
                    var action = CreateInstallAction(resource,
                        actionReason.TruncateToMaxLength(Utilities.ActionReasonMessages.MaxActionCreationReasonLength, logger), statusReason);
                    resourceActions.Add(action);
                }
                else
                {
                    // Already returns false for INSTALLED and REBOOT_PENDING. Those states
                    // therefore never reach the install branch, because IsRetriableStatus is also
                    // false for them.
                    var deploymentParamsChanged = ShouldInstallForDeploymentChanges(existingUpdate, resource);
                    var statusIsRetriable = IsRetriableStatus(existingUpdate);

                    // Install if deployment parameters changed OR if previous attempt failed
                    if (deploymentParamsChanged || statusIsRetriable)
                    {
                        // When both flags are true, the log reports the deployment change,
                        // matching the priority used by GetActionGenerationReason.
                        var reason = deploymentParamsChanged 
                            ? "deployment parameters changed" 
                            : "retriable status detected";
                        
                        logger.LogDebug("Generating INSTALL action because {Reason}: ResourceUuid={ResourceUuid}, ExistingStatus={ExistingStatus}, DeploymentVersionChanged={DeploymentVersionChanged}, IsRetriable={IsRetriable}",
                            reason, resource.Uuid, existingUpdate.Status, deploymentParamsChanged, statusIsRetriable);
                        
                        var (actionReason, statusReason) = GetActionGenerationReason(resource, existingUpdate, deploymentParamsChanged, statusIsRetriable);   
                        var action = CreateInstallAction(resource,
                            actionReason.TruncateToMaxLength(Utilities.ActionReasonMessages.MaxActionCreationReasonLength, logger), statusReason);
                        resourceActions.Add(action);
                    }
                    else
                    {
                        // Already installed or in progress - no action needed
                        logger.LogDebug(
                            "No drift detected for targeted system update: ResourceUuid={ResourceUuid}, ExistingStatus={ExistingStatus}, DeploymentVersionChanged={DeploymentVersionChanged}, IsRetriable={IsRetriable}",
                            resource.Uuid, existingUpdate.Status, deploymentParamsChanged, statusIsRetriable);
                        // Statuses that are neither retriable nor changed, including in-flight
                        // ones such as downloading, are reported as satisfying the INSTALL action,
                        // so no duplicate install is issued while one is running.
                        resourcesInDesiredState.Add(
                            new ResourceInDesiredState(resource.Uuid, "INSTALL"));
                    }
                }
            }

            return (resourceActions, resourcesInDesiredState);
        }

        /// <summary>
        /// Returns a readable reason and a status code. Which branch applies depends only on
        /// whether an existing update is given and on the two flags, checked in a fixed order.
        /// </summary>
        private (string actionReason, ActionStatusReason statusReason) GetActionGenerationReason(
            DesiredResource resource,
            TargetedSystemUpdate? existingUpdate,
            bool deploymentParamsChanged,
            bool isStatusRetryable)
        {
            // Missing properties become "N/A" in the message instead of failing. Properties itself
            // is read without a null check.
            var articleId = resource.Properties.TryGetValue("article_id", out var articleIdValue) ? articleIdValue : "N/A";
            var version = resource.Properties.TryGetValue("version", out var versionValue) ? versionValue : "N/A";

            // A device with no matching update always yields ResourceAssigned, naming the desired
            // version.
            if (existingUpdate == null)
            {
                var actionReason = $"System update assigned to device. Required version: '{version}'.";
                var statusReason = ActionStatusReason.ResourceAssigned;
                return (actionReason, statusReason);
            }

            // Check deployment version change first - this takes priority over retry
            // because the deployment parameters have fundamentally changed
            if (deploymentParamsChanged && isStatusRetryable)
            {
                // The existing revision is shown as the "from" version and the desired resource's
                // version property as the "to" version. For example, RevisionNumber "7" and
                // version "9" give "from '7' to '9'".
                var existingVersion = existingUpdate.RevisionNumber ?? "Unknown";
                var actionReason =
                    $"Version upgrade required from '{existingVersion}' to '{version}'. Previous download failed; retrying update installation.";
                // Both flags together still report ResourceConfigurationChanged, not
                // InstallRetryRequired.
                var statusReason = ActionStatusReason.ResourceConfigurationChanged;
                return (actionReason, statusReason);
            }
            
            // Deployment parameters changed
            if (deploymentParamsChanged)
            {
                var existingVersion = existingUpdate.RevisionNumber ?? "Unknown";
                var actionReason = $"System update version upgrade required: '{existingVersion}' -> '{version}'.";
                var statusReason = ActionStatusReason.ResourceConfigurationChanged;
                return (actionReason, statusReason);
            }

            // Retry scenario: previous attempt failed, retrying installation
            if (isStatusRetryable)
            {
                var actionReason =
                    $"Retrying system update due to previous failure. Article ID: '{articleId}'. Revision: '{version}'.";
                var statusReason = ActionStatusReason.InstallRetryRequired;
                return (actionReason, statusReason);
            }

            // Reached only when an existing update is given and both flags are false. The caller
            // still gets a usable pair instead of an exception.
            logger.LogError("Reason undetermined.");

            return ("Reason undetermined.", ActionStatusReason.ReasonUndetermined);
        }

        /// <summary>
        /// Example: the device holds updates with external ids A and B, and the desired resources
        /// carry external_update_uuid A. One STOP_TRACKING action is returned, for B.
        /// </summary>
        private List<ResourceAction> GenerateUnEntitledResourcesActions(
            SoftwareUpdateSegmentEntity? softwareUpdateSegment,
            IReadOnlyCollection<DesiredResource>? desiredResources)
        {
            // With no device updates there is nothing to stop, so desired resources are not
            // examined at all.
            if (softwareUpdateSegment?.TargetedSystemUpdates == null || softwareUpdateSegment.TargetedSystemUpdates.Count == 0)
            {
                return new List<ResourceAction>();
            }

            // Build list of external_update_uuids from desired resources (policy onboarded resources)
            var entitledExternalUpdateUuids = desiredResources?
                .Select(dr => dr.Properties.TryGetValue("external_update_uuid", out var uuidStr) && Guid.TryParse(uuidStr, out var uuid) ? uuid : (Guid?)null)
                .Where(guid => guid.HasValue)
                .Select(guid => guid!.Value)
                .ToList() ?? new List<Guid>();

            // Find device targeted_system_updates whose external_update_uuid is NOT in entitled list
            var nonEntitledUpdates = softwareUpdateSegment.TargetedSystemUpdates
                .Where(deviceUpdate => deviceUpdate.ExternalUpdateUuid.HasValue && 
                                       !entitledExternalUpdateUuids.Contains(deviceUpdate.ExternalUpdateUuid.Value))
                .ToList();
            
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug("NonEntitledUpdates and EntitledExternalUpdateUuids while calculating drift: {@NonEntitledUpdates}, {@EntitledExternalUpdateUuids}",
                    nonEntitledUpdates.Select(u => new
                    {
                        u.Uuid, u.ExternalUpdateUuid, u.DeploymentVersionUuid, u.ArticleId
                    }),
                    entitledExternalUpdateUuids
                );
            }

            // One STOP_TRACKING action is created per unentitled device update.
            var stopTrackingActions = nonEntitledUpdates
                .Select(deviceUpdate => CreateStopTrackingAction(deviceUpdate))
                .ToList();

            logger.LogDebug("Generated {Count} STOP_TRACKING actions for unentitled targeted system updates",
                stopTrackingActions.Count);

            return stopTrackingActions;
        }

        private ResourceAction CreateStopTrackingAction(TargetedSystemUpdate deviceUpdate)
        {
            // The action is keyed by the device update's Uuid, since no desired resource exists
            // for it. Its properties are rebuilt from the device record, with empty strings in
            // place of missing values.
            var desiredDeploymentAction = new ResourceAction("System update is no longer assigned to the device.".TruncateToMaxLength(Utilities.ActionReasonMessages.MaxActionCreationReasonLength, logger))
            {
                ResourceUuid = deviceUpdate.Uuid,
                Type = ResourceType.TARGETED_SYSTEM_UPDATE,
                Action = "STOP_TRACKING",
                Sources = new List<Source>()
                {
                    new Source()
                    {
                        // Marks the action as produced by drift calculation rather than by an
                        // entitlement or policy source.
                        Type = "DsmGenerated",
                        Origin = SourceOrigin.Drift
                    }
                },
                Properties = new Dictionary<string, string>
                {
                    { "external_update_uuid", deviceUpdate.ExternalUpdateUuid?.ToString() ?? string.Empty },
                    { "article_id", deviceUpdate.ArticleId ?? string.Empty },
                    { "version", deviceUpdate.RevisionNumber ?? string.Empty },
                    { "deployment_version_uuid", deviceUpdate.DeploymentVersionUuid?.ToString() ?? string.Empty }
                },
                StatusReason = ActionStatusReason.ResourceAssignmentRemoved
            };
            return desiredDeploymentAction;
        }

        /// <summary>
        /// The action copies the resource's Uuid and properties. Only its sources are chosen
        /// according to policy winners.
        /// </summary>
        private ResourceAction CreateInstallAction(DesiredResource resource, string reason,
            ActionStatusReason statusReason)
        {
            // A null ActionSources list, null entries and entries without a Source all count as
            // having no winner.
            var hasWinningSource = resource.ActionSources?.Any(a => a?.Source != null && a.IsWinningSource) ?? false;
            
            // For entitlement-only actions (no policies), add Entitlement source without WinningSource
            // For policy-based actions, filter to only winning sources
            var sources = hasWinningSource
                ? resource.ActionSources!
                    .Where(a => a?.Source != null && a.IsWinningSource)
                    .Select(a => a.Source)
                    .ToList()
                : new List<Source> { new Source() { Type = "Entitlement" } };

            // Properties are copied into a new dictionary, so later changes to the action do not
            // alter the desired resource.
            var installAction = new ResourceAction(reason)
            {
                ResourceUuid = resource.Uuid,
                Type = ResourceType.TARGETED_SYSTEM_UPDATE, // Always override for INSTALL action
                Action = "INSTALL",
                Sources = sources,
                Properties = new Dictionary<string, string>(resource.Properties),
                StatusReason = statusReason,
            };

            return installAction;
        }

        /// <summary>
        /// Determines if an install action should be generated based on deployment parameter changes.
        /// Compares deployment_version_uuid (primary) to detect version upgrades.
        /// </summary>
        private bool ShouldInstallForDeploymentChanges(TargetedSystemUpdate existingUpdate, DesiredResource desiredResource)
        {
            // Check if update already successfully installed or in progress
            if (existingUpdate.Status.HasValue)
            {
                // REBOOT_PENDING is treated the same as INSTALLED, so a pending reboot does not
                // cause another install.
                if (existingUpdate.Status.Value == SupportedTargetedSystemUpdateStatus.REBOOT_PENDING ||
                    existingUpdate.Status.Value == SupportedTargetedSystemUpdateStatus.INSTALLED)
                {
                    logger.LogDebug("Update already installed, not triggering install for deployment changes: ResourceUuid={ResourceUuid}, Status={Status}", desiredResource.Uuid, existingUpdate.Status.Value);
                    return false; // Already installed, no need to change
                }
            }

            // Primary drift detection: Compare deployment_version_uuid
            // This uniquely identifies the deployment version and is the authoritative drift indicator
            if (desiredResource.Properties.TryGetValue("deployment_version_uuid", out var desiredDeploymentVersionUuidStr) &&
                Guid.TryParse(desiredDeploymentVersionUuidStr, out var desiredDeploymentVersionUuid))
            {
                // A device record with no deployment version is treated as changed, which forces
                // an install once a desired version is known.
                var hasDeploymentVersionChanged = existingUpdate.DeploymentVersionUuid == null ||
                                                  existingUpdate.DeploymentVersionUuid != desiredDeploymentVersionUuid;

                logger.LogDebug(
                    "Deployment version comparison: ResourceUuid={ResourceUuid}, ExistingDeploymentVersionUuid={ExistingDeploymentVersionUuid}, DesiredDeploymentVersionUuid={DesiredDeploymentVersionUuid}, HasChanged={HasChanged}",
                    desiredResource.Uuid, existingUpdate.DeploymentVersionUuid, desiredDeploymentVersionUuid, hasDeploymentVersionChanged);

                return hasDeploymentVersionChanged;
            }
            
            logger.LogDebug("No deployment_version_uuid available, falling back to targeted_system_update_uuid comparison: ResourceUuid={ResourceUuid}", desiredResource.Uuid);
            
            // Without a parseable desired deployment_version_uuid, no change is reported. Only a
            // failed status can then trigger a reinstall.
            return false;
        }
    }
}
