/*
 * These overrides answer the execution engine's questions about a running plan by first looking up
 * that plan's OperationContext in operationContexts. When no context is found, each one logs an
 * error and returns a fallback: false, PendingState.None, 0, or true for rollback.
 * OnQueryCanExecuteAsync applies its gates in a fixed order: UEM deferral, an elapsed deferral,
 * dependency status, operation type, and finally the install schedule window. If the install falls
 * outside the window, it suspends the context and the plan. The other queries read OperationFlags,
 * the app state record or the deployment record. OnExecutionFailed counts failures on the context
 * and decides between a timed retry suspension and giving up.
 */
using System;

using Newtonsoft.Json;
using HubApi = EvviNo.Hub.HubApi;

using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Concurrent;

using EvviNo.Hub.SfdAgent.Configuration;

using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Extensions;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public partial class DeploymentManager : OperationQueue, IDeploymentManager
    {
        /// <summary>
        /// Returns true only when every gate passes; any false leaves the plan unexecuted. An
        /// exception is logged and also yields false.
        /// </summary>
        public override async System.Threading.Tasks.Task<bool> OnQueryCanExecuteAsync(IExecutionPlan executionPlan, bool isDependency)
        {
            try
            {
                if (!operationContexts.TryGetValue(executionPlan, out var context))
                {
                    Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                    return false;
                }

                // One timestamp is captured so the deferral check and the schedule-window check
                // judge the same instant.
                var now = DateTime.UtcNow;

                // The deferral query runs before anything else. If it returns false, the method
                // returns immediately, and no reason fields or save happen at this level.
                var canExecute = await QueryCanUemAppDeferralExecuteAsync(context, executionPlan, now).ConfigureAwait(false);

                if (!canExecute)
                {
                    Logger.TraceSource.Information("UEM AppDeferral - Do not execute plan now.");
                    return false;
                }

                // Reaching here with UseUemDeferral set means the deferral allowed execution. The
                // method records ExecUemDeferred, persists it, notifies, and returns true without
                // consulting the install schedule window.
                if (context.UseUemDeferral)
                {
                    context.ExReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.ExecUemDeferred;
                    context.ExDescription = "Executing deferred app deployment now";
                    context.ExTimestamp = DateTime.UtcNow.ToString("o");

                    context.Save();

                    Logger.TraceSource.Information("UEM AppDeferral window has elapsed - can execute now.");

                    await WS1NotificationCenter.NotifyExAppStatusAsync(context, ExecutionPlanEventId.DeploymentDeferralNotify, context.ManifestId, context.State, EvviNo.Hub.HubApi.Apps.ExExecutionState.InProgress).SuppressContextFlow();
                    return true;
                }

                // Dependency plans bypass the operation-type and schedule-window checks below.
                if (isDependency)
                {
                    Logger.TraceSource.Information($"Executing now! isDependency = {isDependency}");
                    return true;
                }

                // Only Install operations are held to the schedule window; uninstall and any other
                // type proceed immediately.
                if (context.OperationType != OperationType.Install)
                {
                    Logger.TraceSource.Information($"Operation is {context.OperationType} - can execute now.");
                    return true;
                }

                if (IsOperationAllowed(context, TimeWindow.Model.ActionKind.INSTALL, now))
                {
                    context.Log(0, $"{context.ManifestId}: Current time is within the allowed schedule window.");
                    return true;
                }

                // Outside the window, the reason fields are set before Suspend and Save, so the
                // persisted context carries ExecInstallScheduled and this description.
                const string exDescription = "Install operation suspended because current time is outside the allowed schedule window.";
                context.Log(0, $"{context.ManifestId}: {exDescription}");

                context.ExReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.ExecInstallScheduled;
                context.ExDescription = exDescription;
                context.ExTimestamp = DateTime.UtcNow.ToString("o");

                // Suspend this execution plan context and the execution plan itself
                context.Suspend(PendingState.InstallScheduled, 0, null);
                // The context is suspended with PendingState.InstallScheduled and a 0 delay, which
                // OnQuerySuspendState later reports. The plan itself is suspended too, using
                // null-conditional access.
                executionPlan?.Suspend();

                context.Save();

                // The status notification reports InProgress even though the plan has just been
                // suspended.
                await WS1NotificationCenter.NotifyExAppStatusAsync(context, ExecutionPlanEventId.DeploymentDeferralNotify, context.ManifestId, context.State, EvviNo.Hub.HubApi.Apps.ExExecutionState.InProgress).SuppressContextFlow();
                
                return false;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }
            // Reached only after a caught exception.
            return false;
        }

        /// <summary>
        /// Has no try/catch. It returns whatever state the last context.Suspend stored, such as
        /// InstallScheduled or ExecRetry.
        /// </summary>
        public override PendingState OnQuerySuspendState(IExecutionPlan executionPlan)
        {
            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                return PendingState.None;
            }

            return context.SuspendState;
        }

        public override bool OnQueryAllowUserInstall(IExecutionPlan executionPlan)
        {
            try
            {
                if (!operationContexts.TryGetValue(executionPlan, out var context))
                {
                    Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                    return false;
                }

                // HasFlag is true only when every bit of AllowUserInstall is set in
                // OperationFlags.
                var value = context.OperationFlags.HasFlag(OperationFlags.AllowUserInstall);

                Logger.TraceSource.Verbose($"Operation flag AllowUserInstall: {value}");

                return value;
            }
            catch (Exception exception)
            {
                Logger.TraceSource.Error(exception);
            }
            return false;
        }

        public override bool OnQueryIsRequiredApp(IExecutionPlan executionPlan)
        {
            try
            {
                if (!operationContexts.TryGetValue(executionPlan, out var context))
                {
                    Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                    return false;
                }

                // Returns whether MarkAppRequired is set; a missing context or an exception
                // reports the app as not required.
                return context.OperationFlags.HasFlag(OperationFlags.MarkAppRequired);
            }
            catch (Exception exception)
            {
                Logger.TraceSource.Error(exception);
            }
            return false;
        }

        public override bool OnQueryHideNotifications(IExecutionPlan executionPlan)
        {
            try
            {
                if (!operationContexts.TryGetValue(executionPlan, out var context))
                {
                    Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                    return false;
                }

                var opType = context.OperationType;

                // operation == install, and user config's hide notifications flags..
                if (opType == OperationType.Install && context.OperationFlags.HasFlag(OperationFlags.SuppressNotificationForInstall))
                {
                    Logger.TraceSource.Information($"Hide Notifications enabled during install for {context.ManifestId}");
                    return true;
                }

                if (opType == OperationType.Uninstall)
                {
                    // A context without a user SID reads the app record under the system SID
                    // instead.
                    var userSid = string.IsNullOrEmpty(context.UserSid) ? Security.Sids.GetSystemSid() : context.UserSid;

                    // Open App Record
                    if (!StateStore.OpenRecord(userSid, context.ManifestId.AsString(), false, out var rec))
                    {
                        Logger.TraceSource.Error($"{context.ManifestId} - Open App Record failed for user {userSid} during uninstall operation.");
                        return false;
                    }

                    // The using block disposes the record on every return path inside it,
                    // including the read failure.
                    using (rec)
                    {
                        // read install count in app state rec
                        if (!rec.GetValue("InstallCount", out uint installCount))
                        {
                            Logger.TraceSource.Warning($"Failed to read InstallCount during uninstall operation for app {context.ManifestId}!");
                            return false;
                        }

                        // For uninstall, the hide decision comes from the stored InstallCount
                        // value as interpreted by InstallCountFlags, not from OperationFlags.
                        if (InstallCountFlags.IsHideNotifications(installCount))
                        {
                            Logger.TraceSource.Information($"Hide Notifications enabled during uninstall for {context.ManifestId}");
                            return true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.TraceSource.Error(exception);
            }
            // Installs without the suppress flag, other operation types, and uninstalls whose
            // check fails all end here with false.
            return false;
        }

        public override uint OnQueryInstallCount(IExecutionPlan executionPlan)
        {
            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                return 0;
            }

            // The return value of GetDeploymentCount is ignored, so the caller gets whatever
            // installCount it set through the out parameter.
            GetDeploymentCount(context, out var installCount);

            return installCount;
        }

        public override uint OnQueryDependencyInstallCount(IExecutionPlan executionPlan, Guid dmId)
        {
            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                return 0;
            }

            // On failure the error is only logged; installCount is still returned as
            // GetDeploymentCount left it.
            if (!GetDeploymentCount(context, dmId, true, out var installCount))
            {
                Logger.TraceSource.Error($"GetDeploymentCount(context: {context.ManifestId}, {dmId}) failed.");
            }

            return installCount;
        }

        public override bool OnQueryReferencedDependencies(IExecutionPlan executionPlan, out IEnumerable<Guid> dependencies)
        {
            // The out parameter is null on every early false return, so callers must check the
            // result before using dependencies.
            dependencies = null;

            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                return false;
            }

            Logger.TraceSource.Information($"OpenDeploymentRecord context: {context.ManifestId}");
            if (!OpenDeploymentRecord(context, out var rec, false, true))
            {
                Logger.TraceSource.Error($"OpenDeploymentRecord failed!");
                return false;
            }

            // Disposes the deployment record once its referenced dependencies have been read.
            using (rec)
            {
                return rec.GetReferencedDependencies(out dependencies);
            }
        }

        public override bool OnQueryAllowRollback(IExecutionPlan executionPlan)
        {
            if (!operationContexts.TryGetValue(executionPlan, out var context))
            {
                Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                // A missing context defaults to allowing rollback, the opposite of the other
                // queries' fallbacks.
                return true;
            }

            // Rollback is refused only when both conditions hold: an Uninstall operation and the
            // IgnoreRollback flag.
            if (context.OperationType == OperationType.Uninstall &&
                    context.OperationFlags.HasFlag(OperationFlags.IgnoreRollback))
            {
                Logger.TraceSource.Information($"Ignore rollback enabled during uninstall for {context.ManifestId}");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returning true means the plan has been suspended for a timed retry. Returning false
        /// means no retry, whether attempts ran out, the context was missing, or an exception
        /// occurred.
        /// </summary>
        public override bool OnExecutionFailed(IExecutionPlan executionPlan, Guid dmId, uint retryInterval, uint retryCount, uint status)
        {
            try
            {
                if (!operationContexts.TryGetValue(executionPlan, out var context))
                {
                    Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan.GetType().Name} ");
                    return false;
                }

                // This is a clean condition to error on.
                if (!ExecutionStatus.Deferred.IsIn(status))
                {
                    // Post-increment compares the old count and then raises it. With retryCount 2,
                    // the first and second failures (old counts 0 and 1) retry. The third failure
                    // (old count 2) aborts and logs "attempt 3 of 3". Deferred statuses skip this
                    // block, so they never consume an attempt.
                    if ((context.ExecFailureCount++ >= retryCount))
                    {
                        context.Log(0, $"{context.ManifestId}: Execution attempt {context.ExecFailureCount} of {retryCount + 1} failed. Maximum attempts reached. Aborting.");

                        // Appends to the plan's existing status description rather than replacing
                        // it.
                        executionPlan.ExStatus.Description += $", execution attempt {context.ExecFailureCount} of {retryCount + 1} failed, maximum attempts reached";
                        return false;
                    }
                }

                // A zero interval is replaced with 300 seconds so the retry suspension is never
                // immediate.
                if (retryInterval == 0)
                {
                    retryInterval = 300;
                    context.Log(0, $"{context.ManifestId}: reTryInterval 0, setting to a default of {retryInterval} seconds.");
                }

                // The log and description text for a deferred status attribute it to another MSI
                // running (error 1618), and the attempt counter is not mentioned.
                if (ExecutionStatus.Deferred.IsIn(status))
                {
                    context.Log(0, $"{context.ManifestId}: Exec attempt failed because another MSI was running - error 1618. Retrying after {retryInterval} seconds.");

                    executionPlan.ExStatus.Description += $", exec attempt failed because another MSI was running - error 1618, retrying after {retryInterval} seconds";
                }
                else
                {
                    context.Log(0, $"{context.ManifestId}: Exec attempt {context.ExecFailureCount} of {retryCount + 1} failed. Suspending for {retryInterval} seconds.");

                    executionPlan.ExStatus.Description += $", exec attempt {context.ExecFailureCount} of {retryCount + 1} failed, suspending for {retryInterval} seconds";
                }

                // The interval is given in seconds but Suspend takes milliseconds, so 300 becomes
                // 300000. Both the context and the plan are suspended with PendingState.ExecRetry.
                context.Suspend(PendingState.ExecRetry, retryInterval * 1000u, null);
                executionPlan.Suspend();

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
            }
            return false;
        }

        public override bool OnFirstDetectionFailed(IExecutionPlan executionPlan, Guid dmId)
        {
            try
            {
                if (!operationContexts.TryGetValue(executionPlan, out var context))
                {
                    Logger.TraceSource.Error($"No OperationContext found for ExecutionPlan: {executionPlan?.GetType().Name} ");
                    return false;
                }

                Logger.TraceSource.Information($"Re-enable notifications for required app {context.ManifestId}");

                // Clears only the HideNotifications bits and keeps the other flags. The change is
                // made on the in-memory context and is not saved here.
                context.OperationFlags &= ~OperationFlags.HideNotifications;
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
