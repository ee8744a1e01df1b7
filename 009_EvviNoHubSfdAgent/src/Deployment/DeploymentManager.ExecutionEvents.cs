using System;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Net;
using EvviNo.Hub.SfdAgent.LORDADEX;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public partial class DeploymentManager : OperationQueue, IDeploymentManager
    {
        /// <summary>
        /// Called from a background thread after an execution plan completes execution. The implementation of this
        /// method should handle setting the operation level state and suspending the queue if rebooting is necessary.
        /// </summary>
        /// <param name="executionPlan">The execution plan.</param>
        /// <param name="dmId">Guid of the app being installed.</param>
        /// <param name="stateCode">The state code resulting from executing the execution plan.</param>
        public override async Task OnAfterExecutionAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode)
        {
            try
            {
                if (executionPlan == null)
                {
                    Logger.TraceSource.Error("ExecutionPlan is null in OnAfterExecutionAsync.");
                    return;
                }

                OperationContext context;
                if (!operationContexts.TryGetValue(executionPlan, out context))
                {
                    Logger.TraceSource.Error("No OperationContext found for ExecutionPlan: " + executionPlan.GetType().Name + " ");
                    return;
                }

                SyncContext(executionPlan, context, dmId, stateCode, false);

                // Synchronize ProcessExitCode to OperationContext
                if (executionPlan.ExStatus.ProcessExitCode != null)
                    context.ProcessExitCode = executionPlan.ExStatus.ProcessExitCode.Value;

                // Send install failure notification to user for a patch install operation that is either
                // suspended pending install or whose execution failed.
                //
                // Patch install is suppressed by the UEM. In that case, given installer execution step is successful,
                // the deployment operation FinalState will be set to Aborted.
                //
                // If SuspendState is "PendingInstall" and deployment is successful in install phase (no need to check
                // explicitly), Install operation will be aborted by the UEM.
                if (DeploymentObjectCache.IsPatch(context.ManifestId) && dmId == context.ManifestId 
                        && context.OperationType == OperationType.Install
                        && (context.SuspendState == PendingState.InstallScheduled ||
                            DeploymentState.ExecDeployment.GetState(stateCode) == State.False))
                {
                    await WS1NotificationCenter.NotifyWs1EventAsync(context, ExecutionPlanEventId.ExecutionFailed, dmId, stateCode).ConfigureAwait(false);
                }

                // Send MD completion event to UWM
                if (DeploymentState.FirstDetection.GetState(context.State) == State.True && DeploymentState.ExecDeployment.IsDone(context.State))
                {
                    // If first-detection is successful, mark that install notification is to be suppressed
                    if (DeploymentState.ExecDeployment.GetState(context.State) == State.Unstarted && context.OperationType == OperationType.Install)
                    {
                        Logger.TraceSource.Information($"FirstDetection is successful for app {dmId} install, set SuppressNotificationForInstall flag.");
                        context.OperationFlags |= OperationFlags.SuppressNotificationForInstall;
                    }

                    // Send MD completion event to UWM; Don't have application context available here for successfully installed application
                    // So have to send EX notification & rely on APP notification
                    await WS1NotificationCenter.NotifyWs1EventAsync(
                                                        context,
                                                        ExecutionPlanEventId.AfterExecution,
                                                        dmId).ConfigureAwait(false);
                }

                // Send more relevant status to user notification center & also to EX channel
                await NotifyExAppStatusAsync(executionPlan, context,
                    ExecutionPlanEventId.AfterExecution,
                    dmId, stateCode, ExExecutionState.InProgress).SuppressContextFlow();

                // Additional per-device event notification to workspace
                if (GetEventSink(out IDeploymentManagerEvents sink))
                    await sink.OnEventAsync(context, ExecutionPlanEventId.AfterExecution, dmId, stateCode).SuppressContextFlow();

                await OnExecutionRollbackFinalAsync(executionPlan, context, ExecutionPlanEventId.AfterExecution, dmId, stateCode).SuppressContextFlow();

            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }
        }

        /// <summary>
        /// Called from a background thread before an execution plan starts execution. The implementation of this
        /// method should handle sending the start notifications for the execution.
        /// </summary>
        /// <param name="executionPlan">The execution plan.</param>
        /// <param name="dmId">Guid of the app being installed.</param>
        /// <param name="stateCode">The current state code of the execution plan.</param>
        public override async Task OnBeforeExecutionAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode)
        {
            if (!operationContexts.TryGetValue(executionPlan, out OperationContext context))
            {
                Logger.TraceSource.Error("No OperationContext found for ExecutionPlan: " + executionPlan.GetType().Name + " ");
                return;
            }

            if (!executionPlan.ExStatus.SkipNotification)
            {
                // Send start notification to workspace for the execution
                await NotifyExAppStatusAsync(executionPlan, context,
                    ExecutionPlanEventId.BeforeExecution,
                    dmId, stateCode, ExExecutionState.InProgress).SuppressContextFlow();
            }
            else
            {
                //Store flag to report status in the post execution
                executionPlan.ExStatus.SkipNotification = false;
            }

            await OnExecutionRollbackFinalAsync(executionPlan, context, ExecutionPlanEventId.BeforeExecution, dmId, stateCode).SuppressContextFlow();

            // Additional per-device event notification to workspace
            if (GetEventSink(out IDeploymentManagerEvents sink))
                await sink.OnEventAsync(context, ExecutionPlanEventId.BeforeExecution, dmId, stateCode).SuppressContextFlow();
        }

        /// <summary>
        /// Called from a background thread when a deployment operation reaches its final state. The implementation of
        /// this method should handle sending the final state notifications for the operation.
        /// </summary>
        /// <param name="executionPlan">The execution plan.</param>
        /// <param name="dmId">Guid of the app being installed.</param>
        /// <param name="stateCode">The final state code of the execution plan.</param>
        public override async Task OnDeploymentFinalStateAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode)
        {
            try
            {
                if (!operationContexts.TryGetValue(executionPlan, out OperationContext context))
                {
                    Logger.TraceSource.Error("No OperationContext found for ExecutionPlan: " + executionPlan?.GetType().Name + " ");
                    return;
                }

                SyncContext(executionPlan, context, dmId, stateCode, false);

                // Send final state for this deployment operation
                await NotifyExAppStatusAsync(executionPlan, context,
                    ExecutionPlanEventId.DeploymentFinalState,
                    dmId, stateCode, ExExecutionState.FinalTransition).SuppressContextFlow();

                // Let also additional per-device event notifications to workspace
                if (GetEventSink(out IDeploymentManagerEvents sink))
                    await sink.OnEventAsync(context, ExecutionPlanEventId.DeploymentFinalState, dmId, stateCode).SuppressContextFlow();

                await OnExecutionRollbackFinalAsync(executionPlan, context, ExecutionPlanEventId.DeploymentFinalState, dmId, stateCode).SuppressContextFlow();

            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }
        }

        /// <summary>
        /// Called from a background thread after the countdown timer has reached zero. The implementation of this
        /// method should handle setting the operation level deferral state.
        /// </summary>
        /// <param name="executionPlan">The execution plan being deferred.</param>
        /// <param name="dmId">Guid of the app being installed.</param>
        /// <returns>True if the execution plan can be deferred otherwise false.</returns>
        public override bool OnExecutionDeferral(IExecutionPlan executionPlan, Guid dmId)
        {
            try
            {
                if (!operationContexts.TryGetValue(executionPlan, out OperationContext context))
                {
                    Logger.TraceSource.Error("No OperationContext found for ExecutionPlan: " + executionPlan.GetType().Name + " ");
                    return false;
                }

                context.DeferralCurrentCountTime = DateTime.UtcNow;
                context.DeferralCurrentCount++;

                context.Log(0, $"{context.ManifestId}: Deferral attempt {context.DeferralCurrentCount}. Suspending for " +
                    $"{context.DeferralInterval} hours.");

                // Modify execution plan description to mention the deferral.
                executionPlan.ExStatus.Description += $", deferral attempt {context.DeferralCurrentCount}, suspending for {context.DeferralInterval} hours";

                // Convert to milliseconds.
                uint milliseconds = context.DeferralInterval * 60 * 60 * 1000;
                context.Suspend(PendingState.ExecDeferred, milliseconds);

                executionPlan.Suspend();
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Required called from a background thread by a deployment execution plan before executing an action that
        /// would require a reboot.
        /// </summary>
        /// <param name="executionPlan">The execution plan requiring the reboot</param>
        /// <param name="dmId">Guid of the app being installed.</param>
        /// <param name="performReboot">true if this method should perform a reboot otherwise false</param>
        /// <returns>For background reboot, true.</returns>
        public override bool OnRebootRequired(IExecutionPlan executionPlan, Guid dmId, bool performReboot)
        {
            try
            {
                // Search for an operation matching our execution plan
                if (!operationContexts.TryGetValue(executionPlan, out OperationContext context))
                {
                    Logger.TraceSource.Error("No OperationContext found for ExecutionPlan: " + executionPlan?.GetType().Name + " ");
                    return false;
                }

                // Check for reboot-suppress flag in operation
                if (context.OperationFlags.HasFlag(OperationFlags.IgnoreReboots))
                {
                    Logger.TraceSource.Information("Operation flag indicate that reboot requests be suppressed.");
                    return false;
                }

                Logger.TraceSource.Information($"Suspending operation: {context.OperationId.AsString(false)}, dmid: {dmId.AsString(false)}, reboot: {performReboot}");
                context.Suspend(PendingState.Reboot);

                executionPlan.Suspend();

                if (performReboot && !featureFlags.IsHubFeatureFlagEnabled("EnhancedRebootToast", false))
                {
                    if (!StateStore.OpenRecord("AppManifests", dmId.AsString(false), true, out IStateRecord manifests))
                    {
                        Logger.TraceSource.Error("OpenRecord failed.");
                        return false;
                    }

                    using (manifests)
                    {
                        if (!manifests.GetValue("Name", out string appName))
                        {
                            Logger.TraceSource.Error("ReadString failed.");
                            return false;
                        }

                        (Guid dmid, string appName, uint status)[] apps = new (Guid dmid, string appName, uint status)[]
                        {
                            (dmId, appName , (uint)context.OperationStatus),
                        };

                        if (!reboot.GetRestartOptions(dmId, out (TimeSpan ApplyBySpan, uint timeout) restartOptions))
                        {
                            Logger.TraceSource.Error("GetRestartOptions failed.");

                            if (!reboot.AppsRequireReboot(apps, RebootFlags.Now, 300, null))
                            {
                                Logger.TraceSource.Error("AppsRequireReboot failed.");
                                return false;
                            }

                            context.Log(0, "%S Rebooting Now.");
                            return true;
                        }

                        context.Log(0,
                            $"{context.ManifestId} Sending reboot required notice. days: {restartOptions.ApplyBySpan.Days}, hours: {restartOptions.ApplyBySpan.Hours}, minutes: {restartOptions.ApplyBySpan.Minutes}, seconds: {restartOptions.ApplyBySpan.Seconds}, timeout: {restartOptions.timeout}.");

                        DateTime dt = DateTime.UtcNow;
                        dt = dt.Add(restartOptions.ApplyBySpan);

                        if (!reboot.AppsRequireReboot(apps, RebootFlags.None, (int)restartOptions.timeout, dt))
                        {
                            Logger.TraceSource.Error("AppsRequireReboot failed.");
                            return false;
                        }

                        Logger.TraceSource.Information("Reboot request sent. operation: " + context.OperationId.AsString(false) + ", dmid: " + dmId.AsString(false));
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Called from a background thread when the execution plan encounters a fatal error.
        /// IExecutionPlan.Execute() might return true even if the execution plan encounters a fatal error.
        /// </summary>
        /// <param name="executionPlan">The execution plan reporting the error.</param>
        /// <param name="dmId">Guid of the app being installed.</param>
        /// <param name="isDependency">Applies only to 'omaPkgHeader' and 'omaPkgManifest'. if not false, set last error internally to dependency context.</param>
        /// <param name="error">The error code.</param>
        /// <param name="errorDesc">A description of the error.</param>
        public override void OnFatalError(IExecutionPlan executionPlan, Guid dmId, bool isDependency, int error, string errorDesc)
        {
            try
            {
                // Search for an operation matching our execution plan
                if (!operationContexts.TryGetValue(executionPlan, out OperationContext context))
                {
                    Logger.TraceSource.Error("No OperationContext found for ExecutionPlan: " + executionPlan?.GetType().Name + " ");
                    return;
                }

                // If this is within a dependency, then the error should get set in the dependency context
                if (isDependency)
                {
                    // Get the right operation context to save the error state in that matches the execution plan
                    if (!context.GetOrAddDependency(dmId, out DependencyContext depContext))
                    {
                        Logger.TraceSource.Error($"Unable to get dependency {dmId} in operation {context.OperationId}!");
                        return;
                    }

                    depContext.LastError = error;
                    depContext.LastErrorDesc = errorDesc;
                }
                else
                {
                    context.LastError = error;
                    context.LastErrorDesc = errorDesc;
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }
        }

        /// <summary>
        /// Called from a background thread to determine if a download should be attempted at this time. The
        /// implementation of this method's primary focus is the network condition prior to attempting to download
        /// a content.
        /// </summary>
        /// <param name="executionPlan">The execution plan requiring the network.</param>
        /// <returns>True if network is available.</returns>
        public override bool OnQueryCanDownload(IExecutionPlan executionPlan)
        {
            try
            {
                // Search for an operation matching our execution plan
                if (!operationContexts.TryGetValue(executionPlan, out OperationContext context))
                {
                    Logger.TraceSource.Error("No OperationContext found for ExecutionPlan: " + executionPlan?.GetType().Name + " ");
                    return false;
                }

                if (Network.GetIsNetworkAvailable())
                    return true;

                context.Suspend(PendingState.NetworkConnectivity);
                executionPlan.Suspend();
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Called from a background thread after a download attempt has failed. The implementation of this method's
        /// primary focus is handling download failures based on the status code that was returned from the content service.
        /// </summary>
        /// <param name="executionPlan">The execution plan that failed.</param>
        /// <param name="dmId">Guid of the app being installed.</param>
        /// <param name="cmId">Guid of the content being downloaded.</param>
        /// <param name="status">HTTP return status.</param>
        /// <returns>True if the execution plan can de detained, otherwise false.</returns>
        public override bool OnDownloadFailed(IExecutionPlan executionPlan, Guid dmId, Guid cmId, uint status)
        {
            uint retryInterval = RetryStatus.GetRetryInterval(status);
            uint retryCount = RetryStatus.GetRetryCount(status);
            ItemStatusInfo itemStatusInfo;
            String itemStatus;

            try
            {
                // Search for an operation matching our execution plan.
                if (!operationContexts.TryGetValue(executionPlan, out OperationContext context))
                {
                    Logger.TraceSource.Error("No OperationContext found for ExecutionPlan: " + executionPlan.GetType().Name + " ");
                    return false;
                }

                // Check if maximum download failure attempts reached.
                if (context.DownloadFailureCount++ >= retryCount)
                {
                    context.Log(0, $"{context.ManifestId}: Download attempt {context.DownloadFailureCount} of {retryCount + 1} failed. Maximum attempts reached. Aborting.");

                    // Modify execution plan description to mention the download failures.
                    executionPlan.ExStatus.Description += $", download attempt {context.DownloadFailureCount} of {retryCount + 1} failed, maximum attempts reached";
                    executionPlan.ExStatus.SealTimestamp();
                    return false;
                }

                itemStatus = "Unknown";
                if (!Network.GetIsNetworkAvailable())
                {
                    context.Log(0, $"{context.ManifestId}: Download attempt {context.DownloadFailureCount} of {retryCount + 1} failed. Suspending until network is available.");

                    // Modify execution plan description to mention the download failures.
                    executionPlan.ExStatus.Description += $", download attempt {context.DownloadFailureCount} of {retryCount + 1} failed, suspending until network is available";
                    context.Suspend(PendingState.NetworkConnectivity);
                    itemStatus = "Network not available";
                }
                else if (ExecutionStatus.UrlExpired.IsIn(status))
                {
                    context.Log(0, $"{context.ManifestId}: Download attempt {context.DownloadFailureCount} of {retryCount + 1} failed. " +
                        $"Suspending for {retryInterval} seconds due to expired URL in the content manifest.");

                    // Modify execution plan description to mention the download failures.
                    executionPlan.ExStatus.Description += $", download attempt {context.DownloadFailureCount} of {retryCount + 1} failed, suspending for {retryInterval} " +
                           $"seconds due to expired URL in the content manifest";
                    context.Suspend(PendingState.UrlExpired, retryInterval * 1000, cmId);
                    itemStatus = "URL expired";
                }
                else
                {
                    context.Log(0, $"{context.ManifestId}: Download attempt {context.DownloadFailureCount} of {retryCount + 1} failed. Suspending for {retryInterval} seconds.");

                    // Modify execution plan description to mention the download failures.
                    executionPlan.ExStatus.Description += $", download attempt {context.DownloadFailureCount} of {retryCount + 1} failed, suspending for {retryInterval} seconds";
                    context.Suspend(PendingState.DownloadRetry, retryInterval * 1000, cmId);
                }

                executionPlan.ExStatus.SealTimestamp();
                executionPlan.Suspend();

                // Send download error status so that UEM can update install status
                itemStatusInfo = new ItemStatusInfo
                {
                    Download = new ItemStatusInfo.DownloadInfo
                    {
                        ContentId = cmId,
                        BytesTransferred = 0,
                        BytesTotal = 0,
                        ErrorMessage = itemStatus
                    }
                };
                WS1NotificationCenter.NotifyWs1EventAsync(
                                context,
                                ExecutionPlanEventId.DownloadFailed,
                                context.ManifestId,
                                itemStatusInfo
                                ).Forget();

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }

            return false;
        }
    }
}
