/*
 * Connects a hub client to the Win32 agent. On startup it subscribes a set of named hub events and
 * cache data-change feeds, and routes each one either to a handler from the hub message handler
 * factory or to a dedicated method here. App status changes can trigger upload of a
 * gzip-compressed last deployment log. They are also turned into device event logs that are saved
 * locally under a shared lock, then published, and deleted from the store only after a successful
 * publish. Deployment operations go to the alert coordinator and the deployment handler unless the
 * stage-based flow is enabled, in which case their subscription is removed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using VELVEREN.Win32.Agent.Entity.DeviceLogsSample;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceEventPublisher;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.DeviceManagementResources.DeviceLogs;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.HubApi.TargetedUpdates;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations;
using EvviNo.Hub.Win32Agent.Business.Events.DownloadProgress;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;
using EvviNo.Hub.Win32Agent.Business.Utilities;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Client
{
    /// <summary>
    /// Serves as both the agent interface and a client plugin. Client stays null until OnStartup
    /// runs, and HandleDeploymentOperation depends on it being set so that it can unregister its
    /// own subscription.
    /// </summary>
    public class Win32AgentPlugin : IWin32Agent, IClientPlugin
    {
        /// <summary>
        /// The download progress handler to be used to handle app download progress
        /// </summary>
        private readonly IDownloadProgressHandler downloadProgressHandler;

        /// <summary>
        /// The deployment operation handler to be used to handle deployment operation changes
        /// </summary>
        private readonly IDeploymentOperationHandler deploymentOperationHandler;

        /// <summary>
        /// The ws one catalog helper to be used to handle WS1Catalog changes
        /// </summary>
        private readonly IWs1CatalogHelper ws1CatalogHelper;

        /// <summary>
        /// The hub message handler factory to be used to create specific hub message handlers
        /// </summary>
        private readonly IHubMessageHandlerFactory hubMessageHandlerFactory;

        /// <summary>
        /// The logger to be used for logging
        /// </summary>
        private readonly ILogger<Win32AgentPlugin> logger;

        /// <summary>
        /// The coordinator to be used to enqueue deployment operation alerts
        /// </summary>
        private readonly IAppAlertChangeCoordinator appAlertChangeCoordinator;

#region Public Methods
        /// <summary>
        /// Answers the feature-flag queries in HandleExAppStatusAsync. These gate the
        /// last-deployment-log upload and the device event publishing path independently of each
        /// other.
        /// </summary>
        private readonly IFeatureHelper featureHelper;

        /// <summary>
        /// Local store where each status event is saved before publishing and deleted after a
        /// successful publish. An event whose publish returns false therefore stays in the store.
        /// </summary>
        private readonly IDeviceEventStoreProvider deviceEventStoreProvider;

        /// <summary>
        /// Publisher whose boolean result decides whether the stored event is deleted or kept.
        /// </summary>
        private readonly IDeviceEventsPublisherToConsole deviceEventsPublisher;

        /// <summary>
        /// Supplies the device uuid that goes into every event log built from a status.
        /// </summary>
        private readonly IUnifiedHandler unifiedHandler;

        /// <summary>
        /// Sends the compressed last-deployment log sample built in
        /// HandleExAppStatusForLastDeployLogAsync.
        /// </summary>
        private readonly ISendDeviceLogs logSender;

        /// <summary>
        /// Reports whether the stage-based flow is enabled, which turns off deployment operation
        /// handling. It also gives the path of an app's last deployment log.
        /// </summary>
        private readonly ISfdUtility sfdUtility;

        /// <summary>
        /// Reads the last deployment log file as text before it is compressed.
        /// </summary>
        private readonly IFileSystemWrapper fileSystemWrapper;

        /// <summary>
        /// Overwritten from the unified handler on each publishing pass of HandleExAppStatusAsync,
        /// just before the event log is built.
        /// </summary>
        private string deviceUuid;

        /// <summary>
        /// Maps a product code (the empty string when it is null) to the last status description
        /// that mentioned an exit code. A status in execution state 2 writes the entry, and the
        /// entry is removed in the finally block of the publishing pass for that key.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> appExitCodes = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Holds the id returned when the AppOperations handler was registered. It is null when the
        /// stage-based flow was already enabled at startup, or after HandleDeploymentOperation has
        /// unregistered the handler.
        /// </summary>
        private string deploymentOperationSubscriptionId;

        /// <summary>
        /// Only stores the injected collaborators. No subscription or cache setting is made until
        /// OnStartup is called.
        /// </summary>
        public Win32AgentPlugin(
            IDeploymentOperationHandler deploymentOperationHandler,
            IWs1CatalogHelper ws1CatalogHelper,
            IAppAlertChangeCoordinator appAlertChangeCoordinator,
            IDownloadProgressHandler downloadProgressHandler,
            IHubMessageHandlerFactory hubMessageHandlerFactory,
            ILogger<Win32AgentPlugin> logger,
            IFeatureHelper featureHelper,
            IDeviceEventStoreProvider deviceEventStoreProvider,
            IDeviceEventsPublisherToConsole deviceEventsPublisher,
            IUnifiedHandler unifiedHandler,
            ISendDeviceLogs logSender,
            ISfdUtility sfdUtility,
            IFileSystemWrapper fileSystemWrapper)
        {
            this.deploymentOperationHandler = deploymentOperationHandler;
            this.ws1CatalogHelper = ws1CatalogHelper;
            this.appAlertChangeCoordinator = appAlertChangeCoordinator;
            this.downloadProgressHandler = downloadProgressHandler;
            this.hubMessageHandlerFactory = hubMessageHandlerFactory;
            this.logger = logger;
            this.featureHelper = featureHelper;
            this.featureHelper = featureHelper;
            this.deviceEventStoreProvider = deviceEventStoreProvider;
            this.deviceEventsPublisher = deviceEventsPublisher;
            this.unifiedHandler = unifiedHandler;
            this.logSender = logSender;
            this.sfdUtility = sfdUtility;
            this.fileSystemWrapper = fileSystemWrapper;
        }

        /// <inheritdoc/>
        public string Name => "Win32AgentPlugin";

        /// <inheritdoc/>
        public IClient Client { get; private set; }

        /// <inheritdoc/>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Plugin Model")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA1031:Do not catch general exception types", Justification = "Plugin Model")]
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public Task OnStartup(IClient client)
        {
            // Set before any registration starts, so handlers that fire early can already reach
            // the client.
            this.Client = client;
            // Every registration and cache setting is started in argument order but awaited
            // together, and the returned task faults if any of them fails. The nine named hub
            // events all share HandleHubEventsAsync, which selects a handler by message name. The
            // caches HubConfigurations, AppExecDeferralQueryStatus and TargetedSystemUpdates are
            // marked persistent. AppsV2 and TargetedSystemUpdates both use the generic data-change
            // handler, each with its own type argument.
            return Task.WhenAll(
                client.RegisterEventHandlerAsync(this, "Evteto.Hub.AppReady", HandleHubEventsAsync),
                client.RegisterEventHandlerAsync(this, "Evteto.Hub.SessionChanged", HandleHubEventsAsync),
                client.RegisterEventHandlerAsync(this, "Evteto.Hub.CollectLogs", HandleHubEventsAsync),
                client.RegisterEventHandlerAsync(this, "LORDADEX.Hub.DSM.Sync", HandleHubEventsAsync),
                client.RegisterEventHandlerAsync(this, "LORDADEX.Hub.SendHubLogs", HandleHubEventsAsync),
                client.RegisterEventHandlerAsync(this, "LORDADEX.Hub.SendAdditionalLogs", HandleHubEventsAsync),
                client.RegisterEventHandlerAsync(this, "LORDADEX.Hub.EmailLogs", HandleHubEventsAsync),
                client.RegisterEventHandlerAsync(this, "LORDADEX.Hub.Audit", HandleHubEventsAsync),
                client.RegisterEventHandlerAsync(this, "LORDADEX.Hub.Hmac.Recovery", HandleHubEventsAsync),
                client.RegisterEventHandlerAsync<HubApi.Apps.DownloadProgress>(this, "AppDownload", HandleDownloadProgress),
                client.SetDataCacheSettingsAsync("HubConfigurations", new CacheSettings { Persistent = true }),
                client.SetDataCacheSettingsAsync("AppExecDeferralQueryStatus", new CacheSettings { Persistent = true }),
                client.SetDataCacheSettingsAsync("TargetedSystemUpdates", new CacheSettings { Persistent = true }),
                client.RegisterDataChangedHandlerAsync<ApplicationData>(this, HandleHubDataChangeAsync, "AppsV2", "*"),
                RegisterAppDeploymentHandlerAsync(client),
                client.RegisterDataChangedHandlerAsync<bool>(this, HandleCatalogEnabledAsync, "HubConfigurations", "CatalogEnabled"),
                client.RegisterDataChangedHandlerAsync<EvviNo.Hub.HubApi.Apps.ExAppStatus>(this, HandleExAppStatusAsync, "ExAppStatus", "*"),
                client.RegisterDataChangedHandlerAsync<TargetedSystemUpdateData>(this, HandleHubDataChangeAsync, "TargetedSystemUpdates", "*"));
        }

        /// <summary>
        /// Generic data-change entry point for any reference type. It is used here for AppsV2 with
        /// ApplicationData and for TargetedSystemUpdates with TargetedSystemUpdateData, and it
        /// delegates to whichever handler the factory returns for T.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Need a generic handler")]
        public async Task HandleHubDataChangeAsync<T>(string messageId, string cacheName, string dataName, string dataHash, T data)
            where T : class
        {
            try
            {
                // A message with no id or no data name is dropped silently, before any logging.
                if (string.IsNullOrEmpty(messageId) || string.IsNullOrEmpty(dataName))
                {
                    return;
                }

                logger.LogDebug("Received Hub Data Change Message: {Id}, CacheName: {CacheName}, Data: {DataName}", messageId, cacheName, dataName);
                // GetHandler<T> picks the handler by type argument, not by cache name, so both
                // caches that share a type would reach the same handler.
                await hubMessageHandlerFactory.GetHandler<T>().HandleDataChangeAsync(messageId, cacheName, dataName, dataHash, data).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Every failure is logged under this message and not rethrown, whether the factory
                // has no handler for T or the handler itself throws.
                logger.LogError(ex, "{CacheName} Handler Undefined", cacheName);
            }
        }

        /// <summary>
        /// Runs two independent paths for each status: an optional last-deployment-log upload, then
        /// device event publishing. The upload still happens when publishing is disabled or the
        /// deployment type is Detect.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Not used")]
        public async Task HandleExAppStatusAsync(string messageId, string cacheName, string dataName, string dataHash, EvviNo.Hub.HubApi.Apps.ExAppStatus data)
        {
            try
            {
                // The log helper catches its own exceptions, so a failed upload never stops the
                // publishing path below.
                if (await featureHelper.IsFeatureEnabledAsync("AppLastDeploymentLogUpload").ConfigureAwait(false))
                {
                    await HandleExAppStatusForLastDeployLogAsync(data).ConfigureAwait(false);
                }

                // Publishing is skipped entirely when this flag is off. Any exit code description
                // seen meanwhile is then neither captured nor cleared.
                if (!await featureHelper.IsFeatureEnabledAsync("DeviceEventPublishingFeatureFlag").ConfigureAwait(false))
                {
                    logger.LogInformation("Feature flag {FeatureFlagName} is disabled. Skipping publishing ExAppStatus event.", "DeviceEventPublishingFeatureFlag");
                    return;
                }

                // Skip publishing for Detect deployment type
                if (data.DeploymentType.Equals("Detect", StringComparison.OrdinalIgnoreCase))
                {
                    logger.LogInformation("DeploymentType is Detect, skipping publishing ExAppStatus event.");
                    return;
                }

                logger.LogInformation("HandleExAppStatusAsync triggered - MessageId: {MessageId}, CacheName: {CacheName}, DataName: {DataName}", messageId, cacheName, dataName);

                // Capture the exit code reported in the ExAppStatus description
                string exitCodeKey = data.ProductCode ?? string.Empty;
                // The pattern matches "exit code" or "exitcode" as whole words, ignoring case. For
                // example, a state-2 status "Process exit code 5" for product P is remembered
                // under P, and a later End status for P whose text lacks that wording reuses it. A
                // null Description makes Regex.IsMatch throw, and the outer catch logs it.
                if (data.ExecutionState == (ExExecutionState)2 && Regex.IsMatch(data.Description, "\\bexit\\s*code\\b", RegexOptions.IgnoreCase))
                {
                    appExitCodes[exitCodeKey] = data.Description;
                }

                // Publish events for Success (0) or Failed (4) execution states
                if (data.ExecutionState == ExExecutionState.None || data.ExecutionState == ExExecutionState.End)
                {
                    // Same pattern as the capture step above, so both steps agree on what counts
                    // as an exit code mention.
                    string regexPattern = "\\bexit\\s*code\\b";
                    string exitCode = string.Empty;
                    // Only End statuses carry an ExitCode, and None statuses always get an empty
                    // one. If the End description itself already matches, ExitCode stays empty
                    // because the text is already in Description. Otherwise the captured
                    // description is used, or empty when nothing was captured. Example: "Process
                    // exit code 5" was captured, then End arrives with "Install failed", so
                    // ExitCode becomes "Process exit code 5".
                    if (data.ExecutionState == ExExecutionState.End)
                    {
                        // use the captured exit code unless the description already mentions one
                        exitCode = Regex.IsMatch(data.Description, regexPattern, RegexOptions.IgnoreCase) ? string.Empty : (appExitCodes.TryGetValue(exitCodeKey, out var capturedExitCode) ? capturedExitCode : string.Empty);
                    }

                    // TargetedSystemUpdate resources map to the matching event resource type, and
                    // every other resource type is published as App.
                    VELVEREN.Win32.Utilities.DeviceEventPublisher.EventResourceType resourceType =
                        data.ResourceType == DeploymentResourceType.TargetedSystemUpdate ? VELVEREN.Win32.Utilities.DeviceEventPublisher.EventResourceType.TargetedSystemUpdate : VELVEREN.Win32.Utilities.DeviceEventPublisher.EventResourceType.App;

                    // DeploymentState and ReasonCode are turned into strings with ToString. The
                    // rest of the fields are copied from the status unchanged.
                    VELVEREN.Win32.Utilities.DeviceEventPublisher.DeviceEventApplicationData eventData = new VELVEREN.Win32.Utilities.DeviceEventPublisher.DeviceEventApplicationData
                    {
                        ApplicationName = data.ApplicationName,
                        ProductCode = data.ProductCode,
                        DeploymentType = data.DeploymentType,
                        DeploymentState = data.DeploymentStatus.DeploymentState.ToString(),
                        Description = data.Description,
                        Timestamp = data.Timestamp,
                        ExitCode = exitCode,
                        ReasonCode = data.ReasonCode.ToString(),
                        ResourceType = resourceType
                    };

                    // Fetch the device uuid
                    deviceUuid = await unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);

                    // The same event log object is serialized into the store entity and passed to
                    // the publisher. The stored payload and the published event therefore share
                    // one Uuid, which is what the log lines report.
                    EventLog eventLog = DeviceEventLogHelper.CreateEventLogFromResourceStatus(eventData, deviceUuid);
                    string serializedEventData = JsonConvert.SerializeObject(eventLog);
                    // The event type follows the resource type chosen above: UpdateServiceState
                    // for targeted system updates, ApplicationState for everything else.
                    var storeEntity = new DeviceEventStoreEntity
                    {
                        EventType = resourceType == VELVEREN.Win32.Utilities.DeviceEventPublisher.EventResourceType.TargetedSystemUpdate ? EvviNo.Hub.Common.Enums.DeviceEventTypes.UpdateServiceState.ToString() : EvviNo.Hub.Common.Enums.DeviceEventTypes.ApplicationState.ToString(),
                        EventPayload = serializedEventData,
                        CreatedAt = DateTime.UtcNow
                    };

                    var lockAcquired = false;
                    logger.LogDebug("Attempting to acquire DeviceEventLock.");
                    // The static lock is shared with every other caller that takes
                    // DeviceEventLock. This keeps the save, publish and delete steps here from
                    // interleaving with theirs.
                    await VELVEREN.Win32.Utilities.DeviceEventPublisher.DeviceEventLogHelper.DeviceEventLock.WaitAsync().ConfigureAwait(false);
                    lockAcquired = true;
                    logger.LogDebug("DeviceEventLock acquired successfully.");
                    try
                    {
                        // Saving first means the event is still in the store if publishing returns
                        // false or throws.
                        await deviceEventStoreProvider.SaveEventsAsync(new[] { storeEntity }).ConfigureAwait(false);
                        logger.LogInformation("Event stored to local store: {EventUuid}", eventLog.Uuid);

                            bool publishResult = await deviceEventsPublisher.PublishEventAsync(new[] { eventLog }).ConfigureAwait(false);
                            // On a false result the entity stays stored. The return still runs the
                            // finally block, which releases the lock and clears the captured exit
                            // code.
                            if (!publishResult)
                            {
                                logger.LogWarning("Publish failed, event retained for scheduled publishing {EventUuid}.", eventLog.Uuid);
                                return;
                            }

                        // Deletion happens only after a true publish result.
                        await deviceEventStoreProvider.DeleteEventsAsync(new[] { storeEntity }).ConfigureAwait(false);
                        logger.LogInformation("Event published successfully and removed from local store: {EventUuid}", eventLog.Uuid);
                    }
                    catch (Exception ex)
                    {
                        // Covers exceptions from the save, publish or delete steps. Depending on
                        // which step failed, the entity may or may not remain in the store.
                        logger.LogError(ex, "Error while saving or publishing event: {EventUuid}", eventLog.Uuid);
                    }
                    finally
                    {
                        if (lockAcquired)
                        {
                            // Released in finally so that no outcome of the try block leaves the
                            // shared lock held for other callers.
                            VELVEREN.Win32.Utilities.DeviceEventPublisher.DeviceEventLogHelper.DeviceEventLock.Release();
                            logger.LogDebug("DeviceEventLock released.");
                        }

                        // Clear the captured exit code after processing (regardless of success or failure)
                        appExitCodes.TryRemove(exitCodeKey, out _);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches errors outside the locked section, such as a null Description in the
                // regex checks, a feature flag lookup failure or a failure while waiting for the
                // lock.
                logger.LogError(ex, "An exception occurred while handling ExAppStatus. MessageId: {MessageId}, CacheName: {CacheName}, DataName: {DataName}", messageId, cacheName, dataName);
            }
        }
        #endregion

        /// <inheritdoc/>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "Plugin Model")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1508:Suspend dynamic analysis of code", Justification = "False Positive")]
        public async Task HandleDeploymentOperation(string messageid,  string cacheName,  string dataName,  string dataHash,  DeploymentOperation data)
        {
            // Checked on every message. Once the stage-based flow is on, the first message
            // unregisters the AppOperations subscription and every such message is ignored.
            if (sfdUtility.IsStageBasedFlowEnabled())
            {
                logger.LogDebug("Stage based flow is enabled. Skipping handling deployment operation. " +
                    "Message: {MessageId}, CacheName: {CacheName}, DataName: {DataName}", messageid, cacheName, dataName);

                if (!string.IsNullOrEmpty(deploymentOperationSubscriptionId))
                {
                    // Uses the Client stored in OnStartup and the id saved by
                    // RegisterAppDeploymentHandlerAsync.
                    await this.Client.UnRegisterHandlerAsync(deploymentOperationSubscriptionId).ConfigureAwait(false);
                    // Cleared so that messages still arriving afterwards do not try to unregister
                    // a second time.
                    deploymentOperationSubscriptionId = null;
                }

                return;
            }

            try
            {
                // Uses data?.Action because the payload may be null at this point; the null check
                // comes after logging.
                logger.LogInformation("Handling deployment operation. Message: {messageid}, CacheName: {cacheName}, Data: {dataName}, Deployment Action: {action}", messageid, cacheName, dataName, data?.Action);

                // Check for remove Ops
                if (data == null)
                {
                    // A null payload is logged and ignored, and nothing is enqueued or forwarded.
                    logger.LogInformation("Operation removed for app. Ignoring. Message: {messageid}, {dataName}, ", messageid, dataName);
                    return;
                }

                // Enqueue the deployment operation alert
                await this.appAlertChangeCoordinator.EnqueueDeploymentOperationAlertAsync(data).ConfigureAwait(false);

                // Handle HUB data change app state
                await this.deploymentOperationHandler.HandleHubDataChangeAsync(messageid, cacheName, data).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Errors from either the alert coordinator or the deployment handler end here. A
                // failure in enqueueing skips the handler call.
                this.logger.LogError(ex, "Error handling deployment operation. Message: {messageid}, CacheName: {cacheName}, Deployment Action: {action}", messageid, cacheName, data?.Action);
            }
        }

        /// <inheritdoc/>
        public async Task HandleHubEventsAsync(HubMessage hubMessage)
        {
            try
            {
                // Looks up the handler by hub message name, so each event name registered in
                // OnStartup needs a matching handler in the factory. A missing handler or one that
                // throws ends in the catch below.
                await hubMessageHandlerFactory.GetHandler(hubMessage.Name).HandleMessageAsync(hubMessage).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "HandleHubEventsAsync");
            }
        }

        /// <summary>
        /// Runs as part of the startup batch. When the stage-based flow is already enabled, no
        /// subscription is made and the stored id stays null.
        /// </summary>
        private async Task RegisterAppDeploymentHandlerAsync(IClient client)
        {
            if (!sfdUtility.IsStageBasedFlowEnabled())
            {
                var deploymentOperationSubscriptionId = await client.RegisterDataChangedHandlerAsync<DeploymentOperation>(this, HandleDeploymentOperation, "AppOperations", "*").ConfigureAwait(false);
                // The local variable shadows the field, and this line stores the returned id in
                // the field for a later unregistration.
                this.deploymentOperationSubscriptionId = deploymentOperationSubscriptionId;
            }
        }

        /// <summary>
        /// Handles the ExAppStatus for last deployment log.
        /// </summary>
        /// <param name="data">The ExAppStatus data.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task HandleExAppStatusForLastDeployLogAsync(EvviNo.Hub.HubApi.Apps.ExAppStatus data)
        {
            try
            {
                // Only an End status in the DeploymentFailed state, with deployment type install
                // or uninstall (ignoring case), sends a log. Every other combination does nothing.
                if (data.ExecutionState == EvviNo.Hub.HubApi.Apps.ExExecutionState.End && data.DeploymentStatus.DeploymentState == HubApi.Apps.DeploymentStateType.DeploymentFailed)
                {
                    if (string.Equals(data.DeploymentType, "install", StringComparison.OrdinalIgnoreCase) || string.Equals(data.DeploymentType, "uninstall", StringComparison.OrdinalIgnoreCase))
                    {
                        logger.LogInformation("Deployment failed for app {ProductCode}, sending last deployment log now.", data.ProductCode);
                        var logFile = string.Empty;
                        // Asks for the app's last deployment log path by product code. An empty or
                        // null result switches to the placeholder text below.
                        var logFilePath = this.sfdUtility.GetSfdLastDeploymentLogPath(data.ProductCode);
                        if (string.IsNullOrEmpty(logFilePath))
                        {
                            // When no path is known, a placeholder message is compressed and sent
                            // in place of file content, so a log entry is still produced for the
                            // failed app.
                            logFile = "Last deployment log for app " + data.ProductCode + " is unusually missing! Please further check SFD log.";
                        }
                        else
                        {
                            // A read failure throws into the catch below, and no log is sent.
                            logFile = this.fileSystemWrapper.ReadAllText(logFilePath);
                        }

                        // Parsed after the log text is obtained. A product code that is not a GUID
                        // throws a FormatException, which the catch logs, and nothing is sent.
                        var productCode = Guid.Parse(data.ProductCode);
                        DeviceLogsSampleEntity deviceLogSample = new DeviceLogsSampleEntity
                        {
                            Logs = new List<Logs>
                            {
                                new Logs
                                {
                                    // The product code GUID is the source id, and the log id is
                                    // derived from its string form through
                                    // GenerateReverseGuidFromString. The log text is
                                    // gzip-compressed before sending.
                                    SourceUuid = productCode,
                                    LogUuid = (productCode).ToString().GenerateReverseGuidFromString(),
                                    GeneratedAt = DateTime.UtcNow,
                                    LogData = GZipHelper.Zip(logFile)
                                }
                            }
                        };

                        // A single-entry sample is sent, and any failure here is also absorbed by
                        // the catch below.
                        await this.logSender.SendDeviceLogsAsync(deviceLogSample).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error handling ExappStatus.");
            }
        }

        /// <summary>
        /// Logs and forwards download progress with no catch of its own, so an exception from
        /// ToString or the handler reaches the client.
        /// </summary>
        private async Task HandleDownloadProgress(string messageId, string nameMask, HubApi.Apps.DownloadProgress request)
        {
            logger.LogDebug("Received Download Progress: {request}", request.ToString());
            await this.downloadProgressHandler.HandleDownloadProgress(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Forwards only the message id, hash and flag value. The cache and data name are fixed by
        /// the registration to HubConfigurations and CatalogEnabled.
        /// </summary>
        private Task HandleCatalogEnabledAsync(string messageid, string cacheName, string dataName, string dataHash, bool data)
        => ws1CatalogHelper.HandleCatalogEnabledAsync(messageid, dataHash, data);
    }
}
