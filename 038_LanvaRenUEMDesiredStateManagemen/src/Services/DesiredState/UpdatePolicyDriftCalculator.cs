/*
 * Computes drift for update-policy resources by comparing the UPDATE_POLICY entries in the desired
 * auto resources with the scheduled OS updates in the device's software_update segment.
 * CalculateDrift filters the resources and reduces the segment to null when it holds no scheduled
 * updates. It then builds two groups of actions. GenerateDesiredResourcesActions handles the
 * non-paused entitlements, using IsResourceAlreadyInstalled to decide whether each one already
 * matches the device and GetActionGenerationReason to explain any action.
 * GenerateUnEntitledResourcesActions emits REMOVE actions for device updates that no update-policy
 * resource references. The class holds no state beyond its logger.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using EnsureThat;
using FluentResults;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState;

public class UpdatePolicyDriftCalculator : IDriftCalculator
{
    private readonly ILogger<UpdatePolicyDriftCalculator> logger;

    public UpdatePolicyDriftCalculator(ILogger<UpdatePolicyDriftCalculator> logger)
    {
        this.logger = logger;
    }

    public Result<DriftOutput> CalculateDrift(
        DesiredResources desiredResource,
        DeviceStateEntity deviceState,
        IDictionary<string, string> driftProperties)
    {
        Ensure.That(desiredResource, nameof(desiredResource)).IsNotNull();
        // Requires a non-null software_update segment before any resource is examined.
        Ensure.That(deviceState.Segments["software_update"], "SoftwareUpdate").IsNotNull();

        // A null AutoResources collection is treated as empty. Paused resources are still kept
        // here, so they count when device entries are matched for removal.
        var upResources = (desiredResource.AutoResources ?? Enumerable.Empty<DesiredResource>())
            .Where(x => x.Type == ResourceType.UPDATE_POLICY)
            .ToArray();

        var updatePolicySegment = deviceState.GetSegmentAs<SoftwareUpdateSegmentEntity>("software_update");

        // The guard skips building the anonymous projections entirely when debug logging is off.
        if (logger.IsEnabled(LogLevel.Debug))
        {
            logger.LogDebug(
                "Entitled Resources and segment of device state for drift calculation: {@EntitledResources}",
                upResources.Select(r => new
                {
                    AssignmentUuid = r.Uuid,
                    r.ActionType,
                    r.Version,
                    ArticleId = r.ResourceIdentifier
                }));

            logger.LogDebug(
                "updatePolicySegment: {@TargetedSystemUpdates} {@SchedulOsUpdates}",
                updatePolicySegment?.TargetedSystemUpdates?.Select(tsu => new
                {
                    tsu.Uuid,
                    tsu.RevisionNumber,
                    tsu.DeploymentVersionUuid,
                    tsu.ArticleId
                }),
                updatePolicySegment?.ScheduleOsUpdates?.Select(sou => new
                {
                    sou.UpdateIdentifier,
                    sou.Version
                }));
        }

        // A segment with no scheduled OS updates is treated as no segment at all. Downstream, null
        // means nothing counts as installed and no removals are generated.
        var updatePolicy = updatePolicySegment?.ScheduleOsUpdates is { Count: > 0 }
            ? updatePolicySegment
            : null;

        var resourceActions = new List<ResourceAction>();

        var entitlements = upResources.Where(x => x.AssignmentStatus != AssignmentStatus.Paused).ToArray();

        var (desiredResourcesActions, resourcesInDesiredState) = GenerateDesiredResourcesActions(updatePolicy, entitlements);

        resourceActions.AddRange(desiredResourcesActions);
        resourceActions.AddRange(GenerateUnEntitledResourcesActions(updatePolicy, upResources));

        var driftOutput = new DriftOutput
        {
            ResourceActions = resourceActions,
            ResourcesInDesiredState = resourcesInDesiredState
        };

        if (logger.IsEnabled(LogLevel.Information))
        {
            logger.LogInformation(
                "CalculateDrift output for OsUpdate: {@DriftOutputResourceActions} {@DriftOutputResourceInDesiredState}",
                driftOutput.ResourceActions.Select(a => new
                {
                    a.Action,
                    ResourceUuid = a.ResourceUuid,
                    AssignmentUuid = a.ActionUuid
                }),
                driftOutput.ResourcesInDesiredState.Select(r => new { r.ResourceUuid }));
        }

        // The result is always Ok; this method has no failure path of its own.
        return FluentResults.Result.Ok(driftOutput);
    }

    /// <summary>
    /// Returns true only when the device has scheduled updates and the resource carries version,
    /// policy_target and policy_type properties. policy_target must also equal ZEBRA, compared
    /// case-insensitively. A missing property or any other target yields false.
    /// </summary>
    private static bool IsResourceAlreadyInstalled(
        SoftwareUpdateSegmentEntity? updatePolicySegment,
        DesiredResource resource)
    {
        var hasUpdateOnDevice = updatePolicySegment?.ScheduleOsUpdates is { Count: > 0 };
        if (!hasUpdateOnDevice)
        {
            return false;
        }

        if (resource.Properties.TryGetValue("version", out var version)
            && resource.Properties.TryGetValue("policy_target", out var policyTarget)
            && resource.Properties.TryGetValue("policy_type", out var policyType)
            && string.Equals(policyTarget, "ZEBRA", StringComparison.OrdinalIgnoreCase))
        {
            // AUTO policies must match on both UUID and version; other policy types match on UUID
            // alone. For example, if the resource wants version "11" and the device has "10" under
            // the same UUID, AUTO gives false and any other type gives true.
            return string.Equals(policyType, DeploymentMode.AUTO.ToString(), StringComparison.OrdinalIgnoreCase)
                ? updatePolicySegment!.ScheduleOsUpdates!.Any(update =>
                    update.UpdateIdentifier.Equals(resource.Uuid) &&
                    update.Version.Equals(version, StringComparison.OrdinalIgnoreCase))
                : updatePolicySegment!.ScheduleOsUpdates!.Any(update => update.UpdateIdentifier.Equals(resource.Uuid));
        }

        return false;
    }

    private static (string Reason, ActionStatusReason Reasonable) GetActionGenerationReason(
        SoftwareUpdateSegmentEntity? updatePolicy,
        DesiredResource resource)
    {
        var resourceVersion = resource.Properties.TryGetValue("version", out var version)
            ? version
            : "N/A";

        var isResourceAlreadyExistInDevice = IsResourceAlreadyInstalled(updatePolicy, resource);

        // Matched by UUID only, so this can find an entry even when IsResourceAlreadyInstalled
        // returned false because of a version mismatch or a non-ZEBRA target.
        var resourceInDevice = updatePolicy?.ScheduleOsUpdates?
            .FirstOrDefault(u => u.UpdateIdentifier == resource.Uuid);

        // The checks run in order, and the first match decides the reason.
        if (isResourceAlreadyExistInDevice && resource.ActionType.EqualsIgnoreCase("REMOVE"))
        {
            return (
                "Policy removal required due to a system or admin change.",
                ActionStatusReason.ResourceRemovalRequired);
        }

        if (isResourceAlreadyExistInDevice && resource.ActionType.EqualsIgnoreCase("INSTALL"))
        {
            return (
                "Policy configuration update required.",
                ActionStatusReason.ResourceConfigurationChanged);
        }

        // A UUID absent from the device yields ResourceAssigned, quoting the required version or
        // "N/A" when the resource has none.
        if (resourceInDevice == null)
        {
            return (
                $"Policy assigned but not present on device. Required version: '{resourceVersion}'.",
                ActionStatusReason.ResourceAssigned);
        }

        // Reached when the UUID is on the device but not counted as installed. For example, an
        // AUTO policy wanting "11" while the device reports "10" produces "changed from '10' to
        // '11'".
        var currentInstalledversion = resourceInDevice.Version ?? "Unknown";

        return (
            $"Policy version changed from '{currentInstalledversion}' to '{resourceVersion}'.",
            ActionStatusReason.ResourceVersionChanged);
    }

    /// <summary>
    /// Returns the actions to send and, separately, the resources that need nothing, which
    /// CalculateDrift reports as ResourcesInDesiredState.
    /// </summary>
    private (
        IReadOnlyCollection<ResourceAction> Actions,
        List<ResourceInDesiredState> Resources) GenerateDesiredResourcesActions(
            SoftwareUpdateSegmentEntity? updatePolicy,
            IReadOnlyCollection<DesiredResource> desiredResources)
    {
        var resourceActions = new List<ResourceAction>();
        var resourcesInDesiredState = new List<ResourceInDesiredState>();

        foreach (var upResource in desiredResources)
        {
            var isResourceAlreadyExistInDevice = IsResourceAlreadyInstalled(
                updatePolicy,
                upResource);

            // The desired state is INSTALL with a match on the device, or REMOVE with no match.
            // Any other action type, or any other combination, falls through and produces an
            // action.
            if ((isResourceAlreadyExistInDevice && upResource.ActionType.EqualsIgnoreCase("INSTALL")) ||
                (!isResourceAlreadyExistInDevice && upResource.ActionType.EqualsIgnoreCase("REMOVE")))
            {
                resourcesInDesiredState.Add(new ResourceInDesiredState(
                    upResource.Uuid,
                    upResource.ActionType));

                logger.LogDebug(
                    "Update Policy Resource {@ResourceUuid} is already in desired state. Current status on device {AlreadyInstalled}",
                    upResource.Uuid,
                    isResourceAlreadyExistInDevice);

                continue;
            }

            // Only non-null sources flagged as winning are carried over. When there are none, or
            // ActionSources is null, the action gets a single Source of type Entitlement.
            var winningSources = upResource.ActionSources?
                .Any(a => a?.Source != null && a.IsWinningSource)
                ?? false;

            var sources = winningSources
                ? upResource.ActionSources!
                    .Where(a => a?.Source != null && a.IsWinningSource)
                    .Select(a => a.Source)
                    .ToList()
                : new List<Source>
                {
                    new ()
                    {
                        Type = "Entitlement"
                    }
                };

            var (reason, actionStatusReason) = GetActionGenerationReason(updatePolicy, upResource);

            // The generated reason is cut to the configured maximum before it is stored on the
            // action.
            resourceActions.Add(new ResourceAction(reason.TruncateToMaxLength(Utilities.ActionReasonMessages.MaxActionCreationReasonLength, logger))
            {
                ResourceUuid = upResource.Uuid,
                Type = ResourceType.UPDATE_POLICY,
                Action = upResource.ActionType,
                Properties = upResource.Properties,
                Policy = upResource.Policy,
                Sources = sources,
                StatusReason = actionStatusReason,
            });
        }

        return (resourceActions, resourcesInDesiredState);
    }

    /// <summary>
    /// Works from the device side: each scheduled update is compared against every update-policy
    /// resource passed in, paused ones included.
    /// </summary>
    private List<ResourceAction> GenerateUnEntitledResourcesActions(
        SoftwareUpdateSegmentEntity? updatePolicy,
        IReadOnlyCollection<DesiredResource> desiredResources)
    {
        var resourceActions = new List<ResourceAction>();

        // Null here means the device had no scheduled updates, so there is nothing to remove.
        if (updatePolicy is null)
        {
            return resourceActions;
        }

        // The non-null assertion rests on CalculateDrift passing a non-null segment only when
        // ScheduleOsUpdates has entries. Updates with an empty-GUID identifier are skipped.
        resourceActions.AddRange(updatePolicy.ScheduleOsUpdates!
            .Where(update => update.UpdateIdentifier != Guid.Empty && desiredResources.All(p => p.Uuid != update.UpdateIdentifier))
            .Select(item => new ResourceAction("Policy no longer applied to the device.")
            {
                ResourceUuid = item.UpdateIdentifier,
                Type = ResourceType.UPDATE_POLICY,
                Action = "REMOVE",
                Sources = new List<Source>
                {
                    new()
                    {
                        // Marks the removal as generated from drift rather than from an
                        // entitlement.
                        Type = "DsmGenerated",
                        Origin = SourceOrigin.Drift
                    }
                },
                Properties = new Dictionary<string, string>
                {
                    { "resource_version", item.Version }
                },
                StatusReason = ActionStatusReason.ResourceAssignmentRemoved,
            }));

        return resourceActions;
    }
}
