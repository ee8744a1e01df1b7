using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionMetadata;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Interfaces.DeviceState;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Business;
using Core.Provider;
using Core.Provider.Onboarding;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Business.Utilities;
using EvviNo.Hub.Win32Agent.DSM.ActionStore;

namespace EvviNo.Hub.Win32Agent.DSM
{
    /// <summary>
    /// Executes DSM sync operations.
    /// </summary>
    public class SyncExecutor : ISyncExecutor
    {
        private const string Target = "target";
        private const string ContextKey = "context";
        private const string UserContextValue = "User";

        private readonly ILogger<SyncExecutor> logger;
        private readonly IDeviceStateProvider deviceStateProvider;
        private readonly IDifferentialCalculator differentialCalculator;
        private readonly ICleanActionStore cleanActionStore;
        private readonly IActionOrchestrator actionOrchestrator;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IEntitlementsPreparer resourcesResponsePreparer;
        private readonly IRegistryManager registryManager;
        private readonly IDsmLastSyncHandler dsmLastSyncHandler;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IOnboardingDetailProvider onboardingDetailsProvider;
        private readonly IOfflineDomainJoinBlobGenerator offlineDomainJoinBlobGenerator;
        private readonly IWorkflowPauseExecutor workflowPauseExecutor;
        private readonly IWorkflowResumeExecutor workflowResumeExecutor;
        private readonly IBaselineClient baselineClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncExecutor" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="deviceStateProvider">The device state provider.</param>
        /// <param name="cleanActionStore">The clean action store.</param>
        /// <param name="differentialCalculator">The differential calculator.</param>
        /// <param name="actionOrchestrator">The action orchestrator.</param>
        /// <param name="unifiedHandler">The unified handler.</param>
        /// <param name="resourcesResponsePreparer">The resources response preparer.</param>
        /// <param name="registryManager">The registry manager.</param>
        /// <param name="dsmLastSyncHandler">The DSM last sync handler.</param>
        /// <param name="agentSettingsProvider">The agent settings provider.</param>
        /// <param name="onboardingDetailsProvider">The onboarding details provider.</param>
        /// <param name="offlineDomainJoinBlobGenerator">The offline domain join blob generator.</param>
        /// <param name="workflowPauseExecutor">The workflow pause executor.</param>
        /// <param name="workflowResumeExecutor">The workflow resume executor.</param>
        /// <param name="baselineClient">Baseline GPO client</param>
        public SyncExecutor(
            ILogger<SyncExecutor> logger,
            IDeviceStateProvider deviceStateProvider,
            ICleanActionStore cleanActionStore,
            IDifferentialCalculator differentialCalculator,
            IActionOrchestrator actionOrchestrator,
            IUnifiedHandler unifiedHandler,
            IEntitlementsPreparer resourcesResponsePreparer,
            IRegistryManager registryManager,
            IDsmLastSyncHandler dsmLastSyncHandler,
            IAgentSettingsProvider agentSettingsProvider,
            IOnboardingDetailProvider onboardingDetailsProvider,
            IOfflineDomainJoinBlobGenerator offlineDomainJoinBlobGenerator,
            IBaselineClient baselineClient,
            IWorkflowPauseExecutor workflowPauseExecutor,
            IWorkflowResumeExecutor workflowResumeExecutor
        )
        {
            this.logger = logger;
            this.deviceStateProvider = deviceStateProvider;
            this.cleanActionStore = cleanActionStore;
            this.differentialCalculator = differentialCalculator;
            this.actionOrchestrator = actionOrchestrator;
            this.unifiedHandler = unifiedHandler;
            this.resourcesResponsePreparer = resourcesResponsePreparer;
            this.registryManager = registryManager;
            this.dsmLastSyncHandler = dsmLastSyncHandler;
            this.agentSettingsProvider = agentSettingsProvider;
            this.onboardingDetailsProvider = onboardingDetailsProvider;
            this.offlineDomainJoinBlobGenerator = offlineDomainJoinBlobGenerator;
            this.workflowPauseExecutor = workflowPauseExecutor;
            this.workflowResumeExecutor = workflowResumeExecutor;
            this.baselineClient = baselineClient;
        }

        /// <inheritdoc />
        public virtual async Task<ResourcesResponse?> ExecuteAsync(ResourcesResponse entitlements, DeviceSettings deviceSettings, bool isTriggeredByReassignment)
        {
            try
            {
                logger.LogDebug("Starting sync execution");

                Guid deviceUuid = Guid.Parse(deviceSettings.DeviceId);
                Guid userUuid = Guid.Parse(deviceSettings.UserUuid);
                string target = string.Empty;

                // Resources are prepared before the DSM sync and before drift calculation. This ensures special workflows are handled appropriately.
                (ResourcesResponse preparedResponse, DeviceContext deviceContext) = await resourcesResponsePreparer
                    .PrepareForSyncOperationAsync(entitlements,
                        deviceUuid,
                        userUuid)
                    .ConfigureAwait(false);

                // Pause / Resume all the paused/resumed workflows
                await PauseAndResumeWorkflowsAsync(entitlements.Resources, deviceUuid, userUuid).ConfigureAwait(false);

                // Collecting device state from all device state providers
                var states = new List<string> { "application", "workflow", "profile", "time_window", "software_update", "system_information", "baseline" };
                var deviceState = await deviceStateProvider.GetManyDevicesAsync(new List<Guid> { deviceUuid }, deviceContext, states.ToArray()).ConfigureAwait(false);

                // Deserializing device state json created by Device Providers into C# object
                var deviceStateEntity = JsonConvert.DeserializeObject<DeviceStateEntity>(deviceState.ToString(), new JsonSerializerSettings
                {
                    ContractResolver = new DeviceStateContractResolver()
                });

                entitlements!.ActionDefinition = ActionDefinition.Instance;
                if (entitlements.OverridesV2 is not null && entitlements.OverridesV2.Any())
                {
                    deviceStateEntity!.CustomerUuid = entitlements.OverridesV2.First().CustomerUuid;
                }

                logger.LogDebug("The device state for {Context} is {@DeviceState}", deviceContext, deviceStateEntity);

                await cleanActionStore.CleanAsync(deviceSettings, deviceStateEntity).ConfigureAwait(false);

                Dictionary<string, string>? driftProperties = null;

                // check if feature flag for personal onboarding device is enabled set additional properties for drift calculation
                if (await agentSettingsProvider.IsServerFeatureEnabledAsync("WindowsOnboardingEntitlementsInWorkflowsFeatureFlag").ConfigureAwait(false))
                {
                    driftProperties = new Dictionary<string, string>() { { "WindowsOnboardingEntitlementsInWorkflowsFeatureFlag", bool.TrueString } };
                }
                else
                {
                    // Fix for when onboarding is run in the past
                    SetOnboardingStatusAsNotApplicable();
                }

                logger.LogDebug("Additional properties that are passed to drift calculation: {@DriftProperties}", driftProperties);

                var drifts = await differentialCalculator
                              .CalculateDriftAsync(entitlements!,
                                                   deviceStateEntity!,
                                                   4 * 60 * 60,
                                                   entitlements!.BlockRemoveActionResourceTypes,
                                                   CancellationToken.None,
                                                   driftProperties: driftProperties)
                              .ConfigureAwait(false);

                List<ResourceAction>? resourceActions = drifts.Item1?.ToList();

                logger.LogDebug("Actions on resources based on drift calculator is: {@ResourceActions}.", resourceActions);

                // Filter out user-context apps/profiles when in DeviceContext
                FilterResourceActionsBasedOnContext(resourceActions, deviceContext);

                List<DesiredResource>? desiredResources = drifts.Item2?.ToList();

                logger.LogDebug("Desired Resources from DSM is: {@DesiredResources}.", desiredResources);

                // Before executing actions, We will try generating offline domain join blob for a domain join if present.
                // This will be utilized when the device boots up after the domain join task is completed.
                DesiredResource? resource = desiredResources?.FirstOrDefault(resource =>
                    resource.Type == ResourceType.DOMAIN_JOIN_CONFIG &&
                    resource.ActionExecutionPolicy == ActionExecutionPolicy.EXECUTE_NOW);

                if (resource is not null)
                {
                    using (Log.BeginLogFileScope(logger, "DomainJoin"))
                    {
                        await offlineDomainJoinBlobGenerator.GenerateOfflineDomainJoinBlobAsync(resource).ConfigureAwait(false);
                    }
                }

                var baselineResources = desiredResources?.Where(resource => resource.Type == ResourceType.BASELINE).ToList();

                if (baselineResources != null)
                {
                    await baselineClient.ProcessBaselinesIfDeliveredViaDsmAsync(baselineResources, deviceStateEntity!, isTriggeredByReassignment).ConfigureAwait(false);
                }

                // if resource actions are available, it means that we need to trigger workflow.
                if (resourceActions is not null && resourceActions.Any())
                {
                    // Mark whether mdm-only mode is active for this cycle
                    entitlements.MetaData = entitlements.MetaData ?? new Dictionary<string, string>();
                    entitlements.MetaData["LoadedOnlyDeviceContext"] = (deviceContext == DeviceContext.DeviceOnly).ToString();

                    await actionOrchestrator.ExecuteAsync(entitlements,
                                   resourceActions.Where(r => r is not null),
                                   desiredResources!,
                                   deviceUuid,
                                   userUuid,
                                   Constants.TenantUuid,
                                   CancellationToken.None)
                               .ConfigureAwait(false);

                    // MDM sync for DeviceExtensionUtil application (email/hub/wifi)
                    if (resourceActions.Any(r => r.Properties?.TryGetValue(Target, out target) == true && target.EqualsIgnoreCase("com.lanvaren.winrtdm")))
                    {
                        logger.LogDebug("Initiating OMA DM sync on the device.");
                        await unifiedHandler.ForceDmCheckInAsync().ConfigureAwait(false);
                    }
                }

                // Update last sync time
                UpdateDsmLastSyncTime();

                return entitlements;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to sync Entitlements");
                return null;
            }
        }

        /// <summary>
        /// Determines whether the profile or application has explicit user-context from the provided resource properties.
        /// </summary>
        /// <param name="resourceType">Resource type (profile/application).</param>
        /// <param name="properties">Action properties containing the context hint.</param>
        /// <returns>True when the resource is explicitly marked for user context.</returns>
        private static bool IsExplicitUserContextAppOrProfile(ResourceType resourceType, IDictionary<string, string>? properties)
        {
            switch (resourceType)
            {
                case ResourceType.APPS:
                case ResourceType.PROFILES:
                    return properties is not null &&
                           properties.TryGetValue(ContextKey, out var propVal) &&
                           propVal.Equals(UserContextValue, StringComparison.OrdinalIgnoreCase);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Removes profile/application actions that belong to user context when the current context is <see cref="DeviceContext.Device"/>.
        /// </summary>
        /// <param name="resourceActions">Resource actions produced from the drift calculation.</param>
        /// <param name="deviceContext">Current DSM sync device context.</param>
        private void FilterResourceActionsBasedOnContext(List<ResourceAction>? resourceActions, DeviceContext deviceContext)
        {
            if (resourceActions is null || deviceContext != DeviceContext.DeviceOnly)
            {
                return;
            }

            int removedCount = resourceActions.RemoveAll(x => IsExplicitUserContextAppOrProfile(x.Type, x.Properties));
            if (removedCount > 0)
            {
                logger.LogDebug(
                    "Filtered {RemovedCount} user-context resource actions using sync device context {DeviceContext}. Remaining actions: {@ResourceActions}.",
                    removedCount,
                    deviceContext,
                    resourceActions);
            }
        }

        private void SetOnboardingStatusAsNotApplicable()
        {
            // Replicable Scenario: Install a Windows Agent Version 23.1.3
            // After Personal Onboarding is complete, 
            // Set Feature Flag "WindowsOnboardingEntitlementsInWorkflowsFeatureFlag" as disabled.
            // Remove the Windows agent and install a lower version where the feature flag in client side would have been removed (for e.g 23.3.1.0)
            // Ensure whether the onboarding status is completed for which you need to proceed with next scenario.
            // Now Enroll the device and in DSM sync, status will be set as NOT_STARTED since the feature flag
            // WindowsOnboardingEntitlementsInWorkflowsFeatureFlag is off.

            // Fix to set the status as NOT_APPLICABLE rather only in below scenario.
            // If the status is set as NOT_APPLICABLE for other cases, undesired behaviour will occur
            var onboardingDetail = onboardingDetailsProvider.GetOnboardingDetail() ?? new OnboardingDetail();

            if (onboardingDetail.Status == OnboardingStatus.NOT_STARTED || onboardingDetail.Status == OnboardingStatus.FAILED)
            {
                var onboarding = new OnboardingDetail()
                {
                    Status = OnboardingStatus.NOT_APPLICABLE,
                    Resources = onboardingDetail.Resources,
                    StartedAt = onboardingDetail.StartedAt == DateTimeOffset.MinValue
                                    ? DateTimeOffset.UtcNow
                                    : onboardingDetail.StartedAt,
                    UpdatedAt = DateTimeOffset.UtcNow
                };

                onboardingDetailsProvider.SetOnboardingDetail(onboarding);

                logger.LogDebug("Setting Onboarding status to NOT_APPLICABLE because the onboarding feature is not enabled and current status is {@Status}.", onboardingDetail.Status);
            }
        }

        /// <summary>
        ///     Updates the last sync time of the DSM.
        /// </summary>
        private void UpdateDsmLastSyncTime()
        {
            try
            {
                var baseKey = registryManager.OpenBaseKey();
                var registryKeyDsm = registryManager.OpenSubKey(baseKey, "SOFTWARE\\LANVAREN\\DSM", true) ?? registryManager.CreateSubKey(baseKey, "SOFTWARE\\LANVAREN\\DSM");
                var currentUtc = DateTime.UtcNow;
                registryManager.SetValue(registryKeyDsm, "LastSyncTime", currentUtc.ToString("o", CultureInfo.InvariantCulture));

                // Update the last sync time in the DSM last sync handler
                dsmLastSyncHandler.HandleDsmLastSync(currentUtc);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to update last sync time of DSM.");
            }
        }

        private async Task PauseAndResumeWorkflowsAsync(IReadOnlyCollection<Resource>? resources, Guid deviceUuid, Guid userUuid)
        {
            if (resources is null || !resources.Any())
            {
                logger.LogDebug("No resources provided for pause/resume workflow operation.");
                return;
            }

            try
            {
                // Pause the paused workflows
                var pausedResourceActions = resources.Where(r => r.Type == ResourceType.WORKFLOWS && r.AssignmentStatus == AssignmentStatus.Paused);
                if (pausedResourceActions.Any())
                {
                    var resourceActions = pausedResourceActions.Select(p => new ResourceAction(string.Empty) { ResourceUuid = p.Uuid, Type = ResourceType.WORKFLOWS }).ToList();
                    await workflowPauseExecutor.ExecuteAsync(resourceActions, deviceUuid, userUuid, new Dictionary<string, string>()).ConfigureAwait(false);
                }

                // Resume the resumed workflows
                var resumedResourceActions = resources.Where(r => r.Type == ResourceType.WORKFLOWS && r.AssignmentStatus == AssignmentStatus.Published);
                if (resumedResourceActions.Any())
                {
                    var resourceActions = resumedResourceActions.Select(p => new ResourceAction(string.Empty) { ResourceUuid = p.Uuid, Type = ResourceType.WORKFLOWS }).ToList();
                    await workflowResumeExecutor.ExecuteAsync(resourceActions, deviceUuid, userUuid, new Dictionary<string, string>()).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to pause and/or resume workflows for uuids: {WorkflowUuids}", string.Join(",", resources.Select(x => x.Uuid)));
            }
        }
    }
}
