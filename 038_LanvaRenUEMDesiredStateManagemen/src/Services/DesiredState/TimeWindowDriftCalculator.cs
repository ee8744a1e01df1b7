/*
 * Compares the time windows a device is entitled to with the time windows its reported state says
 * are applied, and builds the actions needed to bring the device in line. CalculateDrift picks the
 * TIME_WINDOW entries out of the auto resources and reads the device's "time_window" segment. It
 * then runs two passes: one over entitled windows that yields actions or "already in desired
 * state" entries, and one over applied windows that no longer have an entitlement and yields
 * REMOVE actions. GetActionGenerationReason attaches a readable reason and status code to each
 * action from the first pass. Apart from the logger, the class holds no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using EnsureThat;
using FluentResults;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    /// <summary>
    /// TimeWindow-specific drift calculator.
    /// </summary>
    public class TimeWindowDriftCalculator : IDriftCalculator
    {
        private readonly ILogger<TimeWindowDriftCalculator> logger;

        public TimeWindowDriftCalculator(ILogger<TimeWindowDriftCalculator> logger)
        {
            this.logger = logger;
        }

        /// <inheritdoc />
        public Result<DriftOutput> CalculateDrift(
            DesiredResources desiredResource,
            DeviceStateEntity deviceState,
            IDictionary<string, string> driftProperties)
        {
            Ensure.That(desiredResource, nameof(desiredResource)).IsNotNull();
            // A null AutoResources list is treated as empty. ToArray materialises the filter once
            // because both passes enumerate the collection repeatedly, once per applied window or
            // lambda call.
            IReadOnlyCollection<DesiredResource> entitledTimeWindows = (desiredResource.AutoResources ?? Enumerable.Empty<DesiredResource>())
                .Where(x => x.Type == ResourceType.TIME_WINDOW)
                .ToArray();
            // A missing segment or null list becomes an empty list. Every entitled INSTALL window
            // then produces an action, and the unentitled pass produces nothing.
            List<TimeWindowStatus> appliedTimeWindows =
                deviceState.GetSegmentAs<TimeWindowSegmentEntity>("time_window")?.TimeWindows
                    ?? new List<TimeWindowStatus>();
            // The guard avoids building the anonymous projections when debug logging is off.
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug(
                    "Entitled Resources and time window segment of device state for drift calculation: {@EntitledResources}, {@TimeWindowSegment}",
                    entitledTimeWindows.Select(r => new { r.Uuid, r.ActionType, r.Version, r.ResourceIdentifier }),
                    appliedTimeWindows.Select(tw => new { tw.Uuid, tw.Version }));
            }

            List<ResourceAction> resourceActions = new List<ResourceAction>();
            List<ResourceInDesiredState> resourcesInDesiredState;
            IReadOnlyCollection<ResourceAction> desiredResourcesActions;
            (desiredResourcesActions, resourcesInDesiredState) =
                this.GenerateDesiredResourcesActions(appliedTimeWindows, entitledTimeWindows);
            resourceActions.AddRange(desiredResourcesActions);
            // Entitled actions come first in the output, followed by removals for windows that are
            // on the device but not entitled.
            resourceActions.AddRange(this.GenerateUnEntitledResourcesActions(appliedTimeWindows, entitledTimeWindows));
            DriftOutput output = new DriftOutput()
            {
                ResourceActions = resourceActions, ResourcesInDesiredState = resourcesInDesiredState
            };
            if (logger.IsEnabled(LogLevel.Information))
            {
                logger.LogInformation(
                    "CalculateDrift output for TimeWindows: {@DriftOutputResourceActions} {@DriftOutputResourceInDesiredState}",
                    output.ResourceActions.Select(a => new { a.Action, a.ResourceUuid, a.ActionUuid }),
                    output.ResourcesInDesiredState.Select(r => new { r.ResourceUuid }));
            }
            return FluentResults.Result.Ok(output);
        }

        /// <summary>
        /// Checks run in a fixed order: not on the device, then a REMOVE request, then a version
        /// mismatch, else undetermined. For example, applied version "1" with required version "2"
        /// on an INSTALL gives "Time window version updated from '1' to '2'." with
        /// ResourceVersionChanged.
        /// </summary>
        private (string reason, ActionStatusReason actionStatus) GetActionGenerationReason(
            List<TimeWindowStatus> timeWindows,
            DesiredResource resource)
        {
            // "N/A" only appears in the assigned message. The version comparison below reads the
            // property again and skips the mismatch branch when it is absent.
            string requiredVersion = resource.Properties.TryGetValue("version", out var v) ? v : "N/A";

            // The lookup matches on Uuid alone, so a window applied at any version counts as
            // present here.
            var appliedTimeWindow = timeWindows.FirstOrDefault(t => t.Uuid == resource.Uuid);

            if (appliedTimeWindow is null)
            {
                string actionGenerationReasonResourceAssigned = string.Format(
                    "{0} assigned to device. Required version: '{1}'.",
                    "Time window",
                    requiredVersion);
                var resourceAssigned = ActionStatusReason.ResourceAssigned;
                return (actionGenerationReasonResourceAssigned, resourceAssigned);
            }

            // From GenerateDesiredResourcesActions, a REMOVE only gets here when the same Uuid is
            // applied with an equal version. A REMOVE whose window is absent or at a different
            // version is counted as already in desired state.
            if (resource.ActionType.EqualsIgnoreCase("REMOVE"))
            {
                string actionGenerationReasonResourceRemovalRequired = string.Format(
                    "{0} removal required due to a system or admin change.",
                    "Time window");
                var resourceRemovalRequired = ActionStatusReason.ResourceRemovalRequired;
                return (actionGenerationReasonResourceRemovalRequired, resourceRemovalRequired);
            }

            // An INSTALL whose window is applied but has no "version" property skips this branch
            // and falls through to ReasonUndetermined.
            if (resource.Properties.TryGetValue("version", out var newVersion) &&
                !VersionHelper.Equals(appliedTimeWindow.Version, newVersion, true, resource.Type))
            {
                var oldVersion = appliedTimeWindow.Version ?? "Unknown";
                string actionGenerationReasonResourceVersionChanged = string.Format(
                    "{0} version updated from '{1}' to '{2}'.",
                    "Time window",
                    oldVersion,
                    requiredVersion);
                var resourceVersionChanged = ActionStatusReason.ResourceVersionChanged;
                return (actionGenerationReasonResourceVersionChanged, resourceVersionChanged);
            }

            logger.LogError("Reason undetermined.");
            return ("Reason undetermined.", ActionStatusReason.ReasonUndetermined);
        }

        private (
            IReadOnlyCollection<ResourceAction> desiredResourcesActions,
            List<ResourceInDesiredState> resourcesInDesiredState) GenerateDesiredResourcesActions(
                List<TimeWindowStatus> timeWindows,
                IReadOnlyCollection<DesiredResource> desiredResources)
        {
            List<ResourceAction> desiredResourcesActions = new List<ResourceAction>();
            List<ResourceInDesiredState> resourcesInDesiredState = new List<ResourceInDesiredState>();
            foreach (DesiredResource resource in desiredResources)
            {
                // A window counts as applied only when its Uuid matches and the resource carries a
                // "version" property that VersionHelper.Equals accepts. Without that property, the
                // resource is never treated as applied.
                bool appliedOnDevice = timeWindows
                    .Any((t =>
                    {
                        if (t.Uuid != resource.Uuid
                            || !resource.Properties.TryGetValue("version", out var version))
                        {
                            return false;
                        }

                        return VersionHelper.Equals(t.Version, version, true, resource.Type);
                    }));
                // An INSTALL already applied, or a REMOVE not applied, needs no action. Any action
                // type other than INSTALL or REMOVE always falls through and generates an action.
                if ((appliedOnDevice && resource.ActionType.EqualsIgnoreCase("INSTALL"))
                    || (!appliedOnDevice && resource.ActionType.EqualsIgnoreCase("REMOVE")))
                {
                    resourcesInDesiredState.Add(
                        new ResourceInDesiredState(resource.Uuid, resource.ActionType));
                    logger.LogDebug(
                        "TimeWindow Resource {@ResourceUuid} is already in desired state. Current status on device {AlreadyInstalled}",
                        resource.Uuid,
                        appliedOnDevice);
                    continue;
                }

                List<Source> winningActionSources;
                // When there are no action sources, or none is a winning source with a non-null
                // Source, a single source of type "Entitlement" is attached instead.
                if (resource.ActionSources == null || !resource.ActionSources.Any((ActionSource a) => a?.Source != null && a.IsWinningSource))
                {
                    winningActionSources = new List<Source>
                    {
                        new Source
                        {
                            Type = "Entitlement"
                        }
                    };
                }
                else
                {
                    // Only winning sources are kept; null entries and entries without a Source are
                    // dropped.
                    winningActionSources = resource.ActionSources
                        .Where(a => a?.Source != null && a.IsWinningSource)
                        .Select(a => a.Source)
                        .ToList();
                }
                // The reason is truncated to MaxActionCreationReasonLength before it is stored on
                // the action. The resource's own properties and policy are passed through
                // unchanged.
                var (actionGenerationReason, actionStatus) = this.GetActionGenerationReason(timeWindows, resource);
                desiredResourcesActions.Add(
                    new ResourceAction(actionGenerationReason.TruncateToMaxLength(Utilities.ActionReasonMessages.MaxActionCreationReasonLength, logger))
                    {
                        ResourceUuid = resource.Uuid,
                        Type = ResourceType.TIME_WINDOW,
                        Action = resource.ActionType,
                        Properties = resource.Properties,
                        Policy = resource.Policy,
                        Sources = winningActionSources,
                        StatusReason = actionStatus
                    });
            }

            return (desiredResourcesActions, resourcesInDesiredState);
        }

        /// <summary>
        /// Every applied window whose Uuid matches no TIME_WINDOW desired resource gets a REMOVE
        /// action. Desired resources with a REMOVE action type still count as matches here, so they
        /// are not removed twice.
        /// </summary>
        private List<ResourceAction> GenerateUnEntitledResourcesActions(
            List<TimeWindowStatus> timeWindows,
            IReadOnlyCollection<DesiredResource> desiredResources)
        {
            return timeWindows
                .Where(o => !desiredResources.Any(t => t.Type == ResourceType.TIME_WINDOW && o.Uuid == t.Uuid))
                .Select(o =>
                {
                    // The action is sourced as "DsmGenerated" with origin Drift. This separates it
                    // from entitlement-driven actions, and its status is
                    // ResourceAssignmentRemoved.
                    return new ResourceAction(string.Format("{0} no longer applied to the device.", "Time window"))
                    {
                        ResourceUuid = o.Uuid,
                        Type = ResourceType.TIME_WINDOW,
                        Action = "REMOVE",
                        Sources = new List<Source>
                        {
                            new Source()
                            {
                                Type = "DsmGenerated",
                                Origin = SourceOrigin.Drift
                            }
                        },
                        Properties = { { "version", o.Version } },
                        StatusReason = ActionStatusReason.ResourceAssignmentRemoved
                    };
                }).ToList();
        }
    }
}
