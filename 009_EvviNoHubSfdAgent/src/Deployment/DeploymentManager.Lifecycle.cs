/*
 * Handles the lifecycle callbacks the operation queue raises for each execution plan. Nearly every
 * handler first looks up the plan's OperationContext in operationContexts and logs and returns
 * when none exists. Progress and token-expiry callbacks relay information to the notification
 * center. Sync and stop callbacks route state codes through SyncContext, which computes an
 * operation status for the manifest or one of its dependencies, writes the deployment record field
 * and can persist the serialized plan. OnStartExecutingAsync clears the deployment record before
 * notifying. OnStopExecutingAsync marks unstarted dependencies, persists, notifies, and then,
 * depending on the final plan state, sends status notifications and may remove cached apps.
 */
using System.Threading.Tasks;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using Diagnostics;
    using EvviNo.Hub.SfdAgent.Configuration;
    using EvviNo.Hub.SfdAgent.Common;
    using EvviNo.Hub.SfdAgent.Schemas;
    using EvviNo.Hub.HubApi.Apps;
    using EvviNo.Hub.Sdk.ClientPlatform.Api;
    using EvviNo.Hub.SfdAgent.Deployment.Runtime;
    using EvviNo.Hub.SfdAgent.LORDADEX;
    
    /// <summary>
    /// This completes the deployment management process initiated by the ProcessMessageQueue class
    /// by managing and tracking the deployment engine running on the operation queue, so the engine
    /// focuses on content delivery only.
    /// This has two parts:
    /// 1. deployment tracking - interacts with the deployment engine to provide tracking information
    ///                         and state management.
    /// 2. message emitting - sends interested parties status updates.
    /// </summary>
    public partial class DeploymentManager : OperationQueue, IDeploymentManager
    {
        /// <summary>
        /// Reports download progress for a plan. It does nothing when the plan has no context, and
        /// any exception is logged rather than thrown back to the engine.
        /// </summary>
        public override void OnDownloadProgress(IExecutionPlan executionPlan, Guid contentId, UInt64 bytesTransferred, UInt64 bytesTotal, SourceType sourceType, string sourceUrl)
        {
            try
            {
                if (operationContexts.TryGetValue(executionPlan, out var context))
                {
                    // Only the domain of the source URL is written to the log, not the full
                    // address.
                    Logger.TraceSource.Information(String.Format("Sending Download progress ContentId:{0}, Transferred:{1}, Total:{2}, SourceType:{3}, SourceUrl:{4}.",
                        contentId.ToString(), bytesTransferred, bytesTotal, sourceType,
                        Common.Security.UrlSanitizer.GetDomainName(sourceUrl)));

                    // An empty source URL leaves the previously recorded source type and URL
                    // unchanged, so progress ticks without a URL do not erase earlier source
                    // details.
                    if (!String.IsNullOrEmpty(sourceUrl))
                    {
                        context.DownloadSourceType = sourceType;
                        // The URL is kept on the context with any user credentials stripped from
                        // it.
                        context.SourceUrl = Common.Security.UrlSanitizer.StripUserCredentials(sourceUrl);
                    }

                    var itemStatusInfo = new ItemStatusInfo { Download = new ItemStatusInfo.DownloadInfo
                    {
                        ContentId = contentId,
                        BytesTransferred = bytesTransferred,
                        BytesTotal = bytesTotal
                    } };
                    // The returned task is not awaited, so this callback returns before delivery
                    // finishes, and exceptions raised inside that task are not caught by the catch
                    // below.
                    WS1NotificationCenter.NotifyWs1EventAsync(context, ExecutionPlanEventId.DownloadProgressNotify, context.ManifestId, itemStatusInfo).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }
        }

        /// <summary>
        /// Notify server about expiring tokens. This is deprecated.
        /// </summary>
        /// <param name="executionPlan">The operation's execution plan.</param>
        /// <returns>RefreshAppDetailsResult value.</returns>
        public override async Task<RefreshAppDetailsResult> OnUrlTokenExpiredAsync(IExecutionPlan executionPlan)
        {
            // Retry is the default result. It is returned when the feature flag is off, no context
            // exists, the response is neither success nor internal server error, the server's
            // appStatus is not one of the four listed, or an exception is caught.
            var result = RefreshAppDetailsResult.Retry;
            try
            {
                //Note: This feature is deactivated.
                if (!featureFlags.IsHubFeatureFlagEnabled("SfdRefreshContentManifest"))
                {
                    Logger.TraceSource.Information("Not sending RefreshAppDetails notify as the feature is disabled.");
                    return result;
                }

                // When no context is found, operationContext stays null, which is why the log line
                // below uses null-conditional access.
                if (operationContexts.TryGetValue(executionPlan, out var operationContext))
                {
                    var response = await WS1NotificationCenter.SendRefreshAppDetailsAsync(operationContext).ConfigureAwait(false);
                    if (response.Status == MessageStatus.Success)
                    {
                        result = RefreshAppDetailsResult.Success;
                    }
                    else if (response.Status == MessageStatus.InternalServerError)
                    {
                        // On an internal server error, the response body is read as an app status
                        // string and compared case-insensitively with four AppStatus names. For
                        // example, "appnotfound" matches AppNotFound.
                        var appStatus = response.Content.ExtractValue<string>();
                        Logger.TraceSource.Information($"Server returned appStatus {appStatus} for {operationContext.OperationId} {operationContext.ManifestId}.");
                        if (String.Equals(appStatus, AppStatus.AppNotFound.ToString(), StringComparison.OrdinalIgnoreCase) ||
                            String.Equals(appStatus, AppStatus.AppNotAssigned.ToString(), StringComparison.OrdinalIgnoreCase) ||
                            String.Equals(appStatus, AppStatus.AppBlocked.ToString(), StringComparison.OrdinalIgnoreCase) ||
                            String.Equals(appStatus, AppStatus.VersionNotPresentWithBundleId.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            // A matching status marks the app unmanaged and tells the engine to
                            // abort instead of retrying.
                            SetAppUnmanagedFlag(operationContext);
                            result = RefreshAppDetailsResult.Abort;
                        }
                    }
                }
                Logger.TraceSource.Information($"OnUrlTokenExpiredAsync returned {result} on {operationContext?.OperationId} {operationContext?.ManifestId}.");
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }
            return result;
        }

        /// <summary>
        /// Receive the notification of the OperationQueue.Enqueue call.
        /// This is received just before the operation is enqueued.
        /// </summary>
        /// <param name="executionPlan"> Id of executionPlan being initialized </param>
        public override void OnInitializing(IExecutionPlan executionPlan)
        {
            // Only the plan id is logged; no context is created or checked here.
            Logger.TraceSource.Information($"({executionPlan.Id})");
        }

        /// <summary>
        /// Forwards state code to ProcessMessageQueue and updates/reacts if state changed.
        /// </summary>
        /// <param name="executionPlan"> Id of executionPlan being initialized </param>
        /// <param name="dmId">Id of the deployment item</param>
        /// <param name="stateCode">Current state of the deployment item</param>
        public override async Task OnSyncContextAsync(IExecutionPlan executionPlan, Guid dmId, UInt32 stateCode)
        {
            // Forwards a state change without persisting it, then passes the same event to the
            // event sink if one is registered.
            try
            {
                if (!this.operationContexts.TryGetValue(executionPlan, out var context))
                {
                    Logger.TraceSource.Error($"No {nameof(OperationContext)} found for {nameof(ExecutionPlan)}: {executionPlan?.GetType().Name} ");
                    return;
                }

                // Passing save as false updates the in-memory status and writes the deployment
                // record field, but skips serializing the plan and saving the context.
                SyncContext(executionPlan, context, dmId, stateCode, false);
                if (GetEventSink(out var eventSink))
                {
                    await eventSink.OnEventAsync(context, ExecutionPlanEventId.SyncContext, dmId, stateCode).SuppressContextFlow();
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }
        }

        /// <summary>
        /// SyncContext should be called when context state changes.
        /// Resets dependencies in case of retry and computes new AppStatus code.
        /// </summary>
        /// <param name="executionPlan">Operation's execution plan.</param>
        /// <param name="context">Operation context.</param>
        /// <param name="dmId">Id of the deployment item that changes state.</param>
        /// <param name="state">State code of the deployment item.</param>
        /// <param name="save">Save the state in the database (default true).</param>
        public void SyncContext(IExecutionPlan executionPlan, OperationContext context, Guid dmId, UInt32 state, bool save = true)
        {
            // Returns without any change for a null plan or context, a disposed context, or an
            // empty item id. The null check runs first, so the IsDisposed test never sees a null
            // context.
            if (executionPlan == null || context == null || context?.IsDisposed == true || dmId.IsEmpty())
            {
                Logger.TraceSource.Error($"Invalid Arg.");
                return;
            }

            // The state belongs to the main app when the item id equals ManifestId; any other id
            // is treated as a dependency of it.
            var isParent = dmId == context.ManifestId;
            var hasRelated = !context.RelatedManifestId.IsEmpty();
            //Reset dependencies on retry of a failed operation
            if (isParent && hasRelated && StateExtensions.GetState(DeploymentState.ExecDeployment, state) == State.True)
            {
                Logger.TraceSource.Information($"Resetting state on {context.OperationId} {context.ManifestId} existing dependencies.");
                context.ResetDependencies();
            }

            // For the main app with a related dependency, any nonzero SuspendState is reported as
            // PendingState.Dependencies. Otherwise the context's own suspend state is used
            // unchanged.
            var suspendState = (context.SuspendState > 0 && isParent && hasRelated) ? PendingState.Dependencies : context.SuspendState;
            var execState = executionPlan.GetState();
            // The status is derived from the operation type, the item's state code, the current
            // plan state and the effective suspend state.
            var status = context.OperationType.ToStatus(state, execState, suspendState);

            Logger.TraceSource.Information($"app: {context.ManifestId.AsString(false)}, related: " +
                               $"{context.RelatedManifestId.AsString(true)}, status: {status}, suspend state: {context.SuspendState}");

            if (isParent)
            {
                // Only the main app's branch updates the context's own State and OperationStatus.
                context.State = state;
                context.OperationStatus = status;
            }
            else
            {
                // A dependency state makes that dependency the related manifest. Later logs and
                // OnStopExecutingAsync's suspend handling therefore refer to the most recently
                // reported dependency.
                context.RelatedManifestId = dmId;

                // Look up dependency context
                if (!context.GetOrAddDependency(dmId, out var dependency))
                {
                    Logger.TraceSource.Error($"Unable to GetOrAddDependency  OperationId: {context.OperationId}, DependencyId: {dmId}.");
                    return;
                }

                // Context will be disposed in the using block
                using (dependency)
                {
                    dependency.ParentManifestId = context.ManifestId;

                    dependency.OperationType = context.OperationType;
                    dependency.State = state;
                    dependency.OperationStatus = status;
                    Logger.TraceSource.Information($"{context.RelatedManifestId} - Dependency status code is: {dependency.OperationStatus}");
                }
            }
            
            // Writes the RunningOperationId record field, passing true when the state belongs to a
            // dependency rather than the main app.
            WriteDeploymentRecordField(context, "RunningOperationId", !isParent);
            // The execution state is refreshed from the plan after the record write, so a save
            // below stores the latest plan state.
            context.ExecutionState = executionPlan.GetState();

            if (save)
            {
                // The serialized plan is set on the context before Save, so the stored context and
                // plan match.
                context.SetSerializedPlan(executionPlan.Serialize());
                context.Save();
            }
        }

        /// <summary>
        /// Query service from related DeploymentManager.
        /// Service interfaces are defined in DeploymentServices.cs
        /// </summary>
        /// <typeparam name="T">Service type.</typeparam>
        /// <param name="executionPlan">Provides the operation's execution plan.</param>
        /// <param name="service">Output requested service instance.</param>
        /// <returns>Returns true when the service was found and assigned, false otherwise.</returns>
        public override bool OnQueryDeploymentServices<T>(IExecutionPlan executionPlan, out T service)
        {
            // Without a context, service is set to its default and false is returned. Otherwise
            // the lookup is delegated to the context.
            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                Logger.TraceSource.Error($"No {nameof(OperationContext)} found for {nameof(ExecutionPlan)}: {executionPlan?.GetType().Name} ");
                service = default;
                return false;
            }
            return context.GetService<T>(out service);
        }

        /// <summary>
        /// Handle the debug queue execution Start notification.
        /// Resets dependencies in case of retry and computes new AppStatus code.
        /// </summary>
        /// <param name="executionPlan">Provides the operation's execution plan.</param>
        public override async Task OnStartExecutingAsync(IExecutionPlan executionPlan)
        {
            // This handler has no try/catch, so exceptions from clearing the record or sending the
            // notification reach the caller.
            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                Logger.TraceSource.Error($"No {nameof(OperationContext)} found for {nameof(ExecutionPlan)}: {executionPlan?.GetType().Name} ");
                return;
            }

            Logger.TraceSource.Information($"Context: operation type = {context.OperationType}, operation status = {context.OperationStatus}");
            // A status other than None means an earlier run left progress, and it is logged as
            // eight hex digits, for example 0x00000001.
            if (context.OperationStatus != OperationStatus.None)
            {
                context.Log(0,$"Resuming from status code: 0x{(uint)context.OperationStatus:X8}");
            }

            //update SFD DeploymentRecord
            ClearDeploymentRecord(executionPlan, context);

            //reset extended reason
            context.ExReasonCode = ExReasonCode.None; //default value
            // The extended reason fields are reset before the Started notification, with a
            // round-trip "o" UTC timestamp, so the notification does not carry the previous run's
            // reason.
            context.ExDescription = "Execution started";
            context.ExTimestamp = DateTime.UtcNow.ToString("o");

            await WS1NotificationCenter.NotifyExAppStatusAsync(context, ExecutionPlanEventId.StartExecuting, context.ManifestId, context.State, ExExecutionState.Started).SuppressContextFlow();
        }

        /// <summary>
        /// Handle the debug queue execution Stop notification.
        /// Computes final dependency AppStatus code on suspend and sends notification on success or fail.
        /// </summary>
        /// <param name="executionPlan">Provides the operation's execution plan.</param>
        public override async Task OnStopExecutingAsync(IExecutionPlan executionPlan)
        {
            try
            {
                if (!operationContexts.TryGetValue(executionPlan, out var context))
                {
                    Logger.TraceSource.Error($"No {nameof(OperationContext)} found for {nameof(ExecutionPlan)}: {executionPlan?.GetType().Name} ");
                    return;
                }

                context.Log(0, $"{context.ManifestId} - suspend state: {context.SuspendState}, related id: {context.RelatedManifestId.AsString(true)}");

                IDeploymentManagerEvents eventSink;
                // The plan state is read once for the switch. Only Suspended and Aborted adjust
                // dependencies; any other state skips straight to syncing.
                var state = executionPlan.GetState();
                switch (state)
                {
                    case ExecutionPlanState.Suspended:
                        // Add Suspended Flag to all relevant depedencies
                        foreach (var dependency in context.Dependencies)
                        {
                            // A dependency with no operation part in its status has neither
                            // started nor finished. It gets the Suspended flag, plus Queued if its
                            // status still has no state part.
                            if (dependency.OperationStatus.GetOperation() == OperationStatus.None)
                            {
                                dependency.OperationStatus = dependency.OperationStatus.CombineWith(OperationStatus.DeploymentOperationSuspended);
                                if (dependency.OperationStatus.GetState() == OperationStatus.None)
                                {
                                    dependency.OperationStatus = dependency.OperationStatus.CombineWith(OperationStatus.DeploymentOperationQueued);
                                }

                                //Update App status based on Suspend state if context Id and dependent Id are same.
                                if (context.RelatedManifestId == dependency.ManifestId)
                                {
                                    dependency.OperationStatus = context.OperationType.ToStatus(dependency.State, executionPlan.GetState(), context.SuspendState);
                                    dependency.SuspendState = context.SuspendState;
                                }                             
                            }
                        }

                        break;
                    case ExecutionPlanState.Aborted:
                        foreach (var dependency in context.Dependencies)
                        {
                            // Neither started nor succeeded
                            if (dependency.OperationStatus.GetOperation() == OperationStatus.None)
                            {
                                // On abort, unstarted dependencies are marked Failed, plus Queued
                                // when no state part is present, so they report a final status.
                                dependency.OperationStatus = dependency.OperationStatus.CombineWith(OperationStatus.DeploymentOperationFailed);
                                if (dependency.OperationStatus.GetState() == OperationStatus.None)
                                {
                                    dependency.OperationStatus = dependency.OperationStatus.CombineWith(OperationStatus.DeploymentOperationQueued);
                                }
                            }
                        }

                        break;
                }

                // Re-syncs the main app with its current state and the default save, so its status
                // is recomputed and the plan is persisted after the dependency updates above.
                SyncContext(executionPlan, context, context.ManifestId, context.State);

                // A failed record write is only logged; the event sink and notifications still
                // run.
                if (! await WriteDeploymentRecordAsync(context).ConfigureAwait(false))
                {
                    Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - WriteDeploymentRecord failed");
                }

                if (GetEventSink(out eventSink))
                {
                    await eventSink.OnEventAsync(context, ExecutionPlanEventId.StopExecuting, context.ManifestId, context.State).SuppressContextFlow();
                }

                // The Ended notification is sent after the event sink, for every final plan state.
                await WS1NotificationCenter.NotifyExAppStatusAsync(context, ExecutionPlanEventId.StopExecuting, context.ManifestId, context.State, ExExecutionState.Ended).SuppressContextFlow();

                if (executionPlan.GetState().Equals(ExecutionPlanState.Suspended))
                {
                    context.Log(0,"Execution suspended.");
                    // Only PolicyDenied, InstallScheduled and NetworkConnectivity send a status
                    // notification here. Other suspend states end the method without one.
                    switch(context.SuspendState)
                    {
                        case PendingState.PolicyDenied:
                        {
                            // PolicyDenied reports against SuspendStateRelatedCmId with false.
                            // When that id is null, an error is logged and no notification is
                            // sent.
                            if (context.SuspendStateRelatedCmId == null)
                            {
                                Logger.TraceSource.Error($"AppId: {context.ManifestId} OperationId: {context.OperationId} - {context.SuspendState} SuspendStateRelatedCmId is NULL!");
                                return;
                            }

                            await SendNotificationStatusAsync(context, false, (Guid)context.SuspendStateRelatedCmId).SuppressContextFlow();
                            return;
                        }
                        case PendingState.InstallScheduled:
                        case PendingState.NetworkConnectivity:
                        {
                            // These two pending states send the status with true for the main
                            // app's own id.
                            await SendNotificationStatusAsync(context, true, context.ManifestId).SuppressContextFlow();
                            return;
                        }
                    }
                }
                else if ((executionPlan.GetState().Equals(ExecutionPlanState.Completed)) ||
                         (executionPlan.GetState().Equals(ExecutionPlanState.Aborted)))
                {
                    //set cache dir permissions to user
                    if (!String.IsNullOrEmpty(context.UserSid))
                    {
                        // Cache directory permissions are set for the user only when a user SID is
                        // known.
                        SetBasicPermissionsForCacheDir(context, context.ManifestId);
                    }

                    // Completed and aborted plans both send the final status with true for the
                    // main app.
                    await SendNotificationStatusAsync(context, true, context.ManifestId).SuppressContextFlow();

                    if (executionPlan.GetState().Equals(ExecutionPlanState.Aborted))
                    {
                        context.Log(0,"Execution aborted.");
                    }
                    else
                    {
                        // Only a completed context is marked DeleteOnClose; an aborted one keeps
                        // its data.
                        context.DeleteOnClose();
                        context.Log(0,"Execution completed.");
                    }
                   

                    // Cache cleanup runs on both completion and abort when the
                    // DeleteCacheOnComplete flag is set or the operation is an uninstall, unless
                    // the UnmanageDoNotAutoRemoveApps policy is set.
                    if (context.OperationFlags.HasFlag(OperationFlags.DeleteCacheOnComplete) || context.OperationType == OperationType.Uninstall)
                    {
                        if (!this.sfdPolicies.IsPolicySet(SfdConstants.PolicyNames.UnmanageDoNotAutoRemoveApps))
                        {
                            // The main app is removed with false, and then each dependency id is
                            // removed with true.
                            DeleteAppWithNoReferenceFromCache(context, context.ManifestId, false);

                            //Check for dependencies
                            if (context.Dependencies != null)
                            {
                                foreach (var dependentId in context.Dependencies.Select(d => d.ManifestId))
                                {
                                    DeleteAppWithNoReferenceFromCache(context, dependentId, true);
                                }
                            }
                        }
                    }
                }               
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }
        }

        /// <summary>
        /// Handle the debug queue execution Rollback notification.
        /// </summary>
        /// <param name="executionPlan">Provides the operation's execution plan.</param>
        public override void OnStartRollback(IExecutionPlan executionPlan)
        {
            try
            {
                if (!operationContexts.TryGetValue(executionPlan, out var context))
                {
                    Logger.TraceSource.Error($"No {nameof(OperationContext)} found for {nameof(ExecutionPlan)}: {executionPlan?.GetType().Name} ");
                    return;
                }
                // Only logs the rollback start; no context state is changed.
                context.Log(0,"Starting Rollback");
            }
            catch (Exception e)
            {

                Logger.TraceSource.Error(e);
            }
        }


        /// <summary>
        /// Handle the end to a rollback.
        /// </summary>
        /// <param name="executionPlan">Provides the operation's execution plan.</param>
        public override void OnStopRollback(IExecutionPlan executionPlan)
        {
            try
            {
                if (!operationContexts.TryGetValue(executionPlan, out var context))
                {
                    Logger.TraceSource.Error($"No {nameof(OperationContext)} found for {nameof(ExecutionPlan)}: {executionPlan?.GetType().Name} ");
                    return;
                }

                // Only logs the end of the rollback; the plan state is persisted in
                // OnAfterRollback instead.
                context.Log(0,"Finishing Rollback");
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }
        }
        
        /// <summary>
        /// Handle the post processing after a rollback step performed.
        /// </summary>
        /// <param name="executionPlan">Provides the operation's execution plan.</param>
        public override void OnAfterRollback(IExecutionPlan executionPlan)
        {
            try
            {
                if (executionPlan == null)
                {
                    // This exception is caught by the catch below and logged, so a null plan ends
                    // the method without further work.
                    throw new ArgumentNullException(nameof(executionPlan));
                }

                if (!operationContexts.TryGetValue(executionPlan, out var context))
                {
                    Logger.TraceSource.Error($"No {nameof(OperationContext)} found for {nameof(ExecutionPlan)}: {executionPlan?.GetType().Name} ");
                    return;
                }

                // After each rollback step, the plan state and serialized plan are saved, so the
                // stored context reflects how far the rollback has progressed.
                context.ExecutionState = executionPlan.GetState();
                context.SetSerializedPlan(executionPlan.Serialize());
                context.Save();

                Logger.TraceSource.Information(
                    $"{context.ManifestId} - Leaving. Plan: {executionPlan?.GetType().Name}, Status: {context.OperationStatus}, Current Dependency: {context.RelatedManifestId.AsString(true)}");
            }
            catch (Exception e)
            {

                Logger.TraceSource.Error(e);
            }
        }
    }
}
