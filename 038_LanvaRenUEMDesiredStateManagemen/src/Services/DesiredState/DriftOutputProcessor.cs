using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Entity.ResourceValidation;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Messaging;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.DesiredStateManagement.Provider.ResourceValidation;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using LanvaRen.UEM.DesiredStateManagement.Services.EventLog;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors;
using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using EnsureThat;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EntitlementAssignmentStatus = LanvaRen.UEM.DesiredStateManagement.Entity.AssignmentStatus;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState;

/// <summary>
/// Every field is a collaborator set once in the constructor. Per-call data lives in locals and in
/// the ResourceAction and OverrideModel objects, which the filter and status steps change in place,
/// so an instance carries nothing from one call to the next.
/// </summary>
public class DriftOutputProcessor : IDriftOutputProcessor
{
    /// <summary>
    /// Receives pairs of desired resource and overrides after those overrides have been marked
    /// COMPLETED or FAILED, on both the completed-override and the failed-override paths.
    /// </summary>
    private readonly IDsmFeedbackProcessor dsmFeedbackProcessor;
    /// <summary>
    /// Gets the mapped ActionModels together with the reprocess interval, and its returned models
    /// become the method result and feed conflict and override feedback.
    /// </summary>
    private readonly IActionService actionService;
    /// <summary>
    /// Persists override status changes, called with the FAILED or COMPLETED status for the batches
    /// built in the feedback steps.
    /// </summary>
    private readonly IOverrideService overrideService;
    private readonly ILogger<DriftOutputProcessor> logger;
    /// <summary>
    /// Stores the conflict resolution state models built from non-REMOVE app actions returned by
    /// the action service.
    /// </summary>
    private readonly IConflictStateRepository conflictStateRepository;
    /// <summary>
    /// Marks actions based on NO_OP overrides; the main method calls it only when onboarding did
    /// not ask to hold actions back.
    /// </summary>
    private readonly INoOpOverrideProcessor noOpOverrideProcessor;
    /// <summary>
    /// Validates app REMOVE actions for removal protection; a NOT_ALLOWED response turns the
    /// matching actions to BLOCKED.
    /// </summary>
    private readonly IResourceValidationProvider resourceValidationProvider;
    /// <summary>
    /// Receives every onboarding status change (not applicable, in progress, completed, failed)
    /// built in this class.
    /// </summary>
    private readonly IOnboardingStateChangePublisher onboardingStateChangePublisher;
    /// <summary>
    /// Publishes action-create event logs for the simulated removes made on an initial offline
    /// check-in.
    /// </summary>
    private readonly IEventLogProvider eventLogProvider;
    /// <summary>
    /// Run on the full processing path after validation and maintenance filtering; it returns
    /// nothing, so its effect reaches later steps only through changes to the list or its actions.
    /// </summary>
    private readonly IDriftActionProcessorPipeline driftActionProcessorPipeline;
    /// <summary>
    /// Can return a reduced action list for a device in maintenance mode; its result replaces the
    /// working list.
    /// </summary>
    private readonly IDeviceMaintenanceModeProcessor deviceMaintenanceModeProcessor;
    
    public DriftOutputProcessor(
        IConflictStateRepository conflictStateRepository,
        IActionService actionService,
        IOverrideService overrideService,
        IDsmFeedbackProcessor dsmFeedbackProcessor,
        ILogger<DriftOutputProcessor> logger,
        INoOpOverrideProcessor noOpOverrideProcessor,
        IResourceValidationProvider resourceValidationProvider,
        IOnboardingStateChangePublisher onboardingStateChangePublisher,
        IEventLogProvider eventLogProvider,
        IDriftActionProcessorPipeline driftActionProcessorPipeline,
        IDeviceMaintenanceModeProcessor deviceMaintenanceModeProcessor)
    {
        this.conflictStateRepository = conflictStateRepository;
        this.actionService = actionService;
        this.overrideService = overrideService;
        this.dsmFeedbackProcessor = dsmFeedbackProcessor;
        this.logger = logger;
        this.noOpOverrideProcessor = noOpOverrideProcessor;
        this.resourceValidationProvider = resourceValidationProvider;
        this.onboardingStateChangePublisher = onboardingStateChangePublisher;
        this.eventLogProvider = eventLogProvider;
        this.driftActionProcessorPipeline = driftActionProcessorPipeline;
        this.deviceMaintenanceModeProcessor = deviceMaintenanceModeProcessor;
    }

    /// <summary>
    /// Returns an empty list on an initial offline check-in, the filtered actions unchanged on a
    /// diagnostic or pending-actions check-in, and otherwise the actions produced by the action
    /// service. The reprocess interval is only passed through to the action service, and the
    /// blocked types only mark REMOVE actions; the drift properties decide feature flags and the
    /// check-in kind.
    /// </summary>
    public virtual async Task<IEnumerable<ResourceAction>> ProcessDriftOutputToGenerateActionsAsync(
        DeviceStateEntity deviceState,
        IEnumerable<DriftOutput> driftOutput,
        ResourcesResponse? entitlementResponse,
        DesiredResources desiredResources,
        double reprocessActionTimeInterval,
        List<ResourceType> blockRemoveActionResourceTypes,
        CancellationToken cancellationToken,
        Dictionary<string, string>? driftProperties = null)
    {
        // The device state must exist before its identifiers are read below; EnsureThat throws
        // when it is null.
        Ensure.That(deviceState, nameof(deviceState)).IsNotNull();
        // A null desiredResources and a null AutoResources are replaced with empty ones, so the
        // onboarding filter and the feedback steps can enumerate AutoResources without null
        // checks. OnDemandResources gets no default; the context step tolerates null.
        desiredResources ??= new DesiredResources();
        desiredResources.AutoResources ??= new List<DesiredResource>();
        // The three identities are copied once and stamped onto conflict state and override
        // feedback later in the call.
        Guid userUuid = deviceState.EnrollmentUserUuid;
        Guid deviceUuid = deviceState.Uuid;
        Guid tenantUuid = deviceState.TenantUuid;
        var resourceActionsFromDrift = new List<ResourceAction>();
        var resourcesAlreadyInDesiredState = new List<ResourceInDesiredState>();

        // An empty Guid for user, device or tenant makes EnsureThat throw, before any filter or
        // publish runs.
        Ensure.That(userUuid, nameof(userUuid)).IsNotDefault();
        Ensure.That(deviceUuid, nameof(deviceUuid)).IsNotDefault();
        Ensure.That(deviceState.TenantUuid, "TenantUuid").IsNotDefault();

        // A null drift output simply contributes no actions; entitlement actions are still
        // appended further down.
        if (driftOutput != null)
        {
            foreach (var output in driftOutput)
            {
                // Null entries in the drift output are skipped via the null-conditional operators.
                // Deployment policy actions go into the same list; later mapping tells them apart
                // by runtime type and gives them their own action category.
                resourceActionsFromDrift.AddRange(output?.ResourceActions ?? Enumerable.Empty<ResourceAction>());
                resourcesAlreadyInDesiredState.AddRange(output?.ResourcesInDesiredState ?? Enumerable.Empty<ResourceInDesiredState>());
                resourceActionsFromDrift.AddRange(output?.DeploymentPolicyActions ?? Enumerable.Empty<ResourceDeploymentPolicyAction>());
            }
        }

        // The level check avoids building the anonymous projections when debug logging is off.
        if (logger.IsEnabled(LogLevel.Debug))
        {
            logger.LogDebug("Resource actions to be processed are {@ResourceActions} and resources already in desired state are {@ResourcesInDesiredState}",
                resourceActionsFromDrift.Select(a => new { a.Action, a.ResourceUuid, a.ActionUuid }),
                resourcesAlreadyInDesiredState.Select(r => new { r.ResourceUuid }));
        }

        (resourceActionsFromDrift, bool shouldReturn) = await ProcessOnboardingResourcesActionsAndPublishStatus(deviceState, entitlementResponse, desiredResources?.AutoResources, resourceActionsFromDrift, driftProperties).ConfigureAwait(false);
        // Drops REMOVE actions for resources that stay entitled through the on-demand path, and
        // all actions for workflow subresources that received a REMOVE, so entitled items are not
        // uninstalled.
        FilterResourceActionsForCoExistence(resourceActionsFromDrift, entitlementResponse);
        // Seeded system apps and seeded profiles listed in the entitlement response are taken out
        // of the list, whatever their action.
        FilterSeededResourcesActions(entitlementResponse, resourceActionsFromDrift);
        // Profile actions flagged as geofence profiles are taken out here, before any validation
        // sees them.
        FilterGeofenceProfileResourceActions(resourceActionsFromDrift);

        // The DDM delivery filter runs only when the drift properties enable that feature.
        if (FeatureFlagResolver.IsAppleDeclarativeMdmProfileViaDdmDeliveryFeatureEnabled(driftProperties))
        {
            // Profile UUIDs that the drift properties name for DDM delivery get neither install
            // nor remove actions from this path.
            FilterActionsForMdmProfileToBeDeliveredViaDdmProtocol(resourceActionsFromDrift, driftProperties);
        }

        // Drops actions that come only from overrides or workflow subresources when every known
        // override on that resource is a settled one-time override.
        FilterResourceActionsForSource(resourceActionsFromDrift, entitlementResponse);
        // Purchased app actions survive only when the VPP flag for the device type is set to true
        // in the drift properties.
        if(!AllowPurchasedAppResourceActions(driftProperties, deviceState))
        {
            FilterPurchasedAppResourceActions(resourceActionsFromDrift);
        }

        // Marks, but does not remove, REMOVE actions of the configured resource types as blocked,
        // so they still flow on with that status.
        PopulateActionStatusAndReasonBasedOnBlockResourceTypes(resourceActionsFromDrift, blockRemoveActionResourceTypes);

        // Entitlement actions are appended only now, so none of the filters and the blocked-type
        // marking above touch them, while the NO_OP, validation, maintenance and pipeline steps
        // below do.
        if (entitlementResponse?.ResourceActions != null)
        {
            resourceActionsFromDrift.AddRange(entitlementResponse.ResourceActions);
        }

        // Logs the list after the filters and after the entitlement actions have been merged in.
        if (logger.IsEnabled(LogLevel.Debug))
        {
            logger.LogDebug("resource action post OnDemand, SeededApp and subresource check {@ResourceActionsFromDrift}", resourceActionsFromDrift.Select(a => new { a.ActionUuid, a.ResourceUuid }));
        }

        // shouldReturn is true for the onboarding outcomes not enabled, not applicable, already
        // completed, just published as not applicable and just completed, and false for
        // in-progress or failed onboarding, so NO_OP handling is skipped while onboarding is still
        // running. An empty list or no NO_OP override also skips it.
        if (shouldReturn && entitlementResponse?.Overrides != null &&
            entitlementResponse.Overrides.Any(x => x.ActionType == "NO_OP") && resourceActionsFromDrift.Count > 0)
        {
            resourceActionsFromDrift = noOpOverrideProcessor.PopulateActionStatusAndReasonBasedOnNoOp(
                resourceActionsFromDrift,
                entitlementResponse.Overrides);
        }

        // Stays null only if no branch below assigns it, and each branch does.
        IEnumerable<ResourceAction> result = null;
        // On an initial offline check-in nothing is sent to the action service. The REMOVE
        // actions, including any from the entitlement response, are only published as simulated
        // event logs, and the caller gets an empty list.
        if (driftProperties.IsInitialOfflineCheckin())
        {
            logger.LogDebug("Initial offline checkin detected. Skipping action processing. Publishing event logs for blocked REMOVE actions");
            await PublishEventLogsForRemoveActionsAsync(deviceState, resourceActionsFromDrift, cancellationToken).ConfigureAwait(false);
            // A new empty list, so the caller never receives the actions that were just rewritten
            // as simulated removes.
            result = new List<ResourceAction>();
        }
        else if (driftProperties.IsDiagnosticOrPendingActionsCheckin())
        {
            // Diagnostic or pending-actions check-ins get the filtered and marked list back, with
            // no validation, maintenance filtering, pipeline, persistence or override feedback.
            result = resourceActionsFromDrift;
        }
        else
        {
            // Can mark some app REMOVE actions as BLOCKED with a bulk-protection reason; it
            // returns the same list it was given.
            resourceActionsFromDrift = await PopulateActionStatusAndReasonBasedOnResourceValidationAsync(resourceActionsFromDrift, deviceState).ConfigureAwait(false);
            logger.LogDebug("Resource actions with populated status and reason {@Actions}", resourceActionsFromDrift);
            
            // Filter resource actions for devices that are in maintenance mode
            resourceActionsFromDrift = await deviceMaintenanceModeProcessor.FilterResourceActionsAsync(deviceState, resourceActionsFromDrift, cancellationToken).ConfigureAwait(false);
            
            // Runs after maintenance filtering, so the pipeline sees only the actions that
            // survived it.
            await driftActionProcessorPipeline.ExecuteAsync(resourceActionsFromDrift, entitlementResponse, deviceState, desiredResources?.AutoResources, cancellationToken).ConfigureAwait(false);

            // The actions are mapped to ActionModels and handed to the action service, whose
            // returned models are used for everything after this point.
            var resultActions = await ProcessActionsAsync(deviceState, resourceActionsFromDrift, reprocessActionTimeInterval, cancellationToken).ConfigureAwait(false);
            
            // Override and conflict feedback reads the entitlement overrides directly, so it is
            // skipped when no entitlement response came in.
            if(entitlementResponse != null)
            {
               // Uses the service's resulting actions for conflict state and the resources already
               // in desired state for override completion.
               await ProcessConflictResolutionFeedbackAsync(userUuid, deviceUuid, tenantUuid, entitlementResponse, desiredResources?.AutoResources, resultActions, resourcesAlreadyInDesiredState, cancellationToken).ConfigureAwait(false);
            }
            
            // The service's models are turned back into resource actions, and those are what the
            // caller receives.
            var resourceActions = ResourceActionHelper.PopulateResourceActionsFromActionsModel(resultActions);
            // Done after mapping back, so the context values are added to the returned actions and
            // are not part of the models sent to the action service.
            PopulateResourceContextFromOnDemandResources(resourceActions, desiredResources?.OnDemandResources);
            // Logs both the service models and the resulting resource actions so the two can be
            // compared by resource and action UUID.
            if (logger.IsEnabled(LogLevel.Information))
            {
                logger.LogInformation("Action entity generated {@ActionsResult} and resulting {@ResourceActions}",
                    resultActions?.Select(a => new { a.ResourceUuid, a.ActionUuid }),
                    resourceActions.Select(a => new { a.ResourceUuid, a.ActionUuid }));
            }
            
            result = resourceActions;
        }

        return result;
    }
    
    /// <summary>
    /// True only when the property is present and bool.TryParse reads it as true; for example
    /// "TRUE" gives true, while "yes" or "1" give false, and so does a missing key.
    /// </summary>
    private static bool IsGeoFenceProfile(IDictionary<string, string> properties)
    {
        return properties.TryGetValue("is_geofence_profile", out var isGeoFenceStr) &&
               bool.TryParse(isGeoFenceStr, out bool isGeofenceProfile) && isGeofenceProfile;
    }

    /// <summary>
    /// Copies the "context" property from on-demand app and profile resources onto returned app and
    /// profile actions with the same resource UUID. An action that already carries a context keeps
    /// it. Any exception is logged and swallowed, so the result is returned with or without the
    /// hydration.
    /// </summary>
    private void PopulateResourceContextFromOnDemandResources(List<ResourceAction> resourceActions, List<DesiredResource>? onDemandResources)
    {
        try
        {
            // Nothing to do when either side is null or empty.
            if (resourceActions == null || onDemandResources == null || resourceActions.Count == 0 || onDemandResources.Count == 0)
            {
                return;
            }

            // Built first so each action looks up its context in one dictionary read instead of
            // scanning the on-demand list.
            var onDemandContextByUuid = new Dictionary<Guid, string>();
            foreach (var onDemandResource in onDemandResources)
            {
                if (onDemandResource.Type != ResourceType.APPS && onDemandResource.Type != ResourceType.PROFILES)
                {
                    continue;
                }
                
                if (onDemandResource.Properties != null && onDemandResource.Properties.ContainsKey("context"))
                {
                    // When two on-demand resources share a UUID, the later one's context wins
                    // because the indexer overwrites.
                    onDemandContextByUuid[onDemandResource.Uuid] = onDemandResource.Properties["context"];
                }
            }

            // No app or profile on-demand resource carried a context, so no action can gain one.
            if (onDemandContextByUuid.Count == 0)
            {
                return;
            }

            foreach (var resourceAction in resourceActions)
            {
                if (resourceAction.Type != ResourceType.APPS && resourceAction.Type != ResourceType.PROFILES)
                {
                    continue;
                }
                
                // Actions with null properties are skipped, and an action of the other kind (say a
                // profile action whose UUID belongs to an on-demand app) is still filled because
                // only the UUID is matched.
                if (resourceAction.Properties != null && !resourceAction.Properties.ContainsKey("context") &&
                    onDemandContextByUuid.TryGetValue(resourceAction.ResourceUuid, out var context))
                {
                    resourceAction.Properties["context"] = context;
                }
            }
        }
        catch (System.Exception ex)
        {
            // The failure is logged with the UUIDs on both sides and is not rethrown, so the
            // result is still returned.
            logger.LogError(ex, "Error hydrating context values {@resourceActions}, {@onDemandResources}.", resourceActions.Select(r => r.ResourceUuid), onDemandResources.Select(r => r.Uuid));
        }
    }

    /// <summary>
    /// Returns the possibly changed action list and a flag that is true when onboarding does not
    /// need to hold back NO_OP handling. Status events are published here according to the
    /// onboarding state in the device's system information segment and the workflow results in its
    /// workflow segment.
    /// </summary>
    private async Task<(List<ResourceAction> resourceActions, bool ShouldReturn)> ProcessOnboardingResourcesActionsAndPublishStatus(DeviceStateEntity deviceState, ResourcesResponse entitlementResponse, IEnumerable<DesiredResource> desiredResources, List<ResourceAction> resourceActionsFromDrift, Dictionary<string, string> driftProperties)
    {
        // The resolver decides, from device type, supported types and drift properties, whether
        // onboarding applies and which resource types count as onboarding types.
        if (!FeatureFlagResolver.TryGetOnboardingFeatureEnabledResourceTypes(deviceState.Type, entitlementResponse?.SupportedTypes, driftProperties, out var onboardingResourceTypes))
        {
            logger.LogDebug("Onboarding feature is not enabled for the device type {deviceState.Type}. Returning resource actions as is.", deviceState.Type);
            // With onboarding off, the list goes back untouched and NO_OP handling is allowed.
            return (resourceActionsFromDrift, true);
        }

        // A missing segment or missing onboarding data yields a fresh OnboardingDetail, whose
        // status is then compared below.
        var deviceStateSegments = deviceState.GetSegmentAs<SystemInformationSegmentEntity>("system_information");
        // Retrieve the current onboarding details from the system information segment. If not present, initialize a new OnboardingDetail object.
        var currentOnboardingDetails = deviceStateSegments?.Onboarding ?? new OnboardingDetail();
        logger.LogDebug("Current onboarding details {@CurrentOnboardingDetails}", currentOnboardingDetails);

        // A device already marked not applicable gets no further onboarding events.
        if (currentOnboardingDetails.Status == OnboardingStatus.NOT_APPLICABLE)
        {
            logger.LogDebug("Onboarding status is NOT_APPLICABLE. No further onboarding processing required.");
            return (resourceActionsFromDrift, true);
        }
        // After onboarding completed, only REMOVE actions for onboarding resources that are still
        // entitled are dropped; no new event is published.
        if (currentOnboardingDetails.Status == OnboardingStatus.COMPLETED)
        {
            // Reads entitlementResponse.Resources for the entitled onboarding items.
            resourceActionsFromDrift = FilterRemoveActionsForOnboardingResources(resourceActionsFromDrift, entitlementResponse, onboardingResourceTypes);

            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug("Actions after filtering out any remove actions from drift for onboarding resources if they are still entitled. {@ResourceActions}.", resourceActionsFromDrift.Select(a => new { a.ActionUuid, a.ResourceUuid }));
            }

            // Completed onboarding leaves NO_OP handling allowed.
            return (resourceActionsFromDrift, true);
        }

        // Filter onboarding resources from desired resources if feature is enablled
        var onboardingResources = desiredResources
            .Where(resource => onboardingResourceTypes.Contains(resource.Type)
                    && resource.IsOnboardingDeploymentMode() &&
                    resource.AssignmentStatus != EntitlementAssignmentStatus.Paused)
                    .ToList();

        // No active onboarding resource while the stored status is NOT_STARTED, IN_PROGRESS or
        // FAILED moves the device to NOT_APPLICABLE.
        if (ShouldPublishNotApplicableEvent(onboardingResources, currentOnboardingDetails))
        {
            await PublishNotApplicableEventAsync(deviceState, currentOnboardingDetails).ConfigureAwait(false);
            return (resourceActionsFromDrift, true);
        }

        // Without a workflow segment an empty one is used, so no onboarding resource counts as
        // completed or failed and the in-progress path is taken unless the list is empty.
        var workflowSegment = deviceState.GetSegmentAs<WorkflowSegmentEntity>("workflow") ?? new WorkflowSegmentEntity { Workflows = [] };

        // If all resources are completed, notify the device state orchestrator that onboarding is completed
        if (AllOnboardingResourcesCompleted(onboardingResources, workflowSegment))
        {
            // Reached when every onboarding resource is a workflow whose matching version reports
            // Completed or CompletedWithException; the actions are returned unchanged.
            logger.LogDebug("All Onboarding resources successfully installed or completed for the device.");
            await PublishCompletedEventAsync(deviceState, currentOnboardingDetails, onboardingResources, workflowSegment).ConfigureAwait(false);
            return (resourceActionsFromDrift, true);
        }

        // If any onboarding resource installation or execution failed, notify the device state orchestrator about the failure
        if (AnyOnboardingResourcesFailed(onboardingResources, workflowSegment))
        {
            // A failed onboarding workflow publishes FAILED and empties the drift actions, while
            // entitlement actions appended later still get through.
            logger.LogDebug("One or more onboarding resource installation or execution failed. Publishing failed event and returing empty");
            await PublishFailedEventAsync(deviceState, currentOnboardingDetails, onboardingResources, workflowSegment).ConfigureAwait(false);
            // False keeps NO_OP processing off for the remaining entitlement actions.
            return (new List<ResourceAction>(), false);
        }

        // Anything else is in progress; the event carries each onboarding resource with its
        // current workflow status.
        await PublishInProgressEventAsync(onboardingResources, deviceState, currentOnboardingDetails, workflowSegment).ConfigureAwait(false);

        // Drift actions are kept so onboarding resources can be installed, but NO_OP handling
        // stays off.
        return (resourceActionsFromDrift, false);
    }

    /// <summary>
    /// True only when the active onboarding list is empty and the stored status is NOT_STARTED,
    /// IN_PROGRESS or FAILED; for example an empty list with IN_PROGRESS gives true, and the same
    /// list with COMPLETED gives false.
    /// </summary>
    private bool ShouldPublishNotApplicableEvent(List<DesiredResource> onboardingResources, OnboardingDetail currentOnboardingDetails)
    {
        // Check if the previous status was not applicable and there are no onboarding resources, then publish the NotApplicable event
        if (onboardingResources.Count == 0 && (currentOnboardingDetails.Status == OnboardingStatus.NOT_STARTED || currentOnboardingDetails.Status == OnboardingStatus.IN_PROGRESS || currentOnboardingDetails.Status == OnboardingStatus.FAILED))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Keeps the stored resource list as it is, so the last known per-resource statuses travel with
    /// the NOT_APPLICABLE event.
    /// </summary>
    private async Task PublishNotApplicableEventAsync(DeviceStateEntity deviceState, OnboardingDetail currentOnboardingDetails)
    {
        var newOnboardingDetails = new OnboardingDetail
        {
            Status = OnboardingStatus.NOT_APPLICABLE,
            StartedAt = currentOnboardingDetails.StartedAt == DateTimeOffset.MinValue ? DateTimeOffset.UtcNow : currentOnboardingDetails.StartedAt,
            UpdatedAt = DateTimeOffset.UtcNow,
            Resources = currentOnboardingDetails.Resources
            // It's possible that a device might not have any onboarding resources while the onboarding has completed or previously been not applicable. In such cases, the event should be NotApplicable with the previous statuses included since there are no Onboarding resources.
            // Even if defensively, if the Resources is null or empty, we still consider the onboarding event as NotApplicable. 
            // Checking that Resources is empty or not is considered a low-level service implementation detail that should not influence the workflow.
        };

        await PublishOnboardingStatusEventAsync(deviceState, newOnboardingDetails).ConfigureAwait(false);
    }

    /// <summary>
    /// StartedAt keeps the stored start, or takes the current time when the stored value is
    /// DateTimeOffset.MinValue, meaning it was never set; the resource list is rebuilt from the
    /// current onboarding resources.
    /// </summary>
    private async Task PublishInProgressEventAsync(List<DesiredResource> onboardingResources, DeviceStateEntity deviceState, OnboardingDetail currentOnboardingDetails, WorkflowSegmentEntity workflowSegment)
    {
        var newOnboardingDetails = new OnboardingDetail
        {
            Status = OnboardingStatus.IN_PROGRESS,
            StartedAt = currentOnboardingDetails.StartedAt == DateTimeOffset.MinValue ? DateTimeOffset.UtcNow : currentOnboardingDetails.StartedAt,
            UpdatedAt = DateTimeOffset.UtcNow,
            Resources = onboardingResources?.Select(resource => new OnboardingResourceDetail
            {
                Type = resource.Type.ToString(),
                Uuid = resource.Uuid,
                Name = resource.Properties.TryGetValue("display_name", out var displayName) ? displayName : string.Empty,
                Version = resource.Version,
                // If the workflow status is not available, set the status as NotStarted, because the agent didn't send the status for that resource yet.
                Status = GetOnboardingResourceCurrentStatus(workflowSegment, resource)
            }).ToArray()
        };
        await PublishOnboardingStatusEventAsync(deviceState, newOnboardingDetails).ConfigureAwait(false);
    }

    /// <summary>
    /// Same shape as the in-progress event but with COMPLETED, so the final per-resource statuses
    /// are recorded with it.
    /// </summary>
    private async Task PublishCompletedEventAsync(DeviceStateEntity deviceState, OnboardingDetail currentOnboardingDetails, List<DesiredResource> onboardingResources, WorkflowSegmentEntity workflowSegment)
    {
        var newOnboardingDetails = new OnboardingDetail
        {
            Status = OnboardingStatus.COMPLETED,
            StartedAt = currentOnboardingDetails.StartedAt == DateTimeOffset.MinValue ? DateTimeOffset.UtcNow : currentOnboardingDetails.StartedAt,
            UpdatedAt = DateTimeOffset.UtcNow,
            Resources = onboardingResources?.Select(resource => new OnboardingResourceDetail
            {
                Type = resource.Type.ToString(),
                Uuid = resource.Uuid,
                Name = resource.Properties.TryGetValue("display_name", out var displayName) ? displayName : string.Empty,
                Version = resource.Version,
                // If the workflow status is not available, set the status as NotStarted, because the agent didn't send the status for that resource yet.
                Status = GetOnboardingResourceCurrentStatus(workflowSegment, resource)
            }).ToArray()
        };
        await PublishOnboardingStatusEventAsync(deviceState, newOnboardingDetails).ConfigureAwait(false);
    }

    /// <summary>
    /// Finds the first workflow with the same UUID whose version equals the resource's "version"
    /// property (not its Version field), and returns that workflow's status text. With no match,
    /// for example when the workflow reports version "1.0" while the property says "2.0", it
    /// returns NOT_STARTED.
    /// </summary>
    private string GetOnboardingResourceCurrentStatus(WorkflowSegmentEntity workflowSegment, DesiredResource resource)
    {
        return workflowSegment.Workflows.FirstOrDefault(w => resource.Uuid == w.Uuid && resource.Properties.TryGetValue("version", out var version) && version.EqualsIgnoreCase(w.Version))?.Status.ToString() ?? OnboardingStatus.NOT_STARTED.ToString();
    }

    /// <summary>
    /// StartedAt is copied unchanged here, with no substitution of the current time.
    /// </summary>
    private async Task PublishFailedEventAsync(DeviceStateEntity deviceState, OnboardingDetail currentOnboardingDetails, List<DesiredResource> onboardingResources, WorkflowSegmentEntity workflowSegment)
    {
        var newOnboardingDetails = new OnboardingDetail
        {
            Status = OnboardingStatus.FAILED,
            StartedAt = currentOnboardingDetails.StartedAt,
            UpdatedAt = DateTimeOffset.UtcNow,
            Resources = onboardingResources?.Select(resource => new OnboardingResourceDetail
            {
                Type = resource.Type.ToString(),
                Uuid = resource.Uuid,
                Name = resource.Properties.TryGetValue("display_name", out var displayName) ? displayName : string.Empty,
                Version = resource.Version,
                // If the workflow status is not available, set the status as NotStarted, because the agent didn't send the status for that resource yet.
                Status = GetOnboardingResourceCurrentStatus(workflowSegment, resource)
            }).ToArray()
        };
        await PublishOnboardingStatusEventAsync(deviceState, newOnboardingDetails).ConfigureAwait(false);
    }

    /// <summary>
    /// Every onboarding status event in this class goes through this single publisher call.
    /// </summary>
    private async Task PublishOnboardingStatusEventAsync(DeviceStateEntity deviceState, OnboardingDetail newOnboardingDetails)
    {
        await onboardingStateChangePublisher.PublishAsync(deviceState, newOnboardingDetails).ConfigureAwait(false);
    }

    /// <summary>
    /// Non-workflow onboarding resources, such as apps, make the result false, since only workflows
    /// can report completion. For an empty list TrueForAll returns true. A workflow counts only
    /// when its reported version matches the resource's "version" property.
    /// </summary>
    private bool AllOnboardingResourcesCompleted(List<DesiredResource> onboardingResources, WorkflowSegmentEntity workflowSegment)
    {
        return onboardingResources.TrueForAll(r =>
            (r.Type == ResourceType.WORKFLOWS) &&
            workflowSegment.Workflows.Exists(w =>
                r.Uuid == w.Uuid &&
                r.Properties.TryGetValue("version", out var version) &&
                version.EqualsIgnoreCase(w.Version) &&
                (w.Status == WorkflowDeviceStatus.Completed || w.Status == WorkflowDeviceStatus.CompletedWithException)));
    }

    /// <summary>
    /// True when at least one workflow resource has a matching-version workflow entry in Failed
    /// status; checked after the completion test, so all-complete wins.
    /// </summary>
    private bool AnyOnboardingResourcesFailed(List<DesiredResource> onboardingResources, WorkflowSegmentEntity workflowSegment)
    {
        return onboardingResources.Any(r =>
            r.Type == ResourceType.WORKFLOWS &&
            workflowSegment.Workflows.Exists(w =>
                r.Uuid == w.Uuid &&
                r.Properties.TryGetValue("version", out var version) &&
                version.EqualsIgnoreCase(w.Version) &&
                w.Status == WorkflowDeviceStatus.Failed));
    }

    /// <summary>
    /// Selects entitled resources of the onboarding types that are in onboarding deployment mode
    /// and removes every REMOVE action for their UUIDs. It changes and returns the same list it was
    /// given.
    /// </summary>
    private List<ResourceAction> FilterRemoveActionsForOnboardingResources(List<ResourceAction> resourceActionsFromDrift, ResourcesResponse entitlementResponse, List<ResourceType> onboardingSupportedResourceTypes)
    {
        var onboardingEntitlements = entitlementResponse.Resources?.Where(resource => onboardingSupportedResourceTypes.Contains(resource.Type) && resource.IsOnboardingDeploymentMode()).ToList() ?? [];

        logger.LogDebug("Onboarding resources {@OnboardingEntitlments} and supported resource types {@OnboardingSupportedResourceTypes}", onboardingEntitlements, onboardingSupportedResourceTypes);

        foreach (var resource in onboardingEntitlements.Where(resource => resourceActionsFromDrift.Any(x => x.ResourceUuid == resource.Uuid && IsRemoveAction(x))))
        {
            resourceActionsFromDrift.RemoveAll(x => x.ResourceUuid == resource.Uuid && IsRemoveAction(x));
        }

        return resourceActionsFromDrift;
    }

    /// <summary>
    /// A resource's known-type overrides are grouped by resource UUID. An action is dropped when
    /// all its sources are overrides or workflow subresource entitlements and every override on its
    /// resource is ONETIME_PERSISTABLE with a status other than null, UNKNOWN or PENDING. An action
    /// with an empty Sources list passes the All test, so only the override condition decides for
    /// it.
    /// </summary>
    private void FilterResourceActionsForSource(List<ResourceAction> resourceActionsFromDrift, ResourcesResponse entitlementResponse)
    {
        var overrideLookup = entitlementResponse?.Overrides?
            .Where(or => or.OverrideType != OverrideType.UNKNOWN)
            .ToLookup(o => o.ResourceUuid);

        var resourceActionsToRemove = resourceActionsFromDrift.Where(ra => ra.Sources.All(
                                s => s.Origin == SourceOrigin.Overrides ||
                                 (s.Origin == SourceOrigin.EntitledResources && s.Type == "WorkflowSubresource")) &&
                            overrideLookup is not null &&
                            overrideLookup.Contains(ra.ResourceUuid) &&
                            overrideLookup[ra.ResourceUuid].All(o => o.OverrideType == OverrideType.ONETIME_PERSISTABLE &&
                                                                                     o.Status is not null &&
                                                                                     o.Status != OverrideStatus.UNKNOWN &&
                                                                                     o.Status != OverrideStatus.PENDING))
                        .ToList();

        if (logger.IsEnabled(LogLevel.Debug))
        {
            logger.LogDebug("The resource actions {@ResourceActionsToRemove} were filtered out for actions sources", resourceActionsToRemove.Select(a => new { a.ActionUuid, a.ResourceUuid }));
        }

        // Removal is by object through List.Remove, so only these exact action instances go.
        resourceActionsToRemove.ForEach(x => resourceActionsFromDrift.Remove(x));
    }

    /// <summary>
    /// FilterOnDemandResources returns the non-on-demand resources first, so the local named
    /// onDemandResources holds resources not in on-demand mode and nonOnDemandResources holds the
    /// on-demand ones. Workflow subresources are taken from both groups before override filtering.
    /// </summary>
    private void FilterResourceActionsForCoExistence(List<ResourceAction> resourceActionsFromDrift, ResourcesResponse entitlementResponse)
    {
        var (onDemandResources, nonOnDemandResources) = FilterOnDemandResources(entitlementResponse?.Resources);
        var wfSubResources = GetWFSubResources(onDemandResources);
        var nonOnDemandWFSubResources = GetWFSubResources(nonOnDemandResources);
        var subResources = wfSubResources.Concat(nonOnDemandWFSubResources);

        (subResources, nonOnDemandResources) = FilterSubResourcesAndOnDemandResources(
            entitlementResponse,
            subResources,
            nonOnDemandResources);

        // This loop runs over the on-demand entitled resources that survived the blocking-override
        // filter.
        foreach (var resource in nonOnDemandResources)
        {
            // Only REMOVE actions for this resource UUID are dropped; install actions for it stay.
            if (resourceActionsFromDrift.Any(x => x.ResourceUuid == resource.Uuid && IsRemoveAction(x)))
            {
                resourceActionsFromDrift.RemoveAll(x => x.ResourceUuid == resource.Uuid && IsRemoveAction(x));
            }

            // Also catches REMOVE actions for the same app under a different resource UUID by
            // comparing package identifiers.
            if (resourceActionsFromDrift.Any(x => IsRemoveAction(x) && MatchAppPackageIdentifier(x, resource)))
            {
                resourceActionsFromDrift.RemoveAll(x => IsRemoveAction(x) && MatchAppPackageIdentifier(x, resource));
            }
        }
        // Subresources left after override filtering lose their actions when any REMOVE targets
        // them.
        FilterRemoveActionsForSubResources(subResources, resourceActionsFromDrift);
    }

    /// <summary>
    /// Both sides must be APPS and both must carry "package_identifier"; the two values are
    /// compared with EqualsIgnoreCase. A missing identifier on either side means no match.
    /// </summary>
    private bool MatchAppPackageIdentifier(ResourceAction resourceAction, Resource onDemandResource)
    {
        var isResourceApps = resourceAction.Type == ResourceType.APPS && onDemandResource.Type == ResourceType.APPS;

        return isResourceApps && resourceAction.Properties.TryGetValue("package_identifier", out var actionPackageIdentifier) &&
               onDemandResource.Properties.TryGetValue("package_identifier", out var resourcePackageIdentifier) && actionPackageIdentifier.EqualsIgnoreCase(resourcePackageIdentifier);
    }

    /// <summary>
    /// Used by the coexistence and onboarding filters to spot REMOVE actions.
    /// </summary>
    private bool IsRemoveAction(ResourceAction resourceAction)
    {
        return resourceAction.Action.EqualsIgnoreCase("REMOVE");
    }

    /// <summary>
    /// Takes out subresources and entitled resources hit by rule or permanent overrides, so their
    /// REMOVE actions are not shielded by the coexistence filter. Overrides are grouped by resource
    /// type. A group with any override lacking a resource identifier drops every item of that type.
    /// Otherwise only items for which some override in the group reports blocking are dropped.
    /// </summary>
    private (IEnumerable<SubResource> subResources, IEnumerable<Resource> onDemandResources) FilterSubResourcesAndOnDemandResources(ResourcesResponse entitlementResponse, IEnumerable<SubResource> subResources, IEnumerable<Resource> onDemandResources)
    {
        var compOverrides = entitlementResponse?.Overrides?.Where(o => o.IsOverrideOfRuleOrPermanentType()) ?? Enumerable.Empty<OverrideModel>();
        // With no rule or permanent override, both inputs come back as given.
        if (!compOverrides.Any())
        {
            return (subResources, onDemandResources);
        }
        var overrideByType = compOverrides.GroupBy(o => o.ResourceType);

        var overriddenSubResources = new List<SubResource>();
        var overriddenOnDemandResources = new List<Resource>();

        foreach (var blockingOverrideByType in overrideByType)
        {
            var wfResourceByOverrideType = subResources.Where(s => s.ResourceType == blockingOverrideByType.Key);
            var nonOnDemandResourceByOverrideType = onDemandResources.Where(r => r.Type == blockingOverrideByType.Key);

            // Check if there is no specific resource override and only a type override
            if (blockingOverrideByType.Any(o => o.ResourceIdentifier is null || string.IsNullOrEmpty(o.ResourceIdentifier?.Value)))
            {
                // Filled per override group, so an item matched in several groups appears more
                // than once; Except below still removes it only once.
                overriddenSubResources.AddRange(wfResourceByOverrideType);
                overriddenOnDemandResources.AddRange(nonOnDemandResourceByOverrideType);
            }

            // Check for SubResources that are completely blocked
            overriddenSubResources.AddRange(wfResourceByOverrideType.Where(s =>
                blockingOverrideByType.Any(o => o.IsBlockingOverride(s.ResourceUuid, s.Properties, s.ResourceType, logger))));
            // Unlike the subresource line above, this one tests all entitled resources against the
            // group; the resource type passed to IsBlockingOverride decides the match.
            overriddenOnDemandResources.AddRange(onDemandResources.Where(r =>
                blockingOverrideByType.Any(o => o.IsBlockingOverride(r.Uuid, r.Properties, r.Type, logger))));
        }

        // Except removes the overridden items and also returns each remaining element once, so
        // duplicates in the inputs collapse.
        return (subResources.Except(overriddenSubResources), onDemandResources.Except(overriddenOnDemandResources));
    }

    /// <summary>
    /// Stores conflict state first, then settles overrides for resources already in desired state,
    /// then fails pending overrides on block-or-remove resources. The last step reads
    /// entitlementResponse.Overrides afresh and can see status changes made by the second.
    /// </summary>
    private async Task ProcessConflictResolutionFeedbackAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid, ResourcesResponse entitlementResponse, IEnumerable<DesiredResource> desiredResources, IEnumerable<Entity.Action.ActionModel> resolvedActions, List<ResourceInDesiredState> resourcesAlreadyInDesiredState, CancellationToken cancellationToken)
    {
        await CreateOrUpdateConflictResolutionStateAsync(
            userUuid,
            deviceUuid,
            tenantUuid,
            resolvedActions,
            cancellationToken).ConfigureAwait(false);

        // Overrides of UNKNOWN type are dropped here before completion handling.
        await ProcessCompletedOverridesAsync(
            userUuid,
            deviceUuid,
            tenantUuid,
            resourcesAlreadyInDesiredState,
            GetKnownOverrides(entitlementResponse.Overrides),
            desiredResources,
            cancellationToken).ConfigureAwait(false);

        await FailOverridesForRemoveActionAsync(
            userUuid,
            deviceUuid,
            tenantUuid,
            entitlementResponse,
            desiredResources,
            cancellationToken).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Looks at pending overrides that are neither RULE nor UNKNOWN, grouped by resource UUID. A
    /// group is considered only when a desired resource with that UUID has action type
    /// BLOCK_OR_REMOVE. Inside it, app and profile overrides blocked by some RULE override are set
    /// to FAILED, saved, and sent as feedback with that desired resource.
    /// </summary>
    private async Task FailOverridesForRemoveActionAsync(
        Guid userUuid,
        Guid deviceUuid,
        Guid tenantUuid,
        ResourcesResponse entitlementResponse,
        IEnumerable<DesiredResource> desiredResources,
        CancellationToken cancellationToken)
    {
        var allOverrides = entitlementResponse?.Overrides ?? Enumerable.Empty<OverrideModel>();
        var pendingOverridesExceptRuleOverrides = allOverrides.Where(o => o.OverrideType != OverrideType.RULE &&
                                                                    o.OverrideType != OverrideType.UNKNOWN &&
                                                                    o.Status == OverrideStatus.PENDING);
        var ruleOverrides = allOverrides.Where(o => o.OverrideType == OverrideType.RULE);

        var overridesToUpdate = new List<OverrideModel>();
        var overridesForFeedBack = new List<(DesiredResource desiredResource, IEnumerable<OverrideModel> overrides)>();

        // When two desired resources share the UUID, FirstOrDefault takes the first one in the
        // list.
        foreach (var resourceOverrideGroup in pendingOverridesExceptRuleOverrides.GroupBy(o => o.ResourceUuid))
        {
            var matchingDesiredResource = desiredResources.FirstOrDefault(d =>
                d.Uuid == resourceOverrideGroup.Key &&
                d.ActionType.EqualsIgnoreCase("BLOCK_OR_REMOVE"));

            if (matchingDesiredResource is not null)
            {
                var overrideFailed = GetListOfOverridesToFail(ruleOverrides, overridesToUpdate, resourceOverrideGroup);

                if (overrideFailed.Count > 0)
                {
                    overridesForFeedBack.Add((matchingDesiredResource, overrideFailed));
                }
            }
        }

        // One batched status update for all failed overrides across every resource group.
        if (overridesToUpdate.Count > 0)
        {
            await overrideService.UpdateStatusAsync(overridesToUpdate, OverrideStatus.FAILED, cancellationToken).ConfigureAwait(false);
        }

        // Feedback goes out only for groups where at least one override failed.
        if (overridesForFeedBack.Count > 0)
        {
            await dsmFeedbackProcessor.ProcessResourcesAndOverridesForFeedbackAsync(overridesForFeedBack, deviceUuid, userUuid, tenantUuid, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Changes each failing override's Status to FAILED and adds it both to the shared update list
    /// and to the per-group list it returns. Only APPS and PROFILES overrides are considered; an
    /// override blocked by any of the rule overrides fails.
    /// </summary>
    private List<OverrideModel> GetListOfOverridesToFail(
        IEnumerable<OverrideModel> ruleOverride,
        List<OverrideModel> overridesToUpdate,
        IGrouping<Guid, OverrideModel> resourceOverrideGroup)
    {
        var failedOverrideList = new List<OverrideModel>();
        foreach (var resourceOverride in resourceOverrideGroup)
        {
            if (resourceOverride.ResourceType == ResourceType.APPS ||
                resourceOverride.ResourceType == ResourceType.PROFILES)
            {
                if (ruleOverride.Any(r => r.IsBlockingOverride(
                    resourceOverride.ResourceUuid,
                    resourceOverride.MetaData,
                    resourceOverride.ResourceType,
                    logger)))
                {
                    resourceOverride.Status = OverrideStatus.FAILED;
                    overridesToUpdate.Add(resourceOverride);
                    failedOverrideList.Add(resourceOverride);
                }
            }
        }

        return failedOverrideList;
    }

    private void FilterRemoveActionsForSubResources(IEnumerable<SubResource> subResources, List<ResourceAction> resourceActions)
    {
        // A subresource qualifies when at least one REMOVE action targets its UUID.
        foreach (var resource in subResources.Where(resource => resourceActions.Any(x => x.ResourceUuid == resource.ResourceUuid && x.Action.EqualsIgnoreCase("REMOVE"))))
        {
            // Once qualified, every action for that UUID goes, not just the REMOVE ones.
            resourceActions.RemoveAll(x => x.ResourceUuid == resource.ResourceUuid);
        }
    }

    /// <summary>
    /// Removes actions of any kind for seeded items. An app action goes when its package identifier
    /// matches a seeded app identifier ignoring case and it is marked as a system app. A profile
    /// action goes when its resource UUID text matches a seeded profile identifier ignoring case.
    /// </summary>
    private void FilterSeededResourcesActions(ResourcesResponse entitlementResponse, List<ResourceAction> resourceActions)
    {
        if (entitlementResponse?.SeededResources != null)
        {
            foreach (var seededResource in entitlementResponse.SeededResources)
            {
                if (seededResource.Key == ResourceType.APPS)
                {
                    // A seeded app that is not flagged "is_system_app" true keeps its actions.
                    resourceActions.RemoveAll(x => x.Type == seededResource.Key && x.Properties.TryGetValue("package_identifier", out var identifier) && seededResource.Value.Any(y => y.Identifier.Equals(identifier, StringComparison.OrdinalIgnoreCase)) && IsSystemApp(x.Properties));
                }

                if (seededResource.Key == ResourceType.PROFILES)
                {
                    // Guid.ToString gives the hyphenated form, so a seeded identifier must use
                    // that form to match.
                    resourceActions.RemoveAll(x => x.Type == seededResource.Key && seededResource.Value.Any(y => y.Identifier.Equals(x.ResourceUuid.ToString(), StringComparison.OrdinalIgnoreCase)));
                }
            }
        }
    }

    /// <summary>
    /// An app action is removed when either "application_source_type" or "application_type" equals
    /// the PURCHASED name, ignoring case.
    /// </summary>
    private void FilterPurchasedAppResourceActions(List<ResourceAction> resourceActions)
    {
        resourceActions.RemoveAll(x => x.Type == ResourceType.APPS &&
                                    ((x.Properties.TryGetValue("application_source_type", out var applicationSourceType) &&
                                    string.Equals(applicationSourceType, ApplicationType.PURCHASED.ToString(), StringComparison.OrdinalIgnoreCase)) ||
                                    (x.Properties.TryGetValue("application_type", out var applicationType) &&
                                    string.Equals(applicationType, ApplicationType.PURCHASED.ToString(), StringComparison.OrdinalIgnoreCase))));
    }

    /// <summary>
    /// Removes every profile action flagged as a geofence profile, whatever the action.
    /// </summary>
    private void FilterGeofenceProfileResourceActions(List<ResourceAction> resourceActions)
    {
        resourceActions.RemoveAll(x => x.Type == ResourceType.PROFILES && IsGeoFenceProfile(x.Properties));
    }

    /// <param name="driftProperties">When the declarative MDM profile via DDM delivery feature is enabled,
    /// UUIDs in the "ProfileUuidsOfImperativeProfilesToBeDeliveredViaDDMProtocol" drift property are skipped (no install and no remove for those resources).</param>
    private void FilterActionsForMdmProfileToBeDeliveredViaDdmProtocol(List<ResourceAction> resourceActions, Dictionary<string, string> driftProperties)
    {
        // Returns early when there is nothing to exclude, including when the property is missing
        // or only whitespace.
        if (resourceActions is null ||
            driftProperties is null ||
            !driftProperties.TryGetValue("ProfileUuidsOfImperativeProfilesToBeDeliveredViaDDMProtocol", out var imperativeProfileUuidsToBeDeliveredViaDdm) ||
            string.IsNullOrWhiteSpace(imperativeProfileUuidsToBeDeliveredViaDdm))
        {
            return;
        }

        var imperativeProfilesToBeDeliveredViaDDM = new HashSet<Guid>();
        // Entries are comma separated and trimmed, and anything that does not parse as a Guid is
        // ignored; for example two valid GUIDs plus an empty entry and "x" give a set of two.
        foreach (var uuidPart in imperativeProfileUuidsToBeDeliveredViaDdm.Split([','], StringSplitOptions.RemoveEmptyEntries))
        {
            if (Guid.TryParse(uuidPart.Trim(), out var profileUuid))
            {
                imperativeProfilesToBeDeliveredViaDDM.Add(profileUuid);
            }
        }

        // A list made only of unparsable entries excludes nothing.
        if (imperativeProfilesToBeDeliveredViaDDM.Count == 0)
        {
            return;
        }

        // Only profile actions are removed; an app or workflow action with a listed UUID stays.
        var removedCount = resourceActions.RemoveAll(x =>
            x.Type == ResourceType.PROFILES &&
            imperativeProfilesToBeDeliveredViaDDM.Contains(x.ResourceUuid));

        if (removedCount > 0 && logger.IsEnabled(LogLevel.Debug))
        {
            logger.LogDebug("Removed {RemovedCount} resource action(s) for imperative DDM profiles (excluded from drift). No install or remove actions are generated for these profile UUIDs: {ExcludedProfileUuids}",
                removedCount,
                string.Join(", ", imperativeProfilesToBeDeliveredViaDDM));
        }
    }

    /// <summary>
    /// True only when "is_system_app" is present and bool.TryParse reads it as true.
    /// </summary>
    private bool IsSystemApp(IDictionary<string, string> appProperties)
    {
        return appProperties.TryGetValue("is_system_app", out var isSystemAppString) &&
               bool.TryParse(isSystemAppString, out var isSystemApp) && isSystemApp;
    }

    /// <summary>
    /// Each resource already in desired state gets its known overrides. For an INSTALL desired
    /// resource, overrides on the lower-version resources named in its action sources are added
    /// too. Those that should send feedback become COMPLETED when their action type equals the
    /// desired-state action type, otherwise FAILED. Any exception is logged and swallowed, so
    /// nothing is saved or sent from this call.
    /// </summary>
    private async Task ProcessCompletedOverridesAsync(
        Guid userUuid,
        Guid deviceUuid,
        Guid tenantUuid,
        List<ResourceInDesiredState> resourcesInDesiredState,
        IEnumerable<OverrideModel> overrides,
        IEnumerable<DesiredResource> desiredResources,
        CancellationToken cancellationToken)
    {
        try
        {
            if (overrides == null)
            {
                return;
            }

            var filteredOverrides = overrides.Where(o => o.OverrideType != OverrideType.UNKNOWN).ToList();
            if (filteredOverrides.Count == 0)
            {
                return;
            }
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug("Filtered overrides for processing {@FilteredOverrides} ", filteredOverrides.Select(o => new { o.ResourceUuid, o.OverrideType, o.Version, o.ResourceIdentifier }));
            }
            

            var overridesForUpdate = new List<OverrideModel>();
            var overridesForFeedBack = new List<(DesiredResource desiredResource, IEnumerable<OverrideModel> overrides)>();
            foreach (var desResources in resourcesInDesiredState)
            {
                // Deferred queries: the filter runs again each time it is enumerated below.
                var overrideForResource = filteredOverrides.Where(o => o.ResourceUuid == desResources.ResourceUuid);
                var overridesForFeedbackByCurrentResource = overrideForResource;

                // Two desired resources with the same UUID make SingleOrDefault throw, which the
                // catch logs, ending the step with no updates.
                var desiredResource = desiredResources.SingleOrDefault(d => d.Uuid == desResources.ResourceUuid);

                // desiredResource can be null when no desired resource matches; only the
                // resource's own overrides are then used.
                if (desiredResource != null && desiredResource.ActionType.EqualsIgnoreCase("INSTALL"))
                {
                    // Empty source UUIDs are skipped so they cannot match overrides that carry no
                    // resource UUID.
                    var resourcesOfLowerVersion = desiredResource.ActionSources
                        .Select(actionSource => actionSource.Source.ResourceUuid)
                        .Where(resourceUuid => resourceUuid != Guid.Empty);

                    var overrideForUpgradeResources = filteredOverrides.Where(o => resourcesOfLowerVersion
                        .Contains(o.ResourceUuid));

                    // Union drops an override that appears in both sets, so it is updated and
                    // reported once.
                    overridesForFeedbackByCurrentResource = overrideForResource.Union(overrideForUpgradeResources);
                }

                var overrideForResourceToBeUpdated = overridesForFeedbackByCurrentResource
                    .Where(o => o.ShouldSendFeedbackForOverride()).ToList();
                // For example an override with action INSTALL on a resource reported in desired
                // state with INSTALL becomes COMPLETED; against REMOVE it becomes FAILED.
                overrideForResourceToBeUpdated.ForEach(
                    o => o.Status = o.ActionType.EqualsIgnoreCase(desResources.ActionType)
                        ? OverrideStatus.COMPLETED
                        : OverrideStatus.FAILED);
                overridesForUpdate.AddRange(overrideForResourceToBeUpdated);

                if (overrideForResourceToBeUpdated.Any())
                {
                    // The desired resource in the pair may be null when none matched the UUID.
                    overridesForFeedBack.Add((desiredResource, overrideForResourceToBeUpdated));
                }
            }

            await UpdateStatusAndPublishFeedbackForOverrides(overridesForUpdate,
                overridesForFeedBack,
                deviceUuid,
                userUuid,
                tenantUuid,
                cancellationToken).ConfigureAwait(false);
        }
        catch (System.Exception ex)
        {
            logger.LogError(ex, "Exception occured while processing overrides {@Overrides} for resources in desried state {@ResourcesInDesiredState} and desired resources {@DesiredResources} for device {DeviceUuid} and user {UserUuid}", overrides, resourcesInDesiredState, desiredResources, deviceUuid, userUuid);
        }
    }

    /// <summary>
    /// Only ONETIME_PERSISTABLE overrides are written back to storage, in one COMPLETED batch and
    /// one FAILED batch. Every updated override, whatever its type, still reaches feedback through
    /// the pairs.
    /// </summary>
    private async Task UpdateStatusAndPublishFeedbackForOverrides(List<OverrideModel> overridesForUpdate,
        List<(DesiredResource desiredResource, IEnumerable<OverrideModel> overrides)> overridesForFeedBack,
        Guid deviceUuid,
        Guid userUuid,
        Guid tenantUuid,
        CancellationToken cancellationToken)
    {
        // The Where clauses run on demand, so Any and the update call both see the statuses set by
        // the caller.
        var completedOverrides = overridesForUpdate.Where(o => o.Status == OverrideStatus.COMPLETED && o.OverrideType == OverrideType.ONETIME_PERSISTABLE);
        if (completedOverrides.Any())
        {
            await overrideService.UpdateStatusAsync(
                completedOverrides,
                OverrideStatus.COMPLETED,
                cancellationToken).ConfigureAwait(false);
        }

        var failedOverrides = overridesForUpdate.Where(o => o.Status == OverrideStatus.FAILED && o.OverrideType == OverrideType.ONETIME_PERSISTABLE);
        if (failedOverrides.Any())
        {
            await overrideService.UpdateStatusAsync(
                failedOverrides,
                OverrideStatus.FAILED,
                cancellationToken).ConfigureAwait(false);
        }

        // Feedback is sent after both status writes.
        if (overridesForFeedBack.Any())
        {
            await dsmFeedbackProcessor.ProcessResourcesAndOverridesForFeedbackAsync(
                overridesForFeedBack,
                deviceUuid,
                userUuid,
                tenantUuid,
                cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Only the repository call sits inside the try, so an exception while mapping or deserializing
    /// action JSON reaches the caller, while a storage failure is only logged.
    /// </summary>
    private async Task CreateOrUpdateConflictResolutionStateAsync(Guid userUuid, Guid deviceUuid, Guid tenantUuid, IEnumerable<Entity.Action.ActionModel> resourceActions, CancellationToken cancellationToken)
    {
        var conflictResolutionStateModels = new List<ConflictResolutionStateModel>();
        // A null or empty action list leaves the model list empty and the repository is not
        // called.
        if (resourceActions?.Any() is true)
        {
            MapConflictResolutionStateFromResourceActions(
                userUuid,
                deviceUuid,
                tenantUuid,
                resourceActions,
                conflictResolutionStateModels);
        }

        try
        {
            if (conflictResolutionStateModels.Count > 0)
            {
            await conflictStateRepository.CreateOrUpdateStateAsync(
            conflictResolutionStateModels,
            cancellationToken).ConfigureAwait(false);
            }            
        }
        catch (System.Exception ex)
        {
            logger.LogError(ex, "Error saving {@ConflictResolutionStateModels}",
                                        conflictResolutionStateModels);
        }
    }

    /// <summary>
    /// Every action is mapped with the device's user, device and tenant UUIDs before the action
    /// service processes them with the reprocess interval.
    /// </summary>
    private async Task<List<Entity.Action.ActionModel>> ProcessActionsAsync(DeviceStateEntity deviceState, List<ResourceAction> resourceActions, 
        double reprocessActionTimeInterval, CancellationToken cancellationToken)
    {
        var resultActions = MapResourceActionsToActionModels(deviceState, resourceActions);
        var actionRequest = new ActionRequest
        {
            DeviceState = deviceState,
            Actions = resultActions
        };
        return await actionService.ProcessActionsAsync(actionRequest, reprocessActionTimeInterval, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns the resources not in on-demand mode first and the on-demand ones second; null input
    /// gives two empty lists.
    /// </summary>
    private (IEnumerable<Resource>? resources, IEnumerable<Resource>? onDemandResources) FilterOnDemandResources(IEnumerable<Resource>? resources)
    {
        var resourcesToBeFiltered = new List<Resource>();
        var onDemandResources = new List<Resource>();
        if (resources != null)
        {
            foreach (var resource in resources)
            {
                if (resource.IsOnDemandDeploymentMode())
                {
                    onDemandResources.Add(resource);
                }
                else
                {
                    resourcesToBeFiltered.Add(resource);
                }
            }
        }
        
        return (resourcesToBeFiltered, onDemandResources);
    }

    /// <summary>
    /// Overrides of UNKNOWN type are logged and left out; null input gives an empty sequence.
    /// </summary>
    private IEnumerable<OverrideModel> GetKnownOverrides(IEnumerable<OverrideModel>? allOverrides)
    {
        var unknownOverrides = allOverrides?.Where(o => o.OverrideType == OverrideType.UNKNOWN);

        if (unknownOverrides != null && unknownOverrides.Any())
        {
            logger.LogInformation("Unknown overrides will be ignored from drift calculation {@UnknownOverrides}", unknownOverrides);
        }

        return allOverrides?.Where(o => o.OverrideType != OverrideType.UNKNOWN) ?? Enumerable.Empty<OverrideModel>();
    }

    /// <summary>
    /// Candidates are app REMOVE actions not already blocked and without a true "ByPassARPCheck"
    /// property. They are deduplicated into validation requests, and those the provider answers
    /// with NOT_ALLOWED become BLOCKED with the bulk protection reason. An unsuccessful result
    /// blocks nothing, and an exception is logged. In each case the same list is returned.
    /// </summary>
    private async Task<List<ResourceAction>> PopulateActionStatusAndReasonBasedOnResourceValidationAsync(List<ResourceAction> resourceActions, DeviceStateEntity deviceState)
    {
        try
        {
            //resolve app removal policy.
            var actionsToBeValidatedForRemovalProtection = resourceActions
                .Where(x =>
                {
                    return x.Status != ActionStatus.BLOCKED &&
                                x.Action == "REMOVE" &&
                                x.Type == ResourceType.APPS &&
                                !(x.Properties.TryGetValue("ByPassARPCheck", out var value) && bool.TryParse(value, out var isByPassARP) && isByPassARP);
                }).ToList();

            // Duplicates are removed only from the requests; every candidate action is still
            // matched against the responses.
            var deduplicatedRequests = FilterDuplicateResourceActionsAndReturnRequests(actionsToBeValidatedForRemovalProtection);

            var actionsToBeBlocked = new List<ResourceAction>();
            if (deduplicatedRequests.Count > 0)
            {
                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug(
                        "Actions to be validated for removal protection: {@Actions} for device:{DeviceUuid}",
                        actionsToBeValidatedForRemovalProtection.Select(a => new { a.ResourceUuid, a.ActionUuid }),
                        deviceState.Uuid);
                }

                // The provider is called only when at least one request was built.
                var validationResult = await resourceValidationProvider.ValidateResourceAsync(deviceState.Uuid, deviceState.TenantUuid, deduplicatedRequests).ConfigureAwait(false);

                if (validationResult.IsSuccess)
                {
                    var remediationResponse = validationResult.Value;
                    // Marking waits for the loop below, so on an exception nothing is marked
                    // BLOCKED.
                    actionsToBeBlocked = GetActionsToBeBlocked(remediationResponse, actionsToBeValidatedForRemovalProtection);

                    if (logger.IsEnabled(LogLevel.Debug))
                    {
                        logger.LogDebug("Actions blocked due to removal protection: {@ActionsToBeBlocked} for device: {DeviceUuid}",
                            actionsToBeBlocked.Select(a => new { a.ResourceUuid, a.ActionUuid }),
                            deviceState.Uuid);
                    }
                }
            }

            // Sets both status and reason, which later mapping copies into the ActionModel.
            foreach (var action in actionsToBeBlocked)
            {
                action.Status = ActionStatus.BLOCKED;
                action.StatusReason = ActionStatusReason.BulkActionProtection;
            }
        }
        catch (System.Exception exception)
        {
            logger.LogError(exception, "Resource validation logic failed for device: {DeviceUuid}", deviceState.Uuid);
        }
        return resourceActions;
    }

    /// <summary>
    /// Keeps one <see cref="ResourceValidationRequest"/> per logical resource before calling resource validation.
    /// Uses a stable key from resource UUID or, when UUID is empty, from alternate package identifiers and version
    /// so repeated actions for the same bundle are not sent to remediation multiple times.
    /// </summary>
    private List<ResourceValidationRequest> FilterDuplicateResourceActionsAndReturnRequests(List<ResourceAction> actionsToBeValidatedForRemovalProtection)
    {
        // UUID keys and package-version keys share one set of seen keys.
        var seenActionKeys = new HashSet<string>();
        var deduplicatedRequests = new List<ResourceValidationRequest>();

        foreach (var action in actionsToBeValidatedForRemovalProtection)
        {
            // Missing properties leave null, which the key text writes as empty; a missing version
            // gives a key like "pkg-".
            action.Properties.TryGetValue("package_identifier", out var packageIdentifier);
            action.Properties.TryGetValue("version", out var version);
            var actionKeyUsingUuid = $"{action.ResourceUuid}";
            var actionKeyUsingAlternateIdentifiers = $"{packageIdentifier}" + "-" +  $"{version}";
            // For example two actions with the same non-empty UUID yield one request; an action
            // with an empty UUID and no package identifier yields none.
            if (action.ResourceUuid != Guid.Empty && seenActionKeys.Add(actionKeyUsingUuid))
            {
                deduplicatedRequests.Add(new ResourceValidationRequest
                {
                    ResourceUuid = action.ResourceUuid,
                    ResourceType = action.Type.ToString(),
                    ResourceAlternateIdentifiers = new ResourceAlternateIdentifiers
                    {
                        ResourceIdentifier = packageIdentifier,
                        ResourceVersion = version
                    }
                });
            }
            else if (action.ResourceUuid == Guid.Empty && packageIdentifier != null && seenActionKeys.Add(actionKeyUsingAlternateIdentifiers)) {
                    deduplicatedRequests.Add(new ResourceValidationRequest
                {
                    ResourceUuid = action.ResourceUuid,
                    ResourceType = action.Type.ToString(),
                    ResourceAlternateIdentifiers = new ResourceAlternateIdentifiers
                    {
                        ResourceIdentifier = packageIdentifier,
                        ResourceVersion = version
                    }
                });
            }
        }

        return deduplicatedRequests;
    }

    /// <summary>
    /// Goes over all candidate actions, including duplicates whose requests were dropped, so every
    /// copy of a refused resource is blocked. An action matches a response by the same non-empty
    /// UUID, or by equal package identifier (ignoring case) and a version that VersionHelper.Equals
    /// accepts, and the response must say NOT_ALLOWED.
    /// </summary>
    private List<ResourceAction> GetActionsToBeBlocked(List<ResourceValidationResponse> resourceValidationResponses, List<ResourceAction> resourceActions)
    {
        var actionsToBeBlocked = new List<ResourceAction>();
        foreach (var action in resourceActions)
        {
            action.Properties.TryGetValue("package_identifier", out var packageIdentifier);
            action.Properties.TryGetValue("version", out var version);

            var blockedResponse = resourceValidationResponses.FirstOrDefault(res =>
                ((res.ResourceUuid == action.ResourceUuid && res.ResourceUuid != Guid.Empty) ||
                (res.ResourceAlternateIdentifiers != null &&
                    res.ResourceAlternateIdentifiers.ResourceIdentifier.Equals(packageIdentifier, StringComparison.OrdinalIgnoreCase) &&
                    VersionHelper.Equals(res.ResourceAlternateIdentifiers.ResourceVersion,
                        version,
                        false,
                        ResourceType.APPS))) &&
                res.Action == ResourceValidationAction.NOT_ALLOWED
            );

            if (blockedResponse != null)
            {
                actionsToBeBlocked.Add(action);
            }
        }

        return actionsToBeBlocked;
    }

    /// <summary>
    /// Only REMOVE actions (exact text) of the configured types that are not already blocked are
    /// marked; they stay in the list with RemoveActionBlocked. A type listed twice adds the same
    /// action twice, which just sets the same values again.
    /// </summary>
    private void PopulateActionStatusAndReasonBasedOnBlockResourceTypes(List<ResourceAction> resourceActionsFromDrift, List<ResourceType> blockRemoveActionResourceTypes)
    {
        var resourcesBlocked = new List<ResourceAction>();
        foreach (var resourceType in blockRemoveActionResourceTypes)
        {
            resourcesBlocked.AddRange(resourceActionsFromDrift.Where(x => x.Status != ActionStatus.BLOCKED &&
                                x.Action == "REMOVE" &&
                                x.Type == resourceType));
        }

        // Logged even when nothing matched, so the configured types are always visible at debug
        // level.
        if (logger.IsEnabled(LogLevel.Debug))
        {
            logger.LogDebug("Remove actions {@RemoveActions} were blocked for resource types {@ResourceTypes} because of appsettings configurations", resourcesBlocked.Select(a => new { a.ResourceUuid, a.ActionUuid }), blockRemoveActionResourceTypes);
        }

        resourcesBlocked.ForEach(x =>
        {
            x.Status = ActionStatus.BLOCKED;
            x.StatusReason = ActionStatusReason.RemoveActionBlocked;
        });
    }

    /// <summary>
    /// Builds one state model per non-REMOVE app action, except when the policy is EVM or, for a
    /// non-EVM policy, when the metadata source type is PURCHASED or PUBLIC. An EVM policy
    /// therefore skips the action entirely. Policy and metadata come from the action's JSON text.
    /// </summary>
    private void MapConflictResolutionStateFromResourceActions(
        Guid userUuid,
        Guid deviceUuid,
        Guid tenantUuid,
        IEnumerable<Entity.Action.ActionModel> resourceActions,
        List<ConflictResolutionStateModel> conflictResolutionStateModels)
    {
        var appActions = resourceActions.Where(a =>
                a.ResourceType == ResourceType.APPS &&
                !string.Equals(a.ActionType, "REMOVE", StringComparison.OrdinalIgnoreCase));

        foreach (var appAction in appActions)
        {
            // Blank policy text counts as no policy, which takes the non-EVM path.
            var policy = string.IsNullOrWhiteSpace(appAction.Policy)
                ? null
                : JsonConvert.DeserializeObject<ResourcePolicy>(appAction.Policy);

            // Blank metadata gives an empty dictionary, so the source-type check simply finds
            // nothing.
            var metadata = string.IsNullOrWhiteSpace(appAction.MetaData)
                ? new Dictionary<string, string>()
                : JsonConvert.DeserializeObject<Dictionary<string, string>>(appAction.MetaData);

            if (policy is null || !policy.IsEVM)
            {
                if (metadata.TryGetValue(
                        "application_source_type",
                        out string? applicationSourceType))
                {
                    if (applicationSourceType.Equals(ApplicationType.PURCHASED.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (applicationSourceType.Equals(ApplicationType.PUBLIC.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                }

                // Device, user and tenant are set after creation from the values passed in, not
                // from the action.
                var appState = ConflictResolutionStateModel.CreateFromAction(appAction);
                appState.UserUuid = userUuid;
                appState.DeviceUuid = deviceUuid;
                appState.TenantUuid = tenantUuid;
                conflictResolutionStateModels.Add(appState);
            }
        }
    }

    /// <summary>
    /// Changes the REMOVE actions in place into SIMULATED_REMOVE with INITIALIZED status, an
    /// Unknown reason and a single InitialOfflineHydration source, then publishes their create
    /// events. Nothing is sent to the action service here.
    /// </summary>
    private async Task PublishEventLogsForRemoveActionsAsync(DeviceStateEntity deviceState, List<ResourceAction> resourceActions, CancellationToken cancellationToken)
    {
        // Filter for REMOVE actions only
        var removeActions = resourceActions.Where(x => x.Action == "REMOVE").ToList();

        // reset action data to indicate dry run
        foreach (var action in removeActions)
        {
            action.Status = ActionStatus.INITIALIZED;
            action.Action = "SIMULATED_REMOVE";
            action.StatusReason = ActionStatusReason.Unknown;
            action.Sources = new List<Source> { new() { Type = "InitialOfflineHydration" } };
        }

        // Map to ActionModel and publish event logs
        var resultActions = MapResourceActionsToActionModels(deviceState, removeActions);
        // The device state is passed as a one-item list alongside the mapped models.
        await eventLogProvider.BuildAndPublishActionCreateEventAsync(resultActions, new List<DeviceStateEntity> { deviceState }, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Stamps each model with the device's identities and copies action, type, status and reason.
    /// Target defaults to an empty string and Version to null when the property is missing. The
    /// whole property dictionary is serialized as metadata, and the category comes from whether the
    /// action is a deployment policy action.
    /// </summary>
    private List<Entity.Action.ActionModel> MapResourceActionsToActionModels(DeviceStateEntity deviceState, List<ResourceAction> resourceActions)
    {
        Guid userUuid = deviceState.EnrollmentUserUuid;
        Guid deviceUuid = deviceState.Uuid;
        Guid tenantUuid = deviceState.TenantUuid;

        List<Entity.Action.ActionModel> resultActions = [];
        foreach (var resourceAction in resourceActions)
        {
            resourceAction.Properties.TryGetValue("source", out var workflowSourceType);
            var actionModel = new Entity.Action.ActionModel
            {
                UserUuid = userUuid,
                DeviceUuid = deviceUuid,
                TenantUuid = tenantUuid,
                ResourceUuid = resourceAction.ResourceUuid,
                ResourceType = resourceAction.Type,
                ActionType = resourceAction.Action,
                Source = workflowSourceType ?? string.Empty,
                // Fallback for workflow sub-resources which carry source type as a property instead of Sources collection.
                Sources = string.IsNullOrWhiteSpace(workflowSourceType)
                    ? string.Empty
                    : new List<Source> { new() { Type = workflowSourceType } }.ToJson(),
                Target = resourceAction.Properties.TryGetValue("target", out var target) ? target : string.Empty,
                Version = resourceAction.Properties.TryGetValue("version", out var version) ? version : null,
                Policy = resourceAction.Policy is not null ? JsonConvert.SerializeObject(resourceAction.Policy) : string.Empty,
                ActionCategory = resourceAction is ResourceDeploymentPolicyAction ? ActionCategory.RESOURCE_DEPLOYMENT_POLICY_ACTION : ActionCategory.RESOURCE_ACTION,
                MetaData = JsonConvert.SerializeObject(resourceAction.Properties),
                IsGeneratedByOnetimeOverride = resourceAction.Properties.TryGetValue(
                                                        "IsGeneratedByOnetimeOverride",
                                                        out var isGeneratedByOnetimeOverride) &&
                                                        bool.TryParse(isGeneratedByOnetimeOverride, out var isOneTimeAction) &&
                                                        isOneTimeAction,
                Status = resourceAction.Status,
                StatusReason = resourceAction.StatusReason,
                StatusReasonDescription = resourceAction.StatusReasonDescription
            };
                
            // The final Sources is the action's own sources serialized, plus one entry of the
            // "source" property's type when that property is present. For example sources [A] with
            // source "X" give [A, {Type:"X"}].
            if (string.IsNullOrEmpty(workflowSourceType))
            {
                actionModel.Sources = resourceAction.Sources.ToJson();
            }
            else
            {
                actionModel.Sources = resourceAction.Sources.AsEnumerable().Concat(new List<Source> { new() { Type = workflowSourceType } }).ToJson();
            }

            resultActions.Add(actionModel);
        }
            
        return resultActions;
    }

    /// <summary>
    /// Only workflow resources contribute, and a null SubResources counts as none.
    /// </summary>
    private IEnumerable<SubResource> GetWFSubResources(IEnumerable<Resource> resources)
    => resources
        .Where(res => res.Type == ResourceType.WORKFLOWS)
        .SelectMany(x => x.SubResources ?? []);

    /// <summary>
    /// Apple Vision devices use their own VPP delivery flag and all other devices use the general
    /// VPP integration flag. Either flag must be present and parse as true; a null dictionary gives
    /// false.
    /// </summary>
    private bool AllowPurchasedAppResourceActions(Dictionary<string, string> driftProperties, DeviceStateEntity deviceState)
    {
        if (deviceState.Type.Equals("APPLE_VISION", StringComparison.OrdinalIgnoreCase)) {
            return driftProperties != null && driftProperties.ContainsKey(Utilities.FeatureFlag.AppleVisionVPPApplicationDeliveryFeatureFlag.ToString()) &&
                bool.TryParse(driftProperties[Utilities.FeatureFlag.AppleVisionVPPApplicationDeliveryFeatureFlag.ToString()], out var isAppleVisionVPPEnabled) && isAppleVisionVPPEnabled;
        }
        return driftProperties != null && driftProperties.ContainsKey(Utilities.FeatureFlag.AppleDsmVppIntegrationFeatureFlag.ToString()) &&
               bool.TryParse(driftProperties[Utilities.FeatureFlag.AppleDsmVppIntegrationFeatureFlag.ToString()], out var isVppEnabled) && isVppEnabled;
    }
}
