/*
 * Drains the deployment operation queue one execution plan at a time, and a single-entry gate
 * keeps a second call from running at the same time. Before the loop it removes stale operations,
 * syncs dirty apps through the hub utility and counts the apps pending reboot. Each pass clears
 * the object cache, takes the next plan and its context, and registers the context under the plan.
 * It then resumes and runs the plan in an execution engine, saves the resulting state, and
 * unregisters and disposes both. The loop ends when no operation remains, the quit event is set or
 * the caller's token is cancelled.
 */
namespace EvviNo.Hub.SfdAgent.Deployment
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using EvviNo.Hub.SfdAgent.Common;
    using EvviNo.Hub.SfdAgent.Diagnostics;

    using WaitHandleExtensions = EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.WaitHandleExtensions;

    public partial class DeploymentManager : OperationQueue, IDeploymentManager
    {
        /// <summary>
        ///     The Main runner which processes Next Action from Queue and executes it.
        /// </summary>
        /// <returns>boolean indicating if the operation was successfully executed.</returns>
        public override async Task<bool> RunAsync(CancellationToken cancellationToken)
        {
            // The zero timeout makes the acquire attempt return at once, so an overlapping call
            // gets false instead of waiting for the current run.
            if (!await this.runnerSync.WaitAsync(0).ConfigureAwait(false))
            {
                Logger.TraceSource.Warning("Already running!");
                return false;
            }

            // A cancelled source stays cancelled, so a fresh one is swapped in and the old one
            // disposed before this run starts.
            if (this.cancellation.IsCancellationRequested)
            {
                CancellationTokenSource old = this.cancellation;
                this.cancellation = new CancellationTokenSource();
                old.Dispose();
            }

            // Caller cancellation is forwarded to the internal source. Any exception thrown by
            // Cancel, such as one from a disposed source, is only logged.
            CancellationTokenRegistration registration = cancellationToken.Register(() =>
                {
                    try
                    {
                        this.cancellation.Cancel();
                    }
                    catch (Exception e)
                    {
                        Logger.TraceSource.Warning($"Exception due to task disposal: {e}");
                    }
                });

            try
            {
                // Clean up operations that are stale.
                this.CleanupStaleOperations();

                // Sync of dirty apps when su agent starts up
                Logger.TraceSource.Information("SyncDirtyAppsAsync");
                await this.HubUtility.SyncDirtyAppsAsync(this).SuppressContextFlow();

                int countAppsPendingReboot = this.reboot.ScanAppsPendingForReboot(this);
                Logger.TraceSource.Information($"Initializing. {countAppsPendingReboot} apps pending reboot.");

                do
                {
                    // Delete ScanData cache to free up resources.
                    this.DeploymentObjectCache.ClearCache();

                    (bool executionPlanFound, IExecutionPlan executionPlan, OperationContext context) =
                        await this.GetNextOperationAsync().ConfigureAwait(false);

                    // An empty queue is a normal end: the loop exits and the method returns true.
                    if (!executionPlanFound)
                    {
                        Logger.TraceSource.Information("No Next Operation!");
                        break;
                    }

                    // The context stays keyed by its plan for as long as the plan executes. A
                    // duplicate key is only logged, and execution still goes ahead.
                    if (!this.operationContexts.TryAdd(executionPlan, context))
                    {
                        Logger.TraceSource.Warning("Context already added for the given executionPlan!");
                    }

                    try
                    {
                        using (ExecutionEngine engine = new ExecutionEngine())
                        {
                            engine.SetExecutionPlan(executionPlan);

                            await executionPlan.ResumeAsync().SuppressContextFlow();
                            await engine.RunAsync().SuppressContextFlow();

                            context.ExecutionState = executionPlan.GetState();
                            context.Save();
                        }
                    }
                    catch
                    {
                        // On failure the plan and context are unregistered and disposed before
                        // rethrowing. The outer catch then returns false, so one failing operation
                        // stops the whole run.
                        this.operationContexts.TryRemove(executionPlan, out _);
                        executionPlan.Dispose();
                        context.Dispose();
                        throw;
                    }

                    if (!this.operationContexts.TryRemove(executionPlan, out OperationContext result))
                    {
                        Logger.TraceSource.Warning("Context already removed for the given executionPlan!");
                    }

                    if (countAppsPendingReboot > 0)
                    {
                        List<KeyValuePair<Guid, IOperationContext>> appsPendingRebootAttemptedInstall =
                        Reboot.GetAppsInstalledOnReboot().ToList();

                        // Notification fires only when every counted app has attempted install.
                        // For example, with 3 pending and 3 attempted, it notifies and rescans. If
                        // the rescan gives 0, this block is skipped from then on.
                        if (appsPendingRebootAttemptedInstall.Count == countAppsPendingReboot)
                        {
                            this.OnNotifyAppsInstalledOnReboot(appsPendingRebootAttemptedInstall);

                            countAppsPendingReboot = this.reboot.ScanAppsPendingForReboot(this);
                            Logger.TraceSource.Information(string.Format("{0} apps are now pending for system reboot. (rescan)", countAppsPendingReboot));
                        }
                        else
                        {
                            Logger.TraceSource.Warning(string.Format("Apps Pending reboot count mismatch. {0}: {1}, {2}: {3}, ", "apps", appsPendingRebootAttemptedInstall.Count, "countAppsReboot", countAppsPendingReboot));
                        }
                    }

                    // This disposal is reached only on the success path, because the catch above
                    // has already disposed both objects on failure.
                    executionPlan.Dispose();
                    context.Dispose();
                    executionPlan = null;
                    context = null;

                    // Check for the quit event before picking the next operation from queue.
                    if (await WaitHandleExtensions.WaitOneAsync(this.GetQuitEvent(), 0, cancellationToken).ConfigureAwait(false))
                    {
                        break;
                    }
                }
                while (!cancellationToken.IsCancellationRequested);
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Task.Run {ex}");
                return false;
            }
            finally
            {
                // This runs on every exit after the gate is acquired, so a later call can start
                // again.
                registration.Dispose();
                this.runnerSync.Release();
            }

            return true;
        }
    }
}
