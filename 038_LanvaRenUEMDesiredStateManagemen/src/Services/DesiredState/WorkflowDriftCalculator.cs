/*
 * Works out how a device's reported workflows differ from the workflow resources assigned to it,
 * and returns a DriftOutput of actions to run plus the resources that already match.
 * CalculateDrift takes the auto-assigned WORKFLOWS entitlements and adds the on-demand resources
 * that need their config cleared. It then queues REMOVE actions for device workflows outside that
 * combined set. Last, it builds actions for each non-paused entitlement, using GetActionType to
 * pick the action and GetActionGenerationReason to pick the message and status code. The logger is
 * the only state the methods share.
 */
using FluentResults;
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using Microsoft.Extensions.Logging;
using System.Collections.Immutable;
using EnsureThat;
using static EnsureThat.Ensure;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    public class WorkflowDriftCalculator : IDriftCalculator
    {
      
        private readonly ILogger<WorkflowDriftCalculator> _logger;
        public WorkflowDriftCalculator(ILogger<WorkflowDriftCalculator> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns Ok with whatever actions were found; desiredResource must not be null, and the
        /// driftProperties argument is not read.
        /// </summary>
        public Result<DriftOutput> CalculateDrift(DesiredResources desiredResource, DeviceStateEntity deviceState, IDictionary<string, string> driftProperties)
        {
            That(desiredResource, nameof(desiredResource)).IsNotNull();

            // A null AutoResources list counts as empty, and only WORKFLOWS entries are kept.
            DesiredResource[] entitlements = (desiredResource.AutoResources ?? Enumerable.Empty<DesiredResource>())
                .Where(x => x.Type == ResourceType.WORKFLOWS)
                .ToArray();
            
            // With no "workflow" segment the device list is empty, so every INSTALL entitlement
            // later reads as not installed and gets an INSTALL action.
            var workflowsSegment = deviceState.GetSegmentAs<WorkflowSegmentEntity>("workflow");
            List<WorkflowStatus> workflows = workflowsSegment?.Workflows ?? new List<WorkflowStatus>();
            
            if (_logger.IsEnabled(LogLevel.Debug))
            {
                _logger.LogDebug("Entitled Resources and workflow segment of device state for drift calculation: {@EntitledResources}, {@WorkflowSegment}",
                    entitlements.Select(r => new { r.Uuid, r.ActionType, r.Version, r.ResourceIdentifier }),
                    workflows);
            }
            // Must run before the removal step: these on-demand resources join the entitled set,
            // so their device workflows get CLEAR_CONFIG rather than a plain REMOVE.
            var preparedResources = CalculateOnDemandScriptAssignmentDrift(workflows, desiredResource);

            // These UUIDs are passed on as clearConfigUuids, which force CLEAR_CONFIG in
            // GetActionType and keep a resource from being counted as already in desired state.
            HashSet<Guid> preparedResourceUuids = new HashSet<Guid>(preparedResources.Select(r => r.Uuid));

            DesiredResource[] allEntitledResources = entitlements
                .Concat(preparedResources)
                .ToArray();

            List<ResourceAction> desiredResourceActions = new List<ResourceAction>();

            // Removal is checked against all entitled resources, paused ones included, so a paused
            // workflow on the device is neither removed nor given an install action.
            desiredResourceActions.AddRange(GenerateUnEntitledResourcesActions(workflows, allEntitledResources));

            // Calculate actions to install entitled resource
            var entitledResourcesForAction = allEntitledResources
                .Where(x => x.AssignmentStatus != AssignmentStatus.Paused)
                .ToArray();

            (
                IReadOnlyCollection<ResourceAction> resourceActions,
                List<ResourceInDesiredState> desiredResourcesNotInAction
            ) = GenerateDesiredResourcesActions(workflows, entitledResourcesForAction, preparedResourceUuids);

            // Removals for unassigned workflows come before the per-entitlement actions in the
            // output list.
            List<ResourceAction> desiredResourceActionss = desiredResourceActions.Concat(resourceActions).ToList();

            var output = new DriftOutput
            {
                ResourceActions = desiredResourceActionss,
                ResourcesInDesiredState = desiredResourcesNotInAction
            };

            if (_logger.IsEnabled(LogLevel.Information))
            {
                _logger.LogInformation("CalculateDrift output for Workflows: {@DriftOutputResourceActions} {@DriftOutputResourceInDesiredState}",
                    output.ResourceActions.Select(a=> new {a.Action, a.ResourceUuid, a.ActionUuid}),
                    output.ResourcesInDesiredState.Select(r=> new {r.ResourceUuid}));
            }

            return FluentResults.Result.Ok(output);
        }

        private (string Reason, ActionStatusReason Code) GetActionGenerationReason(
            WorkflowStatus installedWorkflow,
            string actionType,
            string entitlementVersion)
        {
            // Callers in this class pass string.Empty rather than null when no version property
            // exists, so the messages then show '' instead of "N/A".
            string effectiveVersion = entitlementVersion ?? "N/A";

            // Checked first: with no installed workflow the reason is always "assigned but not
            // present", whatever the action type.
            if (installedWorkflow == null)
            {
                string message = string.Format("{0} assigned but not present on device. Required version: '{1}'.", "Workflow", effectiveVersion);
                ActionStatusReason code = ActionStatusReason.ResourceAssigned;
                return (message, code);
            }

            if (actionType.EqualsIgnoreCase("UPGRADE"))
            {
                // Holds the version found on the device, or "Unknown" when the device reports
                // none; the entitlement version is the target.
                string desiredVersion = installedWorkflow.Version ?? "Unknown";
                string message = string.Format("{0} version change required from '{1}' to '{2}'.", "Workflow", desiredVersion, effectiveVersion);
                ActionStatusReason code = ActionStatusReason.ResourceVersionChanged;
                return (message, code);
            }

            if (actionType.EqualsIgnoreCase("REMOVE"))
            {
                string message = string.Format("{0} removal required due to a system or admin change.", "Workflow");
                ActionStatusReason code = ActionStatusReason.ResourceRemovalRequired;
                return (message, code);
            }

            if (actionType.EqualsIgnoreCase("CLEAR_CONFIG"))
            {
                var reason = $"Workflow {installedWorkflow.Uuid} deployment type changed from Auto to On-Demand, script triggers removal required.";
                var code = ActionStatusReason.ResourceConfigurationChanged;
                return (reason, code);
            }

            // Reached when a workflow is installed and the action is none of UPGRADE, REMOVE or
            // CLEAR_CONFIG. An INSTALL whose versions match is caught earlier as already in
            // desired state.
            _logger.LogError($"Reason undetermined.");
            return ("Reason undetermined.", ActionStatusReason.ReasonUndetermined);
        }


        /// <summary>
        /// For each entitlement, either records it as already in desired state or builds one
        /// ResourceAction. The second list holds the resources that need no action.
        /// </summary>
        private (IReadOnlyCollection<ResourceAction> ResourceActions,
            List<ResourceInDesiredState> ResourceInDesiredState) GenerateDesiredResourcesActions(
                ICollection<WorkflowStatus> workflows,
                DesiredResource[] desiredResources,
                ISet<Guid> clearConfigUuids)
        {
            var resourceActions = new List<ResourceAction>();
            var desiredResourceInDesiredState = new List<ResourceInDesiredState>();

            foreach (var resource in desiredResources)
            {
                // Matches by UUID only; if the device reports the same UUID twice, the first entry
                // wins.
                var workflow = workflows.FirstOrDefault(workflow => workflow.Uuid == resource.Uuid);

                // A missing version property becomes an empty string. It then fails to match any
                // non-empty installed version, so an installed INSTALL resource becomes an
                // UPGRADE.
                var entitlementVersion =
                    resource.Properties.TryGetValue("version", out string version) ? version : string.Empty;

                var isWorkFlowInInstalledState = workflow != null;
                var isClearConfig = clearConfigUuids.Contains(resource.Uuid);

                // && binds tighter than ||. The test is therefore (installed, INSTALL, same
                // version) or (REMOVE, not installed), and either case is skipped when the
                // resource needs a config clear.
                if ((isWorkFlowInInstalledState && resource.ActionType.EqualsIgnoreCase("INSTALL") &&
                     entitlementVersion.EqualsIgnoreCase(workflow?.Version)
                     || resource.ActionType.EqualsIgnoreCase("REMOVE") && !isWorkFlowInInstalledState)
                    && !isClearConfig)
                {
                    desiredResourceInDesiredState.Add(new ResourceInDesiredState(resource.Uuid, resource.ActionType));

                    _logger.LogDebug("Workflow Resource {@ResourceUuid} is already in desired state. Current status on device {AlreadyInstalled}", resource.Uuid, isWorkFlowInInstalledState);
                    continue;
                }

                // Uses only the winning action sources that have a non-null Source; if there are
                // none, one "Entitlement" source is put in their place.
                List<Source> sources = resource.ActionSources == null || !resource.ActionSources.Any(a => a?.Source != null && a.IsWinningSource)
                    ? new List<Source>() { new Source() { Type = "Entitlement" } }
                    : resource.ActionSources.Where(a => a?.Source != null && a.IsWinningSource).Select(a => a.Source).ToList();

                // Example: INSTALL with entitlement "2.0" and installed "1.0" fails the
                // desired-state test above and yields UPGRADE. The reason then reads "version
                // change required from '1.0' to '2.0'".
                string actionType = GetActionType(resource: resource,
                                                  alreadyInstalled: isWorkFlowInInstalledState,
                                                  isClearConfig: isClearConfig,
                                                  entitlementVersion: entitlementVersion,
                                                  installedWorkFlowVersion: workflow?.Version);

                var (reason, code) = GetActionGenerationReason(installedWorkflow: workflow,
                                                               actionType: actionType,
                                                               entitlementVersion: entitlementVersion);

                // The reason is truncated to the shared maximum length before the action is built.
                resourceActions.Add(new ResourceAction(reason.TruncateToMaxLength(Utilities.ActionReasonMessages.MaxActionCreationReasonLength, _logger))
                {
                    Action = actionType,
                    ResourceUuid = resource.Uuid,
                    Type = ResourceType.WORKFLOWS,
                    Properties = resource.Properties,
                    Policy = resource.Policy,
                    Sources = sources,
                    StatusReason = code
                });
            }

            return (resourceActions, desiredResourceInDesiredState);

        }

        private string GetActionType(
            DesiredResource resource,
            bool alreadyInstalled,
            bool isClearConfig,
            string entitlementVersion,
            string installedWorkFlowVersion)
        {
            // Only an installed INSTALL whose version differs becomes UPGRADE. Any other action
            // type passes through unchanged, compared without regard to case.
            var action = resource.ActionType.EqualsIgnoreCase("INSTALL")
                && alreadyInstalled
                && !entitlementVersion.EqualsIgnoreCase(installedWorkFlowVersion)
                    ? "UPGRADE"
                    : resource.ActionType;

            // CLEAR_CONFIG overrides every other outcome, including REMOVE and UPGRADE.
            return isClearConfig ? "CLEAR_CONFIG" : action;
        }

        /// <summary>
        /// Builds one REMOVE action, marked as DSM-generated drift, for each device workflow whose
        /// UUID is not among the given entitlements.
        /// </summary>
        private IReadOnlyCollection<ResourceAction> GenerateUnEntitledResourcesActions(
           ICollection<WorkflowStatus> workflows,
           DesiredResource[] entitlements)
        {
            var resourceActions = new List<ResourceAction>();
            resourceActions.AddRange(
                        from o in workflows
                        where entitlements.Any(w => w.Type == ResourceType.WORKFLOWS && o.Uuid == w.Uuid) == false
                        select new ResourceAction(string.Format("{0} is no longer assigned to the device.", "Workflow"))
                        {
                            Action = "REMOVE",
                            ResourceUuid = o.Uuid,
                            Type = ResourceType.WORKFLOWS,
                            Sources = new List<Source>()
                            {
                                new Source()
                                {
                                    Type = "DsmGenerated",
                                    Origin = SourceOrigin.Drift
                                }
                            },
                            Properties = new Dictionary<string, string>()
                        {
                            { "version", o.Version },
                            { "display_name", o.Name  },
                        },
                            StatusReason = ActionStatusReason.ResourceAssignmentRemoved
                        });
            return resourceActions;
        }

        /// <summary>
        /// Picks the on-demand WORKFLOWS resources that the device still reports with a config
        /// bundle but whose assignment now has an empty config_bundle_id. These are returned for
        /// CLEAR_CONFIG handling.
        /// </summary>
        private DesiredResource[] CalculateOnDemandScriptAssignmentDrift(List<WorkflowStatus> workflows, DesiredResources desiredResource)
        {
            // Null entries and empty GUIDs are skipped. UUIDs are compared as trimmed strings on
            // both sides.
            var workflowUuidsWithConfigBundleId = ImmutableHashSet.ToImmutableHashSet(from wfs in workflows
                                                  where !String.IsNullOrEmpty(wfs?.ConfigBundleId) && wfs.Uuid != System.Guid.Empty
                                                  select wfs.Uuid.ToString().Trim());
            // Resources with null Properties or no config_bundle_id key are excluded. The key must
            // be present with an empty or null value.
            DesiredResource[] onDemandResources = (desiredResource.OnDemandResources ?? Enumerable.Empty<DesiredResource>())
                .Where(r =>
                r.Type == ResourceType.WORKFLOWS &&
                r.Properties?.TryGetValue("config_bundle_id", out var configBundleId) == true
                && String.IsNullOrEmpty(configBundleId)

                // set to OnDemand from Auto via Resource Assignment service and do a Clear Config
                && workflowUuidsWithConfigBundleId.Contains(r.Uuid.ToString().Trim()))
                   .ToArray();

            // Logs only when at least one resource is being switched to CLEAR_CONFIG.
            if (onDemandResources.Any() && _logger.IsEnabled(LogLevel.Information))
            {
                _logger.LogInformation("Converting {Count} resources from AUTO to ON_DEMAND and adding them to entitled resources with action type {ActionType} to clear their config: {@Resources}"
                    , onDemandResources.Length
                    , "CLEAR_CONFIG"
                    , onDemandResources.Select(dr => new { dr.Uuid, dr.ResourceIdentifier, dr.Version }).ToList());
            }

            return onDemandResources;

        }
                
    }
}
