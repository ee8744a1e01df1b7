/*
 * Serves IPC requests for the scheduler service by mapping each request type to work on injected
 * services. ProcessRequestHookAsync is the single entry point: per request type it awaits the
 * work, starts it in the background and answers at once, or returns a response built by another
 * handler. A manual sync command fans out to PerformSyncAsync, which runs the device, sensor,
 * workflow, sample and account refresh helpers at the same time under one timeout and then
 * publishes an overall status. Feature flags read through FeatureHelper choose between the
 * workflow and entitlement paths, and one helper can turn the DSM flag on, which changes later
 * syncs. Two semaphores serialize sensor syncs inside the process and telemetry credential
 * requests across processes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Encrypt;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Drive;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Business.Requests.HubSync;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using EvviNo.Hub.Win32Agent.Workflow;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Publishers;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using Newtonsoft.Json;
using EvviNo.Hub.Win32Agent.DSM.Entities;
using EvviNo.Hub.Win32Agent.DSM;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.Agent.Entity.Telemetry;
using EvviNo.Hub.Win32Agent.Reassignment;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.ProxyHelper;
using VELVEREN.Win32.Utilities.UserInterface;
using VELVEREN.Win32.Utilities.AdvancedRemoteManagement;
using VELVEREN.Win32.Unified.Hub.EnrollmentMode;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.WUA.DorriVel.Telemetry.Interfaces;
using VELVEREN.Win32.BaselineGPO.Interface;
using EvviNo.WUA.DeviceSensor.Business;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using EvviNo.WUA.DorriVel.BitsAdminProxy;
using EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting;
using VELVEREN.Win32.Utilities.EventManager;
using Core.Provider;
using Core.Model;
using SampleType = VELVEREN.Win32.Agent.Entity.SampleType;
using VELVEREN.Win32.Utilities.MonitorTPMStatus;

using EvviNo.WUA.DorriVel.SampleScheduler.Interfaces;
using VELVEREN.Win32.TaskScheduler.ActionQueue;
using VELVEREN.Win32.TaskScheduler.Workflow.Triggers;
using Core.Business;
using EvviNo.Hub.Win32Agent.AccountDetails;
using VELVEREN.Win32.Unified.GoogleEv;

namespace VELVEREN.Win32.TaskScheduler
{
    /// <summary>
    /// Adds the request types this service handles on top of the base handler. It also holds the
    /// reassignment, enrollment, UI and event services that only these request types use.
    /// </summary>
    public class SystemTasksHandler : SystemTasksHandlerBase<SystemTasksHandler>
    {
        /// <summary>
        /// Allows one ProcessSensorSyncAsync run at a time per instance, so overlapping SyncSensors
        /// requests queue instead of processing sensors in parallel.
        /// </summary>
        private readonly SemaphoreSlim sensorSyncSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Named Windows semaphore with count 1 in the session-local namespace. Because it is
        /// named, it is shared with any other process in the same session that opens the same name,
        /// so telemetry credential handling runs one request at a time across those processes, not
        /// only in this one.
        /// </summary>
        private static readonly Semaphore TelemetryCredentialsIpcHandlerMutex = new Semaphore(1, 1, @"Local\TelemetryCredentialsIpcHandlerMutex");
        /// <summary>
        /// Limit in milliseconds for a manual sync in PerformSyncAsync: 300000 ms is 5 minutes.
        /// Only members of this assembly can change it.
        /// </summary>
        public int HubSyncTimeout { get; internal set; } = 300000;
        private readonly IHandleEnrollmentMode enrollmentModeHandler;
        private readonly IInitializeUserInterface uiInitializationHandler;
        private readonly IThirdPartyRemoteManagementRegistrationHandler
            thirdPartyRemoteManagementRegistrationHandler;
        private readonly IThirdPartyRemoteManagementHelper thirdPartyRemoteManagementHelper;
        private readonly IHandleReassignment handleReassignment;
        private readonly IReassignmentResilienceHandler deviceReassignmentHandler;
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;
        private readonly IEventManager eventManager;
        private readonly IWorkflowEventPublisher workflowEventPublisher;

        /// <summary>
        /// Passes the dependencies shared with the base handler to the base constructor and keeps
        /// the ones used only by this class in readonly fields.
        /// </summary>
        public SystemTasksHandler(IWin32TaskScheduler taskScheduler,
            Utilities.Pipes.IPipeServer pipeServer,
            IServiceProvider serviceProvider,
            Unified.Helper.IUnifiedHelper unifiedHelper,
            Unified.Handlers.IUnifiedHandler unifiedHandler,
            IHelper helper,
            IIpcHelper ipcHelper,
            IProxyHelper proxyHelper,
            IFeatureHelper featureHelper,
            IHandleCommunicationSetting communicationSettingHandler,
            IAgentSettingBusiness agentSettingBusiness,
            IProvideHubServiceTenantInfo hubServiceTenantInfo,
            ITimerTask timerTask,
            IHandleEnrollmentMode enrollmentModeHandler,
            IInitializeUserInterface uiInitializationHandler,
            IHandleReassignment handleReassignment,
            IThirdPartyRemoteManagementRegistrationHandler thirdPartyRemoteManagementRegistrationHandler,
            IThirdPartyRemoteManagementHelper
                thirdPartyRemoteManagementHelper,
            IHandlePostEnrollmentUi handlePostEnrollmentUi,
            IEventManager eventManager,
            IWorkflowEventPublisher workflowEventPublisher,
            IReassignmentResilienceHandler deviceReassignmentHandler,
            ILogger<SystemTasksHandler> logger) : base(taskScheduler, pipeServer, serviceProvider, unifiedHelper,
            unifiedHandler, helper, ipcHelper, proxyHelper, featureHelper, communicationSettingHandler,
            agentSettingBusiness, hubServiceTenantInfo, timerTask, logger)
        {
            this.enrollmentModeHandler = enrollmentModeHandler;
            this.handleReassignment = handleReassignment;
            this.thirdPartyRemoteManagementRegistrationHandler = thirdPartyRemoteManagementRegistrationHandler;
            this.thirdPartyRemoteManagementHelper = thirdPartyRemoteManagementHelper;
            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
            this.eventManager = eventManager;
            this.workflowEventPublisher = workflowEventPublisher;
            this.deviceReassignmentHandler = deviceReassignmentHandler;
            this.uiInitializationHandler = uiInitializationHandler;
        }

        /// <summary>
        /// Returns an IpcResponse with "Success" for every handled type that breaks out of the
        /// switch, a handler-built response for the types that return early, and null for an
        /// unknown type or an unknown service command. Cases that use Forget or Task.Run answer
        /// "Success" before their work has finished, so that answer does not tell the caller
        /// whether the work succeeded.
        /// </summary>
        protected override async Task<IpcResponse> ProcessRequestHookAsync(IpcEntity inputEntity)
        {
            // Cleared only by the default branches, which makes the final return give null instead
            // of a success response.
            var executionSucceed = true;
            switch (inputEntity.IpcTypes)
            {
                case IpcTypes.UserSignIn:
                {
                    Logger.LogInformation("User has activated the prompt.");
                    // Both calls start without being awaited, so the reassignment attempt and the
                    // resilience attempts run at the same time while the caller already has its
                    // response.
                    InvokeReassignmentAsync().Forget();
                    deviceReassignmentHandler.StartReassignmentAttemptsAsync(Trigger.SystemStartup, CancellationSource.Token).Forget();
                    break;
                }
                case IpcTypes.Reassignment:
                {
                    // Convert.ToBoolean returns false for a null object, so a missing payload
                    // unsubscribes. A string payload must be "True" or "False" in any case,
                    // otherwise a FormatException goes to the caller.
                    if (Convert.ToBoolean(inputEntity.RequestObject))
                    {
                        Logger.LogInformation("Subscribing to Reassignment schedule.");
                        await handleReassignment.SubscribeReassignmentSchedulerAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        Logger.LogInformation("Unsubscribing to Reassignment Toast schedule.");
                        handleReassignment.UnsubscribeReassignmentToastScheduler();
                    }
                    break;
                }
                case IpcTypes.SyncOnUserReassignment:
                {
                    // Queues a sync job 10 seconds after the current local time, then awaits the
                    // reassignment attempts. The queued sync is therefore set up before the
                    // attempts start.
                    eventManager.InsertJobToEventManager(JobType.Sync, EventType.OnUserReassignment, DateTime.Now.AddSeconds(10));
                    await deviceReassignmentHandler.StartReassignmentAttemptsAsync(Trigger.ReassignmentSyncAndSample, CancellationSource.Token).ConfigureAwait(false);
                    break;
                }
                case IpcTypes.SyncGoogleEvResourceIds:
                {
                    SyncGoogleEvResourceIdsAsync().Forget();
                    break;
                }
                case IpcTypes.TelemetryCredentials:
                {
                    // With the flag off (its default is on), the credentials handler is called
                    // directly, with no cross-process lock and without reading the request, so the
                    // refresh token update option stays at the handler's default.
                    if (!FeatureHelper.GetFeatureKeyValue("UpdateRefreshTokenFeatureFlag", true))
                    {
                        return await ServiceProvider.GetService<ITelemetryCredentialsIpcHandler>()
                            .GetIpcResponseAsync(null).ConfigureAwait(false);
                    }

                    var isMutexAcquired = false;
                    try
                    {
                        // Waits on the named semaphore until it is free or the service
                        // cancellation token fires. If the wait throws, the catch below logs the
                        // error and the case falls through to the generic response.
                        isMutexAcquired = await TelemetryCredentialsIpcHandlerMutex.WaitOneAsync(CancellationSource.Token).ConfigureAwait(true);
                        if (isMutexAcquired)
                        {
                            ITelemetryCredentialsIpcHandler telemetry = ServiceProvider.GetService<ITelemetryCredentialsIpcHandler>();
                            bool updateRefreshToken = false;
                            if (inputEntity.RequestObject != null)
                            {
                                var requestStr = inputEntity.RequestObject.ToString();
                                Logger.LogDebug(
                                    "Telemetry Credentials Request Object is {requestStr}",
                                    requestStr
                                );
                                TelemetryCredentialsRequest tcRequest =
                                    JsonConvert.DeserializeObject<TelemetryCredentialsRequest>(requestStr);
                                // A payload that deserializes to null, or one without the field,
                                // leaves updateRefreshToken false. For example,
                                // {"UpdateRefreshToken":true} sets it to true.
                                updateRefreshToken = tcRequest?.UpdateRefreshToken ?? false;
                            }

                            return await telemetry.GetIpcResponseAsync(null, updateRefreshToken).ConfigureAwait(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, "Exception occurred in TelemetryCredentials request.");
                    }
                    finally
                    {
                        // Releases only after a successful acquire. Releasing a wait that was
                        // never acquired would increase the count of a semaphore whose maximum is
                        // 1.
                        if (isMutexAcquired)
                        {
                            TelemetryCredentialsIpcHandlerMutex.Release();
                        }
                    }
                    // Reached when the semaphore was not acquired or an exception was logged. The
                    // caller then gets a response built with true, not the credentials response.
                    return new IpcResponse(true);
                }
                case IpcTypes.StopDisabledServices:
                {
                    // The TPM status check runs in the background with the shared timer task. The
                    // response does not wait for it.
                    ServiceProvider.GetService<IMonitorTPMStatus>().CheckTPMStatusAsync(TimerTask).Forget();
                    break;
                }
                case IpcTypes.FetchEnrollmentMode:
                {
                    await FetchAndSaveEnrollmentModeAsync().ConfigureAwait(false);
                    break;
                }
                case IpcTypes.SyncEntitlementsOrWorkflows:
                {
                    // Runs the workflow or entitlement sync and then the sensor sync one after the
                    // other on a pool thread. The order matters because sensors are synced only
                    // after entitlements or workflows have finished.
                    Task.Run(async () =>
                    {
                        Logger.LogDebug("Performing sync after user reassignment.");
                        await SyncEntitlementsOrWorkflowsAsync(SyncSource.ManualSync).ConfigureAwait(false);
                        await SyncDeviceSensorAsync().ConfigureAwait(false);
                    }).Forget();

                    break;
                }
                case IpcTypes.UpdateAgentSettings:
                {
                    // RequestObject must hold the snapshot JSON. A JSON "null" deserializes to
                    // null and is skipped with a success response.
                    var snapshot = JsonConvert.DeserializeObject<VELVEREN.Win32.Utilities.AgentSettingsTracker.AgentSettingsSnapShot>(inputEntity.RequestObject.ToString());
                    if (snapshot != null)
                    {
                        await VELVEREN.Win32.Utilities.AgentSettingsTracker.AgentSettingChangedObserver.Instance
                            .ProcessAgentSettingChangedAsync(snapshot).ConfigureAwait(false);
                    }

                    break;
                }
                case IpcTypes.AddWorkflowSchedules:
                {
                    // The payload must be a GUID string. Guid.Parse throws on any other text, and
                    // the exception goes to the caller instead of becoming a null response.
                    await ServiceProvider.GetService<IWorkflowScheduleTriggerManager>()
                        .AddTriggersForWorkflowAsync(Guid.Parse(inputEntity.RequestObject.ToString()))
                        .ConfigureAwait(false);
                    break;
                }
                case IpcTypes.RemoveWorkflowSchedules:
                {
                    await ServiceProvider.GetService<IWorkflowScheduleTriggerManager>()
                        .RemoveTriggersForWorkflowAsync(Guid.Parse(inputEntity.RequestObject.ToString()))
                        .ConfigureAwait(false);
                    break;
                }
                case IpcTypes.SyncWorkflows:
                {
                    // Payload equal to the NetworkConnectionChange enum name selects that source.
                    // Any other text, including a null payload, selects WNSChannel. For example,
                    // "NetworkConnectionChange" gives NetworkConnectionChange and "x" gives
                    // WNSChannel.
                    var ipcSource = inputEntity.RequestObject?.ToString() == SyncSource
                            .NetworkConnectionChange.ToString()
                        ? SyncSource.NetworkConnectionChange
                        : SyncSource.WNSChannel;
                    // Entitlement sync runs in the background and does nothing unless the DSM flag
                    // is on (see SyncEntitlementsAsync).
                    Task.Run(() => SyncEntitlementsAsync(new SyncOptions { SyncSource = ipcSource })).Forget();
                    break;
                }
                case IpcTypes.TriggerDsmSync:
                {
                    TriggerSyncForDsmMigrationAsync().Forget();
                    break;
                }
                case IpcTypes.ServiceCommandReceivedV2:
                {
                    // The payload text picks the service command. Matching is exact and
                    // case-sensitive, so "syncnow" falls to default and produces a null response.
                    switch (inputEntity?.RequestObject?.ToString())
                    {
                        case "SyncNow":
                        {
                            // Started without awaiting. PerformSyncAsync can run up to
                            // HubSyncTimeout and publishes its own completion status.
                            PerformSyncAsync().Forget();
                            break;
                        }
                        case "BitlockerSubscribe":
                        {
                            // Subscribes to the encryption profile check first and then to the
                            // 24-hour check. Both are awaited, so an exception from either one
                            // goes to the caller.
                            await ServiceProvider.GetService<IEncryptHelper>()
                                .CheckIfBitlockerProfileExistsAndSubscribeAsync(TimerTask).ConfigureAwait(false);
                            await ServiceProvider.GetService<ISurkManager>()
                                .CheckAndSubscribeToSurkAsync(TimeSpan.FromHours(24))
                                .ConfigureAwait(false);
                            break;
                        }
                        case "BitlockerRecoveryRemoval":
                        {
                            await ServiceProvider.GetService<IEncryptHelper>()
                                .AddTimerEventToRemoveGracePeriodBitlockerProtectorAsync(TimerTask);
                            break;
                        }
                        case "BitlockerEnforce":
                        {
                            Logger.LogInformation(
                                "Running Bitlocker Local Enforcement from Real Time Enforcement Trigger.");
                            await ServiceProvider
                                .GetService<VELVEREN.Win32.NortaRia.LocalEnforcement.LocalEnforcementHandler>()
                                .RunLocalPolicyComplianceCheckAsync("com.lanvaren.winrt.encryption")
                                .ConfigureAwait(false);
                            break;
                        }
                        default:
                        {
                            executionSucceed = false;
                            break;
                        }
                    }

                    break;
                }
                case IpcTypes.SubscribeToAssistTask:
                {
                    // The response built by the remote management helper goes back to the caller
                    // as it is.
                    return await thirdPartyRemoteManagementHelper.GetAssistRegistrationInfoAsync().ConfigureAwait(false);
                }
                case IpcTypes.StartDataMigration:
                {
                    Logger.LogInformation("SystemTaskHandler:DM sync is initiating");
                    // Forces a check-in on a pool thread. The returned task is passed to Forget
                    // and is not observed here.
                    Task.Run(() => UnifiedHandler.ForceDmCheckInAsync()).Forget();
                    break;
                }

                case IpcTypes.StartReassignmentAttempts:
                {
                    Logger.LogDebug("Received {ipcType}. Triggering user checkout", IpcTypes.StartReassignmentAttempts);
                    deviceReassignmentHandler.StartReassignmentAttemptsAsync(Trigger.CheckoutUser, CancellationSource.Token).Forget();
                    break;
                }
                case IpcTypes.SyncSensors:
                {
                    Logger.LogInformation("SystemTaskHandler:Sensor sync is initiating");
                    // The payload is an optional semicolon-separated list of sensor IDs. It is
                    // parsed in ProcessSensorSyncAsync, which queues behind any sensor sync
                    // already running.
                    Task.Run(() => ProcessSensorSyncAsync(inputEntity.RequestObject?.ToString())).Forget();
                    break;
                }
                case IpcTypes.InitiateBusinessProcess:
                {
                    Logger.LogInformation("SystemTaskHandler:Resetting Business Threads after successful Reassignment.");
                    // Called synchronously, so the response is sent only after the
                    // reassignment-complete handling returns.
                    this.deviceReassignmentHandler.HandleReassignmentComplete();
                    break;
                }
                case IpcTypes.InstallHubWithAdminPrivilege:
                {
                    Logger.LogInformation("Installing hub with Admin Privieleges,got request from jalsaTro");
                    // Awaits the install and turns its boolean result into "Success" or "Failure".
                    // This response is returned directly and does not go through executionSucceed.
                    var result=await this.uiInitializationHandler.InstallHubUiWithAdminPrivilegesAsync(3).ConfigureAwait(false);

                    return new IpcResponse { Response = result ? "Success" : "Failure" };
                }
                case IpcTypes.BaselineSync:
                {
                    Logger.LogInformation("SystemTaskHandler: Baseline sync delegated from AWProcessCommands via IPC.");
                    // The try/catch sits inside the lambda, so exceptions from the baseline
                    // handlers are logged there and do not go unobserved on the forgotten task.
                    Task.Run(async () =>
                    {
                        try
                        {
                            await ServiceProvider.GetService<IBaselineClient>().ProcessHandlersAsync().ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex, "Exception processing baseline sync via IPC.");
                        }
                    }).Forget();
                    break;
                }
                default:
                    executionSucceed = false;
                    break;
            }

            // A null response marks the request as not handled, as opposed to a "Success"
            // response.
            return executionSucceed
                ? new IpcResponse { Response = "Success" }
                : null;
        }

        /// <summary>
        /// Starts every sync step at once, because each async call runs until its first await when
        /// it is added to the list. It then waits for the steps to finish or for HubSyncTimeout.
        /// Steps that exceed the timeout are not cancelled and keep running after the status is
        /// published. Most steps catch and log their own exceptions, so only a step that lets an
        /// exception out can fault the combined task.
        /// </summary>
        private async Task PerformSyncAsync()
        {
            try
            {
                // Everything logged by this sync, including inside the steps started here, shares
                // one correlation ID scope.
                using (Log.BeginCorrelationIdScope(Logger))
                {
                    Logger.LogDebug("Performing manual sync now.");

                    var taskList = new List<Task>();
                    taskList.Add(SyncDeviceAsync());

                    taskList.Add(SyncDeviceSensorAsync());

                    taskList.Add(SyncEntitlementsOrWorkflowsAsync(SyncSource.ManualSync));

                    taskList.Add(FetchAndSaveEnrollmentModeAsync());

                    taskList.Add(SendTimeWindowSampleAsync());

                    taskList.Add(SendBaselineSampleAsync());

                    taskList.Add(SendBitlockerToGoSampleOnAsync());

                    taskList.Add(ForceRefreshAccountDetailsAsync());

                    taskList.Add(SyncUnifiedAppListAsync());

                    taskList.Add(SendTargetedSystemUpdateSampleAsync());

                    var timeoutTask = Task.Delay(HubSyncTimeout);
                    var task = Task.WhenAll(taskList);

                    // WhenAny never throws here, so a faulted step does not reach the outer catch.
                    // The result is worked out from the state of the two tasks instead.
                    await Task.WhenAny(timeoutTask, task).ConfigureAwait(false);
                    {
                        // Timeout is checked first, so if the delay and the steps have both
                        // completed, the status is Failed. Example: the steps finish in 2 minutes,
                        // the timeout is false and the task is not faulted, so Successful is
                        // published. If the steps still run after 5 minutes, Failed is published.
                        if (timeoutTask.IsCompleted || task.IsFaulted)
                        {
                            // On a timeout without a fault, task.Exception is null and only the
                            // message is logged.
                            Logger.LogWarning(task.Exception, "Sending sync timed out or failed.");
                            await SendLastSyncStatusAsync(LastHubSyncStatus.Failed).ConfigureAwait(false);
                        }
                        else
                        {
                            Logger.LogInformation("Sending sync complete");
                            await SendLastSyncStatusAsync(LastHubSyncStatus.Successful).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Exception occurred in SyncNow");
            }
        }

        /// <summary>
        /// Has no try/catch, so a failure here faults the combined sync task and PerformSyncAsync
        /// reports Failed.
        /// </summary>
        private Task ForceRefreshAccountDetailsAsync()
        {
            return ServiceProvider.GetService<IAccountDetailsHelper>().ForceRefreshAccountDetailsAsync();
        }

        /// <summary>
        /// Resends the pending removable-drive sample only while the stored setting reads "false"
        /// in any case. The send result is stored with bool.ToString, so a failed send stores
        /// "False". That value still matches case-insensitively, so the next sync retries. A
        /// successful send stores "True" and stops the retries. A missing setting skips the step.
        /// </summary>
        private async Task SendBitlockerToGoSampleOnAsync()
        {
            IAgentSettingsProvider agentSettingsProvider =
                this.ServiceProvider.GetService<IAgentSettingsProvider>();
            AgentSettingModel bitlockerToGoSampleSetting =
                await agentSettingsProvider.GetSettingsAsync(
                    "BitlockerToGoEventSampleSent").ConfigureAwait(true);
            if (bitlockerToGoSampleSetting != null &&
                bitlockerToGoSampleSetting.Value.Equals(
                    "false", StringComparison.OrdinalIgnoreCase))
            {
                Logger.LogInformation(
                    "Sending Pending Bitlocker To Go Recovery key sample on sync.");
                RemovableDriveManager removableDriveManager =
                    this.ServiceProvider.GetService<RemovableDriveManager>();
                bool sampleSent = await removableDriveManager.SendAndValidateRemovableDriveSampleAsync()
                    .ConfigureAwait(true);
                Logger.LogInformation("Bitlocker To Go send sample status - {status}", sampleSent);
                bitlockerToGoSampleSetting.Value =
                    sampleSent.ToString();
                await agentSettingsProvider
                    .SaveAgentSettingAsync(bitlockerToGoSampleSetting)
                    .ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Syncs sensor metadata before the full sample for the same user context, so the sample
        /// uses the updated metadata. Failures are logged and not passed on.
        /// </summary>
        private async Task SyncDeviceSensorAsync()
        {
            try
            {
                Logger.LogInformation("Sensor sync performed manually.");
                var deviceSensorBusiness = ServiceProvider.GetService<IDeviceSensorFacade>();
                var sensorUserContextProvider = ServiceProvider.GetService<ISensorUserContextProvider>();
                var sensorContext = await sensorUserContextProvider.GetSensorUserContextAsync().ConfigureAwait(false);
                await deviceSensorBusiness.SyncSensorMetadataAsync(sensorContext.UserSid, sensorContext.DeviceContextOnly).ConfigureAwait(false);
                await deviceSensorBusiness.ProcessFullSensorSampleAsync(sensorContext.UserSid, sensorContext.DeviceContextOnly).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Error while syncing device sensors.");
            }
        }

        /// <summary>
        /// Sends the unified app list sample. Errors are logged so the rest of a manual sync
        /// continues.
        /// </summary>
        private async Task SyncUnifiedAppListAsync()
        {
            try
            {
                Logger.LogInformation("Unified app list sync performed manually.");
                var sampleSender = ServiceProvider.GetService<ISampleSenderV2>();
                await sampleSender.SendSampleAsync(SampleType.UnifiedAppList).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error while sending unified App list sample during manual sync.");
            }
        }

        /// <summary>
        /// Sends and reschedules the targeted system update sample only when that feature reports
        /// enabled. Otherwise the step does nothing.
        /// </summary>
        private async Task SendTargetedSystemUpdateSampleAsync()
        {
            try
            {
                var tsuUtility = ServiceProvider.GetService<VELVEREN.Win32.Utilities.TSU.ITargetedSystemUpdateUtility>();
                var isTSUEnabled = await tsuUtility.IsTargetedSystemUpdateEnabledAsync().ConfigureAwait(false);
                if (isTSUEnabled)
                {
                    await ServiceProvider.GetService<ISampleSchedulerBusiness>()
                        .SendAndSaveSampleScheduleAsync(SampleType.TargetedSystemUpdateSample)
                        .ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to Send Targeted System Update Sample during hub sync.");
            }
        }

        /// <summary>
        /// Runs one sensor sync at a time: a second request waits on sensorSyncSemaphore until the
        /// first releases it in finally, even if the first failed.
        /// </summary>
        private async Task ProcessSensorSyncAsync(string sensorUuids)
        {
            await sensorSyncSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // Logs "all" only when the payload is null. A whitespace payload is logged as it
                // is, although it also produces an empty ID list.
                Logger.LogInformation("Processing sensor sync for sensors: {SensorUuids}", sensorUuids ?? "all");
                
                // Null or whitespace gives an empty list. Otherwise the text is split on ';',
                // entries are trimmed and blanks dropped. For example, " a; ;b;" splits into " a",
                // " ", "b" (the trailing empty entry is removed), trims to "a", "", "b" and
                // filters to "a", "b".
                var sensorUuidList = string.IsNullOrWhiteSpace(sensorUuids)
                    ? Enumerable.Empty<string>()
                    : sensorUuids.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(uuid => uuid.Trim())
                        .Where(uuid => !string.IsNullOrEmpty(uuid));

                var deviceSensorFacade = ServiceProvider.GetService<IDeviceSensorFacade>();
                var sensorUserContextProvider = ServiceProvider.GetService<ISensorUserContextProvider>();
                var sensorContext = await sensorUserContextProvider.GetSensorUserContextAsync().ConfigureAwait(false);
                await deviceSensorFacade.ProcessSensorsByUuidAsync(
                    sensorUuidList, 
                    sensorContext.UserSid, 
                    sensorContext.DeviceContextOnly).ConfigureAwait(false);
                
                Logger.LogInformation("Successfully completed sensor sync processing for sensors: {SensorUuids}", sensorUuids ?? "all");
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Error while processing sensor sync.");
            }
            finally
            {
                sensorSyncSemaphore.Release();
            }
        }

        /// <summary>
        /// Same sequence as the SyncEntitlementsOrWorkflows request, but tagged with the
        /// post-reassignment source. Sensors are synced only after the workflow or entitlement sync
        /// has finished.
        /// </summary>
        private async Task TriggerSyncForDsmMigrationAsync()
        {
            Logger.LogDebug("Performing sync after user reassignment.");
            await SyncEntitlementsOrWorkflowsAsync(SyncSource.PostUserReassignment).ConfigureAwait(false);
            await SyncDeviceSensorAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Uses forceSync false. The IPC request, and device sync in storage-save behaviour, both
        /// go through here.
        /// </summary>
        private Task SyncGoogleEvResourceIdsAsync()
        {
            return ServiceProvider.GetService<IHandleGoogleEvIntegration>().SyncGoogleEvResourceIdsAsync(forceSync: false);
        }

        /// <summary>
        /// Invokes Reassignment Step
        /// </summary>
        /// <returns></returns>
        private async Task InvokeReassignmentAsync()
        {
            bool upgradeStopped = false;
            try
            {
                // Short-circuit: when the staging mode is not ShellWithCache, the user check is
                // not called and the attempt is skipped. Reassignment runs only for ShellWithCache
                // staging with no identified enrollment user.
                var isEnrollmentUserIdentified = (await UnifiedHelper.GetStagingModeAsync().ConfigureAwait(false)
                                                  != EnrollmentStagingMode.ShellWithCache ||
                                                  await UnifiedHelper.IsEnrollmentUserIdentifiedAsync()
                                                      .ConfigureAwait(false));
                if (isEnrollmentUserIdentified)
                {
                    Logger.LogInformation("Skipping Reassignment attempt.");
                    return;
                }

                Logger.LogInformation("Invoking Reassignment");
                var reassignment = ServiceProvider.GetService<IHandleReassignment>();
                // Marks the attempt as coming from the toast notification before the reassignment
                // call reads the helper state.
                reassignment.ReassignmentHelper.IsAttemptFromToastNotification = true;

                // Handles failure of reassignment in background upgrade flowpath
                upgradeStopped = TaskScheduler.ContinueUpgradeEvent.Reset();
                if (upgradeStopped)
                {
                    Logger.LogInformation("Blocking Upgrade thread");
                }

                var res = await reassignment
                    .ReassignDeviceToCurrentUserAsync()
                    .ConfigureAwait(false);
                Logger.LogInformation("Reassignment Status :{result} ", res);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "failed while invoking reassignment");
            }
            finally
            {
                // Handles failure of reassignment in background upgrade flowpath
                if (upgradeStopped)
                {
                    Logger.LogInformation("Setting event to continue upgrade");
                    // Runs in finally, so the upgrade is let through again whether reassignment
                    // succeeded, returned a failure or threw.
                    TaskScheduler.ContinueUpgradeEvent.Set();
                }
            }
        }

        /// <summary>
        /// Runs the device steps in order inside one try. An exception at any awaited step skips
        /// all later steps, including the check-in and the queued jobs. Remote management
        /// registration is started without waiting and is not covered by this catch.
        /// </summary>
        private async Task SyncDeviceAsync()
        {
            try
            {
                Logger.LogInformation("Device Sync performed manually.");
                await ProxyHelper.RefreshRegistryProxyAsync("").ConfigureAwait(false);
                await this.ServiceProvider.GetService<IConfigureBitsProxy>().ConfigureBitsProxyAsync()
                    .ConfigureAwait(false);
                this.thirdPartyRemoteManagementRegistrationHandler.ProcessRegistrationAsync(false, TaskScheduler.Cancellation).Forget();
                await
                    this.ServiceProvider.GetService<ISampleSchedulerBusiness>()
                        .SendAndSaveSampleScheduleAsync(
                            this.UnifiedHandler.GetDefaultSampleType()).ConfigureAwait(false);
                Helper.StartProcessHidden(Helper.GetCommandProcesserPath());
                await this.UnifiedHandler.ForceDmCheckInAsync().ConfigureAwait(false);
                // Queued jobs run only after the forced check-in has completed.
                ServiceProvider.GetService<IQueueActionHelper>().ExecuteQueuedJobs();
                // The extra resource ID sync happens only when the agent behaviour is StorageSave.
                if (await UnifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false) ==
                    AgentBehaviourType.StorageSave)
                {
                    await SyncGoogleEvResourceIdsAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Error while syncing device");
            }
        }

        /// <summary>
        /// Does nothing unless the WORKFLOW or DSM flag is on (both default to off). With DSM on,
        /// entitlements are synced. With only WORKFLOW on, workflows are synced, and a
        /// FeatureDisabled failure turns the DSM flag on and syncs entitlements instead, so later
        /// calls go straight to the entitlement path. In every path that gets this far, blocked and
        /// failed workflows are synced last.
        /// </summary>
        private async Task SyncEntitlementsOrWorkflowsAsync(SyncSource syncSource)
        {
            try
            {
                var isWorkflowFeatureEnabled = FeatureHelper.GetFeatureKeyValue("WORKFLOW", false);
                var isDsmFeatureEnabled = FeatureHelper.GetFeatureKeyValue("DSM", false);
                if (isWorkflowFeatureEnabled || isDsmFeatureEnabled)
                {
                    // Its own errors are caught inside, so a failed sample does not stop the sync
                    // that follows.
                    await SendWorkflowSampleAsync().ConfigureAwait(true);
                    var deviceSettingsProvider = ServiceProvider.GetService<IDeviceSettingsProvider>();
                    var syncEntitlements = ServiceProvider.GetService<IEntitlementSynchronizer>();
                    var workflowDeviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
                    if (!isDsmFeatureEnabled)
                    {
                        var syncWorkflow = ServiceProvider.GetService<ISyncWorkflow>();
                        Logger.LogDebug("Syncing workflows from system task handler");
                        Result<Resources> result = await syncWorkflow.SyncWorkflowAsync(workflowDeviceSettings).ConfigureAwait(false);
                        if (result.IsFailure && result.ErrorInfo.ErrorCode == ResultErrorCode.FeatureDisabled)
                        {
                            // Persists the switch to DSM before syncing entitlements. Because of
                            // this, SyncEntitlementsAsync and later calls here see DSM as enabled.
                            FeatureHelper.SetFeatureKeyValue("DSM", true);
                            await syncEntitlements.SyncEntitlementAsync(new SyncOptions { SyncSource = syncSource }).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        await syncEntitlements.SyncEntitlementAsync(new SyncOptions { SyncSource = syncSource }).ConfigureAwait(false);
                    }
                    Logger.LogDebug("Syncing blocked and failed workflows from system task handler");
                    await SyncBlockedAndFailedWorkflowsAsync(workflowDeviceSettings).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to Sync Workflow");
                // Any exception that escapes the steps above publishes a workflow error event
                // after logging. An exception thrown by this publish leaves the method.
                await workflowEventPublisher.PublishWorkflowErrorEventAsync().ConfigureAwait(false);
            }
        }


        /// <summary>
        /// Sends and reschedules the workflow sample. Errors are logged so that workflow sync can
        /// go on.
        /// </summary>
        private async Task SendWorkflowSampleAsync()
        {
            try
            {
                await this.ServiceProvider.GetService<ISampleSchedulerBusiness>()
                    .SendAndSaveSampleScheduleAsync(SampleType.WorkFlowSample)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to Send Workflow Sample");
            }
        }

        /// <summary>
        /// Sends and reschedules the time window sample as one step of a manual sync. Errors are
        /// logged only.
        /// </summary>
        private async Task SendTimeWindowSampleAsync()
        {
            try
            {
                await this.ServiceProvider.GetService<ISampleSchedulerBusiness>()
                    .SendAndSaveSampleScheduleAsync(SampleType.TimeWindow)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to Send time window Sample of type - TimeWindowSample");
            }
        }

        /// <summary>
        /// Chooses the path from the baseline helper's answer: if baselines can be applied with no
        /// user session, samples are reported directly with the sync-flow source. Otherwise the
        /// baseline sample goes through the sample scheduler.
        /// </summary>
        private async Task SendBaselineSampleAsync()
        {
            try
            {
                bool canApplyBaselineWithNoUserSession = await ServiceProvider.GetService<IBaselineHelper>().CanApplyBaselinesWithNoUserSessionAsync().ConfigureAwait(true);
                if (canApplyBaselineWithNoUserSession)
                {
                    await ServiceProvider.GetService<IBaselineSampleV2Reporter>()
                       .SendBaselineSamples(EvviNo.Hub.Common.Constants.BaselineSampleSource.SyncFlow.ToString()).ConfigureAwait(true);
                }
                else
                {
                    await ServiceProvider.GetService<ISampleSchedulerBusiness>()
                    .SendAndSaveSampleScheduleAsync(SampleType.BaselineSample).ConfigureAwait(true);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to Send Baseline Sample");
            }
        }

        /// <summary>
        /// Blocked workflows are synced before failed ones, both with the same device settings.
        /// Both executors are resolved by name, and since they share one try, an exception in the
        /// blocked sync skips the failed sync.
        /// </summary>
        private async Task SyncBlockedAndFailedWorkflowsAsync(DeviceSettings workflowDeviceSettings)
        {
            try
            {
                var blockedWorkflow = ServiceProvider.GetService<ISyncWorkflow>("IBlockedWorkflowExecutor");
                await blockedWorkflow.SyncWorkflowAsync(workflowDeviceSettings).ConfigureAwait(false);
                var failedWorkflow = ServiceProvider.GetService<ISyncWorkflow>("IFailedWorkflowExecutor");
                await failedWorkflow.SyncWorkflowAsync(workflowDeviceSettings).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to Sync Blocked and Failed Workflows");
            }
        }

        /// <summary>
        /// Runs only when the DSM flag is on, so with the flag off the SyncWorkflows request
        /// succeeds without doing anything.
        /// </summary>
        private async Task SyncEntitlementsAsync(SyncOptions syncOptions)
        {
            try
            {
                var isDsmFeatureEnabled = FeatureHelper.GetFeatureKeyValue("DSM", false);
                if (isDsmFeatureEnabled)
                {
                    await ServiceProvider.GetService<IEntitlementSynchronizer>().SyncEntitlementAsync(syncOptions).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to Sync Entitlements");
            }
        }

        /// <summary>
        /// Fetch Enrollment Mode and store it in Hub client
        /// </summary>
        /// <returns>Awaitable task</returns>
        private async Task FetchAndSaveEnrollmentModeAsync()
        {
            try
            {
                // Refreshes the enrollment configuration through the enrollment mode handler.
                // Errors are logged and not passed on, so the FetchEnrollmentMode request still
                // answers "Success".
                await enrollmentModeHandler.RefreshVidmConfigurationAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to Save Hub Enrollment Mode");
            }
        }

        /// <summary>
        /// Publishes the status under a fixed event name, using the enum member name as the value:
        /// LastHubSyncStatus.Failed is sent as "Failed". A publish failure is logged only and does
        /// not change the sync result.
        /// </summary>
        private async Task SendLastSyncStatusAsync(LastHubSyncStatus lastHubSyncStatus)
        {
            try
            {
                await this.handlePostEnrollmentUi.PublishEventAsync("Evteto.Hub.Sync", Enum.GetName(lastHubSyncStatus.GetType(), lastHubSyncStatus)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Failed to set last sync status");
            }
        }
    }
}
