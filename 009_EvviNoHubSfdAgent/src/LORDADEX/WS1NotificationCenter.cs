/*
 * Relays deployment-plan events from the agent to a hub. App-table and operation updates go
 * through HubUtility, while download progress and app-detail refresh requests are published on a
 * client started from SfdHubClient. The public NotifyWs1EventAsync overloads all call one private
 * method, which maps an event and a state code to a target manifest, the event id to forward and a
 * status, then calls SendHubNotificationAsync, which fans out updates to the parent app and its
 * dependencies. Feature flags gate most sends, and the only shared mutable state is the
 * cancellation source, which Dispose cancels and IsExiting reports.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Hub;
using EvviNo.Hub.SfdAgent.Schemas;
using ExecutionPlanEventId = EvviNo.Hub.SfdAgent.Deployment.ExecutionPlanEventId;
using ExecutionPlanEventIdExtensions = EvviNo.Hub.SfdAgent.Hub.ExecutionPlanEventIdExtensions;
using OperationContext = EvviNo.Hub.SfdAgent.Deployment.OperationContext;
using OperationStatus = EvviNo.Hub.SfdAgent.Deployment.OperationStatus;
using OperationStatusExtensions = EvviNo.Hub.SfdAgent.Deployment.OperationStatusExtensions;
using OperationType = EvviNo.Hub.SfdAgent.Deployment.OperationType;
using State = EvviNo.Hub.SfdAgent.Deployment.State;
using StateExtensions = EvviNo.Hub.SfdAgent.Deployment.StateExtensions;

namespace EvviNo.Hub.SfdAgent.LORDADEX;

/// <summary>
///     This class is a NotificationCenter for HUB/LORDADEX notifications and it will handle the:
///     - Send notification to HUB.
///     - Send notification to LORDADEX sfd service.
/// </summary>
public class WS1NotificationCenter : IDisposable
{
    /// <summary>
    /// Cancelled only by Dispose(true); within this class, IsExiting is the only reader.
    /// </summary>
    private readonly CancellationTokenSource cancellationTokenSource;
    /// <summary>
    /// Supplies deployment manifests and the patch check that chooses between the
    /// TargetedSystemUpdate and App resource types in outgoing payloads.
    /// </summary>
    private readonly IDeploymentObjectCache deploymentObjectCache;
    private readonly FeatureFlags featureFlags;
    private readonly HubUtility hubUtility;
    /// <summary>
    /// Started on demand before each direct publish, and the connection state is checked every time
    /// rather than cached.
    /// </summary>
    private readonly SfdHubClient sfdHubClient;

    /// <summary>
    ///     Constructor
    /// </summary>
    /// <param name="hubUtility"></param>
    /// <param name="featureFlags"></param>
    /// <param name="sfdHubClient"></param>
    /// <param name="stateStore"></param>
    /// <param name="deploymentObjectCache"></param>
    public WS1NotificationCenter(HubUtility hubUtility, FeatureFlags featureFlags, SfdHubClient sfdHubClient, IStateStore stateStore,
                                 IDeploymentObjectCache deploymentObjectCache)
    {
        // Stores the collaborators exactly as given, without checking them, so a null one only
        // fails when a method first uses it.
        this.hubUtility           = hubUtility;
        this.featureFlags         = featureFlags;
        this.sfdHubClient         = sfdHubClient;
        this.StateStore           = stateStore;
        this.deploymentObjectCache = deploymentObjectCache;
        // Each instance owns its own token source, which is released only through Dispose(true).
        cancellationTokenSource   = new CancellationTokenSource();
    }

    /// <summary>
    ///     Destructor
    /// </summary>
    ~WS1NotificationCenter()
    {
        // The finalizer passes false, so the managed token source is left alone and the object is
        // only marked as disposed.
        Dispose(false);
    }

    /// <summary>
    /// Public and settable, so the store used for new contexts in NotifyHubAsync and for the
    /// app-name lookup in NotifyExAppStatusAsync can be replaced after construction.
    /// </summary>
    public IStateStore StateStore { get; set; }
    public bool IsDisposed { get; private set; }

    public bool IsExiting()
    {
        // Becomes true once Dispose has cancelled the source; before that, nothing in this class
        // requests cancellation.
        return cancellationTokenSource.IsCancellationRequested;
    }

    public void Dispose()
    {
        Dispose(true);
        // Suppressing finalization stops the finalizer from running Dispose(false) again after an
        // explicit disposal.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    ///     Notify Hub of events transitioning sfd agent state.
    /// </summary>
    /// <param name="dmId">This is the dm_id of apps/dependency that are affected by transition</param>
    /// <param name="context">The operation context</param>
    /// <param name="currentStatus">The current operation status</param>
    /// <param name="eventId">Event Id for transition state</param>
    /// <param name="itemInfo">contentId info will be required for Download progress updates</param>
    /// <returns>Indicates success or failure</returns>
    public async Task<bool> SendHubNotificationAsync(Guid dmId, OperationContext context, OperationStatus currentStatus,
                                                     ExecutionPlanEventId eventId, ItemStatusInfo itemInfo)
    {
        // The call counts as the parent when dmId is the operation's own manifest; any other id is
        // treated as a dependency of that operation.
        var isParent = dmId == context.ManifestId;

        // When the flag is off, this returns true so callers treat disabled notifications as
        // success rather than as an error.
        if (featureFlags.IsHubV1NotificationsEnabled == false)
        {
            Logger.TraceSource.Information("HubWS1NotificationFeatureFlag NOT enabled");
            return true;
        }

        var handled            = false;
        var operationId        = context.OperationId.AsString();
        // A dependency's external id is the operation id followed directly by its manifest id,
        // with no separator; for example, operation "op1" and dependency "dep2" give "op1dep2",
        // while the parent keeps "op1".
        var operationExternalId = isParent ? operationId : operationId + dmId.AsString();
        // One sequence id is generated per call and is shared by every message sent during that
        // call.
        var sequenceId         = hubUtility.GenerateNewSequenceId();

        Logger.TraceSource.Information($"{dmId} - Handling {eventId} event for {(isParent ? "parent" : "dependency")} app");

        // Cases that set handled to true skip the trailing operation update; every other case,
        // including events not listed here, ends with that update for dmId.
        switch (eventId)
        {
            case ExecutionPlanEventId.DownloadProgressNotify:
            case ExecutionPlanEventId.BeforeDownload:
            case ExecutionPlanEventId.AfterDownload:
                // The publish result is discarded, so a failed download event does not change this
                // method's return value.
                await SendDownloadProgressAsync(dmId, context, eventId, itemInfo, operationExternalId, sequenceId).SuppressContextFlow();
                break;
            case ExecutionPlanEventId.DownloadFailed:
                handled = true;
                await SendDownloadProgressAsync(dmId, context, eventId, itemInfo, operationExternalId, sequenceId).SuppressContextFlow();
                break;
            case ExecutionPlanEventId.OperationQueued:
                // This is the only path in the method that returns false; failed sends in every
                // other branch are only logged.
                if (deploymentObjectCache.GetDeploymentManifest(dmId, out var deploymentManifest) == false)
                {
                    Logger.TraceSource.Error($"{dmId} - GetDeploymentManifest failed.");
                    return false;
                }

                // Detection runs flagged to hide their notification return true before sending
                // anything at all.
                if (context.OperationFlags.HasFlag(Deployment.OperationFlags.HideDetectAppNotification)
                    && context.OperationType == OperationType.Detect)
                {
                    Logger.TraceSource.Information("HideDetectAppNotification enabled and queued operation for detection skipped - Not sending Db Update");
                    return true;
                }

                // For a dependency, its own app row is updated first and the parent's row next;
                // both failures are only logged.
                if (isParent == false && await hubUtility.SendAppsUpdateAsync(dmId, context, sequenceId).SuppressContextFlow() == false)
                {
                    Logger.TraceSource.Warning($"{dmId} - SendAppsUpdateAsync failed.");
                }

                if (await hubUtility.SendAppsUpdateAsync(context.ManifestId, context, sequenceId).SuppressContextFlow() == false)
                {
                    Logger.TraceSource.Warning($"{dmId} - SendAppsUpdateAsync failed.");
                }

                Logger.TraceSource.Information($"{dmId} - Initializing {deploymentManifest.Dependencies?.Length ?? 0} dependency apps");

                // Only dependencies marked AutoInstall in dmId's manifest get an app update, and a
                // null or empty dependency list skips the loop.
                if (deploymentManifest.Dependencies?.Length > 0)
                {
                    foreach (var dependentManifestId in deploymentManifest.Dependencies.Where(d => d.AutoInstall).Select(d => d.DeploymentManifestId))
                    {
                        if (await hubUtility.SendAppsUpdateAsync(dependentManifestId.FromString(), context, sequenceId).SuppressContextFlow() == false)
                        {
                            Logger.TraceSource.Warning($"{dmId} - SendAppsUpdateAsync failed for dependency.");
                        }
                    }
                }

                await hubUtility.SendOperationUpdateAsync(dmId, context, currentStatus, operationExternalId, sequenceId).SuppressContextFlow();
                break;
            case ExecutionPlanEventId.DeploymentFinalState:
                // Each dependency of the context gets an operation update under its combined
                // external id and then an app update, all before the main app.
                foreach (var dependId in context.DependenciesReadOnly.Select(dependency => dependency.ManifestId))
                {
                    var operationExternalIdDependency = operationId + dependId.AsString();
                    // The combined id follows the same rule as for a dependency above, operation
                    // id plus manifest id.
                    if (await hubUtility.SendOperationUpdateAsync(dependId, context, currentStatus, operationExternalIdDependency, sequenceId)
                                        .SuppressContextFlow() == false)
                    {
                        Logger.TraceSource.Warning($"{dmId} - SendOperationUpdateAsync failed for dependency.");
                    }

                    if (await hubUtility.SendAppsUpdateAsync(dependId, context, sequenceId).SuppressContextFlow() == false)
                    {
                        Logger.TraceSource.Warning($"SendAppsUpdateAsync {dependId} failed.");
                    }
                }

                // Send for the main app this is done at the end
                if (await hubUtility.SendOperationUpdateAsync(dmId, context, currentStatus, operationExternalId, sequenceId).SuppressContextFlow() == false)
                {
                    Logger.TraceSource.Warning($"SendOperationUpdateAsync {dmId} {operationExternalId} failed.");
                }

                if (await hubUtility.SendAppsUpdateAsync(context.ManifestId, context, sequenceId).SuppressContextFlow() == false)
                {
                    Logger.TraceSource.Warning($"SendAppsUpdateAsync {context.ManifestId} failed.");
                }

                handled = true;
                break;
            case ExecutionPlanEventId.StopExecuting:
            case ExecutionPlanEventId.StartExecuting:
                // Start and stop events refresh only the parent's app row, whatever dmId was
                // passed in.
                if (await hubUtility.SendAppsUpdateAsync(context.ManifestId, context, sequenceId).SuppressContextFlow() == false)
                {
                    Logger.TraceSource.Warning($"SendAppsUpdateAsync {context.ManifestId} failed.");
                }

                handled = true;
                break;
        }

        // Only do this if we haven't otherwise taken care of this above
        if (!handled)
        {
            Logger.TraceSource.Information($"{dmId} - Handling {eventId}");
            await hubUtility.SendOperationUpdateAsync(dmId, context, currentStatus, operationExternalId, sequenceId).SuppressContextFlow();
        }

        return true;
    }

    /// <summary>
    ///     Notify hub app has installed
    /// </summary>
    /// <param name="appId">App Manifest Id</param>
    /// <param name="userId">User Sid</param>
    /// <returns></returns>
    public async Task<bool> NotifyHubAsync(Guid appId, string? userId)
    {
        // Disabled notifications report success, matching SendHubNotificationAsync.
        if (featureFlags.IsHubV1NotificationsEnabled == false)
        {
            Logger.TraceSource.Information("HubV1Notifications Not Enabled");
            return true;
        }

        try
        {
            var hubClient = await sfdHubClient.StartAsync().SuppressContextFlow();
            // A null client or one that is not connected returns false before any context is
            // created.
            if (hubClient == null || hubClient.ConnectionState != HostConnectionState.Connected)
            {
                Logger.TraceSource.Warning("SfdHubClient Start failed");
                return false;
            }

            // A fresh context over the current StateStore is disposed after the single app update
            // is sent.
            using (var context = new OperationContext(StateStore, true))
            {
                // The user SID is set only when one is given, so otherwise the context keeps its
                // own value.
                if (string.IsNullOrEmpty(userId) == false)
                {
                    context.UserSid = userId;
                }

                return await hubUtility.SendAppsUpdateAsync(appId, context, hubUtility.GenerateNewSequenceId()).SuppressContextFlow();
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged and the method then falls through to return false.
            Logger.TraceSource.Error(ex);
        }

        return false;
    }

    /// <summary>
    /// Builds a DownloadProgress payload and publishes it as an "AppDownload" event; it returns
    /// false for a failed event without item status, a missing manifest, a disconnected client or a
    /// rejected publish.
    /// </summary>
    public async Task<bool> SendDownloadProgressAsync(Guid dmId, OperationContext context, ExecutionPlanEventId eventId, ItemStatusInfo itemStatus, string operationExternalId, string sequenceId)
    {
        // A failed download needs item status; other events without it take their content id from
        // the manifest instead.
        if (eventId == ExecutionPlanEventId.DownloadFailed && itemStatus == null)
        {
            Logger.TraceSource.Error($"{dmId} - Invalid Arg");
            return false;
        }

        Logger.TraceSource.Information($"{dmId} - Sending download event with sequenceId: {sequenceId}");

        var downloadProgress = new DownloadProgress
        {
            OperationId = operationExternalId,
            ProductCode = dmId.AsString(),
            SequenceId  = sequenceId,
            ResourceType = deploymentObjectCache.IsPatch(dmId) ? DeploymentResourceType.TargetedSystemUpdate : DeploymentResourceType.App
        };

        if (string.IsNullOrEmpty(context.UserSid) == false)
        {
            downloadProgress.UserId = context.UserSid;
        }

        // The download state is derived from the event id, and the failure count is copied from
        // the context as it stands.
        downloadProgress.State = eventId.ToDownloadState();
        downloadProgress.DownloadFailures = context.DownloadFailureCount;

        if (string.IsNullOrEmpty(context.SourceUrl) == false)
        {
            // A source is attached only when the context has a URL, and it carries the context's
            // source type with it.
            downloadProgress.Source = new ContentSource { Type = context.DownloadSourceType, Url = context.SourceUrl };
        }

        if (itemStatus != null)
        {
            // With item status, the content id and both byte counts come from the item's download
            // record.
            downloadProgress.ContentId   = itemStatus.Download.ContentId.AsString();
            downloadProgress.BytesTransferred = itemStatus.Download.BytesTransferred;
            downloadProgress.BytesTotal    = itemStatus.Download.BytesTotal;

            // The error message is copied only for progress notifications; Before, After and
            // Failed events never carry it.
            if (eventId == ExecutionPlanEventId.DownloadProgressNotify)
            {
                if (itemStatus.Download.ErrorMessage != null)
                {
                    downloadProgress.DownloadErrorMessage = itemStatus.Download.ErrorMessage;
                }
            }
        }
        else
        {
            if (!deploymentObjectCache.GetDeploymentManifest(dmId, out var deploymentManifest))
            {
                Logger.TraceSource.Error("GetDeploymentManifest failed");
                return false;
            }

            // Without item status, the content id is the manifest's content manifest id, converted
            // to a Guid and back to a string, while the byte counts keep their defaults.
            var contentManifestId = deploymentManifest.ContentManifest.Id.FromString();
            downloadProgress.ContentId = contentManifestId.AsString();
        }

        // Start the SfdHubClient if it is not already connected
        var hubClient = await sfdHubClient.StartAsync().SuppressContextFlow();
        // A client that is not connected returns false without publishing anything.
        if (hubClient.ConnectionState != HostConnectionState.Connected)
        {
            Logger.TraceSource.Warning($"Start failed. ConnectionState = {hubClient.ConnectionState}");
            return false;
        }

        if (await hubClient.PublishEventAsync("AppDownload", downloadProgress).ConfigureAwait(false) == false)
        {
            Logger.TraceSource.Warning("Problem publishing download status event");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Maps an execution-plan event to the event, target and status sent to the hub. It returns
    /// true only when a notification was passed on; the result of SendHubNotificationAsync is
    /// logged but does not change the return value.
    /// </summary>
    private async Task<bool> NotifyWs1EventAsync(OperationContext context, ExecutionPlanEventId eventId, Guid manifestId, uint stateCode, ItemStatusInfo? itemInfo)
    {
        if (context == null)
        {
            Logger.TraceSource.Error("Invalid Args.");
            return false;
        }

        // Only Install, None and Detect operations go any further; all others return false before
        // anything is sent.
        if (context.OperationType != OperationType.Install
            && context.OperationType != OperationType.None
            && context.OperationType != OperationType.Detect)
        {
            Logger.TraceSource.Warning($"OperationType: {context.OperationType}.");
            return false;
        }

        var hubRelatedEvent = false;

        // Events not handled below are not sent (notifyHub stays false).

        // All dependencies are targeted to the same manifest id so we keep a separate internal ID
        var targetManifestId = context.RelatedManifestId.IsEmpty() ? context.ManifestId : context.RelatedManifestId;
        var notifyEventId = eventId;

        var currentStatus = OperationStatus.None;
        var notifyHub     = false;

        // These events are forwarded unchanged, with status None.
        switch (eventId)
        {
            case ExecutionPlanEventId.Initializing:
            case ExecutionPlanEventId.OperationQueued:
            case ExecutionPlanEventId.DownloadProgressNotify:
            case ExecutionPlanEventId.StopExecuting:
            case ExecutionPlanEventId.StartExecuting:
            case ExecutionPlanEventId.DownloadFailed:
                targetManifestId = manifestId;
                notifyHub        = true;
                break;
            case ExecutionPlanEventId.RebootRequired:
                hubRelatedEvent    = true;
                targetManifestId = manifestId;
                // For example, when stateCode marks ExecDeployment True, the event is forwarded as
                // AfterDownload and so reaches the download branch of SendHubNotificationAsync.
                // When FinalDetection is True instead, it is forwarded as AfterDeploy, which that
                // switch does not list, so only an operation update is sent. In any other state,
                // nothing is forwarded, but the app table is still updated.
                if (StateExtensions.GetState(DeploymentState.ExecDeployment, stateCode) == State.True)
                {
                    // Sending event to go from Prereboot to Reboot succeeded but don't notify install state to Hub
                    // This will trigger sending an update to the app table
                    notifyEventId = ExecutionPlanEventId.AfterDownload;
                    notifyHub = true;
                }
                else if (StateExtensions.GetState(DeploymentState.FinalDetection, stateCode) == State.True)
                {
                    // Sending event to go from Reboot to PostReboot succeeded but don't notify install state to Hub
                    // This will trigger sending an update to the app table
                    notifyEventId = ExecutionPlanEventId.AfterDeploy;
                    notifyHub = true;
                }

                // The status is computed from the operation type, the state code and the context's
                // execution and suspend states.
                currentStatus = OperationStatusExtensions.ToStatus(context.OperationType, stateCode, context.ExecutionState, context.SuspendState);

                break;
            case ExecutionPlanEventId.ExecStatePostNotify:
                hubRelatedEvent    = true;
                targetManifestId = manifestId;

                // FinalDetection True forwards BeforeDeploy; ExecDeployment True with
                // FinalDetection InProgress forwards BeforeDownload; any other state forwards
                // nothing.
                if (StateExtensions.GetState(DeploymentState.FinalDetection, stateCode) == State.True
                    && StateExtensions.GetState(DeploymentState.FinalDetection, stateCode) == State.True)
                {
                    notifyEventId = ExecutionPlanEventId.BeforeDeploy;
                    notifyHub = true;
                }
                else if (StateExtensions.GetState(DeploymentState.ExecDeployment, stateCode) == State.True
                         && StateExtensions.GetState(DeploymentState.ExecDeployment, stateCode) == State.True
                         && StateExtensions.GetState(DeploymentState.FinalDetection, stateCode) == State.InProgress
                         && StateExtensions.GetState(DeploymentState.FinalDetection, stateCode) == State.InProgress)
                {
                    notifyEventId = ExecutionPlanEventId.BeforeDownload;
                    notifyHub = true;
                }

                currentStatus = OperationStatusExtensions.ToStatus(context.OperationType, stateCode, context.ExecutionState, context.SuspendState);

                break;
            case ExecutionPlanEventId.ExecStatePreNotify:
                // The pre-notify event updates the app table and is forwarded unchanged with
                // status None.
                hubRelatedEvent  = true;
                targetManifestId = manifestId;
                notifyHub = true;
                break;
            case ExecutionPlanEventId.DeploymentRecordUpdated:
            case ExecutionPlanEventId.DeploymentFinalState:
                targetManifestId = manifestId;
                // Final-state and record-updated events keep their own event id but carry a
                // computed status.
                currentStatus    = OperationStatusExtensions.ToStatus(context.OperationType, stateCode, context.ExecutionState, context.SuspendState);
                notifyHub        = true;
                break;
            case ExecutionPlanEventId.DeploymentDeferralNotify:
                targetManifestId = manifestId;
                notifyHub        = true;
                currentStatus    = OperationStatusExtensions.ToStatus(context.OperationType, stateCode, context.ExecutionState, context.SuspendState);
                break;
        }

        // Send notification to WS to update DM ID
        if (hubRelatedEvent && await hubUtility.SendAppsUpdateAsync(targetManifestId, context, hubUtility.GenerateNewSequenceId()).SuppressContextFlow() == false)
        {
            Logger.TraceSource.Error($"Failed to update Apps table for appId {targetManifestId}, operationId: {context.OperationId}, EventId: {eventId}");
        }

        if (notifyHub)
        {
            Logger.TraceSource.Information($"Sending notification eventId: {notifyEventId}, " +
                                           $"appId: {context.ManifestId}, relatedId: {context.RelatedManifestId}, targetAppId {targetManifestId}, " +
                                           $"operationId: {context.OperationId}, op status: {context.OperationStatus}, current status: {currentStatus}");
        }
        else
        {
            Logger.TraceSource.Information($"Done. NOT sending notification eventId: {eventId}, appId: {targetManifestId}, " +
                                           $"operationId: {context.OperationId}, op status: {context.OperationStatus}, current status: {currentStatus}");
            // Returns false when nothing is forwarded, even if the app-table update above
            // succeeded.
            return false;
        }

        if (notifyHub)
        {
            // An empty target manifest id returns false without any hub notification.
            if (targetManifestId.IsEmpty())
            {
                Logger.TraceSource.Error($"Invalid arg. Invalid AppManifstId! Event: {eventId}");
                return false;
            }

            // Notify hub for the entire operation list for this query
            if (await SendHubNotificationAsync(targetManifestId, context, currentStatus, notifyEventId, itemInfo).SuppressContextFlow() is false)
            {
                Logger.TraceSource.Warning($"SendHubNotification failed or ignored! appId: {targetManifestId}, operationId: {context.OperationId}, EventId: {eventId}");
            }
        }

        Logger.TraceSource.Information("Done.");
        return true;
    }

    /// <summary>
    /// Uses state code 0 and no item info; the three public overloads differ only in which of these
    /// two values the caller supplies.
    /// </summary>
    public Task<bool> NotifyWs1EventAsync(OperationContext context, ExecutionPlanEventId eventId, Guid manifestId)
    {
        return NotifyWs1EventAsync(context, eventId, manifestId, 0, null);
    }

    public Task<bool> NotifyWs1EventAsync(OperationContext context, ExecutionPlanEventId eventId, Guid manifestId, ItemStatusInfo? itemInfo)
    {
        return NotifyWs1EventAsync(context, eventId, manifestId, 0, itemInfo);
    }

    public Task<bool> NotifyWs1EventAsync(OperationContext context, ExecutionPlanEventId eventId, Guid manifestId, uint stateCode)
    {
        return NotifyWs1EventAsync(context, eventId, manifestId, stateCode, null);
    }

    /// <summary>
    /// Asks the hub to refresh an app's details because its download URL expired. When the client
    /// is not connected, it returns a response with BadRequest status. It returns the hub's reply
    /// otherwise, which may be null, and returns the initial empty response when an exception is
    /// thrown before a reply arrives.
    /// </summary>
    public async Task<HubResponse?> SendRefreshAppDetailsAsync(OperationContext context)
    {
        HubResponse? response = new();
        var hubClient = await sfdHubClient.StartAsync().SuppressContextFlow();
        if (hubClient.ConnectionState != HostConnectionState.Connected)
        {
            Logger.TraceSource.Error($"Hub client failed to start, connection state: {hubClient.ConnectionState}");
            response.Status = MessageStatus.BadRequest;
            return response;
        }

        try
        {
            // Patches are reported as TargetedSystemUpdate and all other apps as App, using the
            // context's own manifest.
            var resourceType = deploymentObjectCache.IsPatch(context.ManifestId) ? RefreshDetailsResourceType.TargetedSystemUpdate : RefreshDetailsResourceType.App;
            var refreshAppDetails = new RefreshAppDetails
            {
                ProductCode     = context.ManifestId.ToString(),
                RefreshReason   = RefreshAppDetailsReason.DownloadUrlExpired,
                ResourceType    = resourceType,
                ResponseTimeout = 30
            };
            if (!string.IsNullOrEmpty(context.UserSid))
            {
                refreshAppDetails.UserId = context.UserSid;
            }

            // The request is sent under the name "RefreshAppDetails", and its content is converted
            // with Helpers.ToHubData.
            var message = new HubMessage { Name = "RefreshAppDetails", Content = Helpers.ToHubData(refreshAppDetails) };
            response = await hubClient.PublishRequestAsync(message).ConfigureAwait(false);
            // Only a Success status is logged as succeeded; a null reply counts as failed.
            var result = response?.Status == MessageStatus.Success ? "succeeded" : "failed";
            Logger.TraceSource.Information($"Sending RefreshAppDetails event {result} for {resourceType} {context.ManifestId} and operationId {context.OperationId}.");
        }
        catch (Exception ex)
        {
            Logger.TraceSource.Error($"Sending RefreshAppDetails event failed for app {context.ManifestId} and operationId {context.OperationId}: {ex}");
        }

        return response;
    }

    /// <summary>
    /// Sends an extended app status for final-state and reboot events. Unlike the other senders, a
    /// disabled flag returns false here. The app name is read from the "AppManifests" record, the
    /// status is mapped to a deployment status, and the result of the HubUtility send is returned.
    /// </summary>
    public async Task<bool> NotifyExAppStatusAsync(OperationContext context, ExecutionPlanEventId eventId, Guid manifestId, uint stateCode, ExExecutionState exExecState)
    {
        // Send ExAppStatus event only when SfdExtendedAppStatus is enabled
        if (!featureFlags.IsHubFeatureFlagEnabled("SfdExtendedAppStatus"))
        {
            Logger.TraceSource.Information("SfdExtendedAppStatus flag is not enabled, skip ExAppStatus notification.");
            return false;
        }

        // Only support two event id so far -- ExecutionPlan success and ExecutionPlan Reboot required
        if (eventId != ExecutionPlanEventId.DeploymentFinalState  && eventId != ExecutionPlanEventId.RebootRequired)
        {
            Logger.TraceSource.Error($"Unsupported event id {eventId} for app Id {manifestId.AsString()}");
            return false;
        }

        // Retrieve app name
        if (!StateStore.OpenRecord("AppManifests", manifestId.AsString(), true, out IStateRecord record))
        {
            Logger.TraceSource.Error($"Failed to open app manifest {manifestId}");
            return false;
        }

        string applicationName = string.Empty;
        using (record)
        {
            if (record.GetValue("Name", out applicationName) == false)
            {
                Logger.TraceSource.Error($"Failed to retrieve application name for app Id {manifestId}");
                return false;
            }
        }

        OperationStatus opStatus;
        // For Execution Plan Success event, we need to provide DEPLOYED as the current status. However, the status in operation context might still be PENDING_INSTALL.
        if (eventId == ExecutionPlanEventId.DeploymentFinalState)
        {
            // Passing Completed instead of the context's execution state produces the deployed
            // status for the success event.
            opStatus = OperationStatusExtensions.ToStatus(context.OperationType, stateCode, ExecutionPlanState.Completed, context.SuspendState);
        }
        else
        {
            opStatus = context.OperationStatus;
        }

        // The flag is true when manifestId is a dependency, meaning it differs from the context's
        // own manifest.
        DeploymentStatus deploymentStatus = hubUtility.UpdateDeploymentStatusFromStatus(opStatus, context.ManifestId != manifestId);

        // Notify LORDADEX sfd service using sfd hub client
        var exAppStatus = new ExAppStatus
                  {
                      ExecutionState  = exExecState,
                      ProductCode     = manifestId.ToString("B"),
                      ApplicationName = applicationName,
                      DeploymentStatus = deploymentStatus,
                      DeploymentType  = $"{context.OperationType}",
                      ReasonCode      = context.ExReasonCode,
                      Description     = context.ExDescription,
                      Timestamp       = context.ExTimestamp,
                      ResourceType    = deploymentObjectCache.IsPatch(manifestId) ? DeploymentResourceType.TargetedSystemUpdate : DeploymentResourceType.App

                  };

        return await hubUtility.SendExAppStatusAsync(exAppStatus).SuppressContextFlow();
    }

    /// <summary>
    /// Repeated calls do nothing once IsDisposed is set. Only an explicit dispose cancels and
    /// releases the token source, and Cancel(false) runs every registered callback before any
    /// exception is thrown.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!IsDisposed)
        {
            if (disposing)
            {
                cancellationTokenSource.Cancel(false);
                cancellationTokenSource.Dispose();
            }

            IsDisposed = true;
        }
    }
}
