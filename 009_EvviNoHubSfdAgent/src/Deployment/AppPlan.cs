/*
 * Runs one app deployment, and any dependency deployments it pulls in, as a state machine whose
 * contexts are kept in a dictionary keyed by a state id. The constructor seeds one root context
 * and ResumeAsync evaluates the root contexts through the derived EvaluateStateAsync. That method
 * uses the Handle helpers here to enqueue the next execution, wait on one in flight, or finish the
 * context. When an execution ends, OnAfterExecutionAsync records its result in the matching
 * context and calls EvaluateStateAsync again. CompleteStateAsync finishes a context and passes the
 * result to its parent or ends the plan, and policy questions go to the execution plan callback.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Extensions;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Utils;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Base for install and uninstall plans; derived classes supply EvaluateStateAsync, which
    /// decides each context's next step from the per-step state values kept in its
    /// DeploymentStateObject.
    /// </summary>
    public abstract class AppPlan : ExecutionPlan
    {
        protected readonly string                                       className;
        protected readonly IDeploymentLogger                            logger;
        /// <summary>
        /// Maps a state id to its context: the root context added by the constructor, plus
        /// dependency contexts added by HandleDependencyAsync with ParentStateId pointing back at
        /// the context that requested them.
        /// </summary>
        protected readonly ConcurrentDictionary<Guid, DeploymentStateObject> stateContexts;
        protected readonly IDeploymentObjectCache                       deploymentObjectCache;
        protected readonly OperationType                                operationType;
        /// <summary>
        /// State.True for an install plan and State.False for any other operation; not readonly
        /// because Deserialize overwrites it from the stream.
        /// </summary>
        protected          State                                        targetDeployState;

        /// <summary>
        /// Moves to the next dependency that is AutoInstall or Fatal, or returns the dependency
        /// count when none remain. ushort.MaxValue means iteration has not started, so it wraps to
        /// 0 and the search begins at the first entry. Example with three dependencies where only
        /// indexes 0 and 2 are flagged: MaxValue becomes 0, found at 0; 0 becomes 1, search from 1
        /// finds 2; 2 becomes 3, search finds nothing, so 3 is returned.
        /// </summary>
        public static ushort NextDependency(DeploymentManifest dm, ushort dependencyIndex)
        {
            dependencyIndex = (ushort)(dependencyIndex == ushort.MaxValue ? 0 : dependencyIndex + 1);
            // Without a dependency array the incremented index is returned unchanged, with no flag
            // filtering.
            if(dm.Dependencies == null)
            {
                return dependencyIndex;
            }

            var nextIndex = Array.FindIndex(dm.Dependencies, dependencyIndex, dep => dep.AutoInstall || dep.Fatal);
            if(nextIndex == -1)
            {
                return (ushort)dm.GetDependencyCount();
            }

            dependencyIndex = (ushort)nextIndex;
            Logger.TraceSource.Information($"Iterating to next dependency index {dependencyIndex}");
            return dependencyIndex;
        }

        /// <summary>
        /// Writes one message to the trace source and, when a logger was resolved, to the
        /// deployment logger too. The compiler fills in the caller's member name and line number.
        /// </summary>
        public void Log(Guid              stateId,
                        Guid              deploymentId,
                        string            message,
                        [CallerMemberName] string method     = "",
                        [CallerLineNumber] int        lineNumber = 0)
        {
            Logger.TraceSource.Information($"StateId: {stateId}, DeploymentId: {deploymentId}, {message}", className, method, lineNumber);
            logger?.Log(0, $"{deploymentId}: {message}", className, method, lineNumber);
        }

        public abstract Task EvaluateStateAsync(Guid stateId);

        /// <summary>
        /// Announces initialization, lets the base class restore its own state, and then evaluates
        /// the root contexts.
        /// </summary>
        public override async Task ResumeAsync()
        {
            GetCallback()?.OnInitializing(this);

            await base.ResumeAsync().SuppressContextFlow();
            foreach(var state in stateContexts)
            {
                Logger.TraceSource.Information($"StateId: {state.Key} => DeploymentManifestId: {state.Value.DeploymentId}");
                // A dependency context carries its root's id in RootDeploymentId, so only contexts
                // where the two ids match are evaluated here. Dependency contexts can be reached
                // again through their parent's evaluation via HandleDependencyAsync.
                if(state.Value.RootDeploymentId != state.Value.DeploymentId)
                {
                    Logger.TraceSource.Information(
                        $"StateId: {state.Key} => DeploymentManifestId: {state.Value.DeploymentId} is a dependency. Skip it."
                    );
                    continue;
                }

                await EvaluateStateAsync(state.Key).SuppressContextFlow();
            }
        }

        /// <summary>
        /// Builds the plan for one deployment manifest. It derives the target state from the
        /// operation and seeds the root context that ResumeAsync and the execution callbacks work
        /// on.
        /// </summary>
        protected AppPlan(string              className,
                          Guid                manifestId,
                          OperationType       operation,
                          IServiceProvider    services,
                          IExecutionPlanCallback executionPlanCallback,
                          IDeploymentObjectCache deploymentObjectCache) : base(manifestId, services, executionPlanCallback)
        {
            this.className        = className;
            Logger.TraceSource.Information($"DeploymentManifestId: {manifestId}");
            operationType         = operation;
            targetDeployState     = operation == OperationType.Install ? State.True : State.False;
            stateContexts         = new ConcurrentDictionary<Guid, DeploymentStateObject>();
            this.deploymentObjectCache = deploymentObjectCache;
            // If there is no service provider or no logger in it, logger stays null and Log writes
            // only to the trace source.
            if(services == null || !services.GetService(out logger))
            {
                Logger.TraceSource.Error("GetService<ILogger> failed.");
            }

            // The root context gets a fresh state id, has no parent, and uses DependencyIndex
            // MaxValue so the first NextDependency call starts at index 0.
            stateContexts.TryAdd(Guid.NewGuid(),
                                 new DeploymentStateObject(logger)
                                 {
                                     DeploymentId             = manifestId,
                                     IsDependencyCountingAllowed = true,
                                     RootDeploymentId         = manifestId,
                                     State                    = (uint)DeploymentState.FirstDetection,
                                     DependencyIndex          = ushort.MaxValue,
                                     DependencyDeploymentId   = Guid.Empty,
                                 });
        }

        /// <summary>
        /// Runs before each execution. It lets the base class act first, then stamps the plan's
        /// execution status with the step being started, and finally tells the callback which
        /// deployment and state are in progress.
        /// </summary>
        public override async Task OnBeforeExecutionAsync(IExecutionItem execution)
        {
            Logger.TraceSource.Verbose($"{Id}: {execution?.GetType().Name}");
            await base.OnBeforeExecutionAsync(execution).SuppressContextFlow();

            if(execution == null)
            {
                Logger.TraceSource.Error("argument: execution");
                return;
            }

            var record = execution.ExecutionRecord;
            var state = record.GetState();
            // The status is set before the context lookup, so it is updated even when the state id
            // is unknown or no callback exists.
            SetInitExecStatus(state);
            
            // Get the state context
            if(!stateContexts.TryGetValue(record.StateId, out var stateContext))
            {
                Logger.TraceSource.Error($"Unable to find State Id {record.StateId} in state contexts.");
                return;
            }

            var cb = GetCallback();
            if(cb == null)
            {
                Logger.TraceSource.Warning("ExecutionPlanCallback is not set");
                return;
            }

            await cb.OnBeforeExecutionAsync(this, stateContext.DeploymentId, stateContext.State).SuppressContextFlow();
        }

        /// <summary>
        /// Runs after each execution. It records the step's result in its context and then takes
        /// the first matching branch, in this order: context already complete, cancellation,
        /// dependency progress, an error status, a failed download or exec step, and a reboot
        /// request. Unless a branch returns first, it re-evaluates the context so the next step is
        /// enqueued.
        /// </summary>
        public override async Task OnAfterExecutionAsync(IExecutionItem execution, bool allowRollback = true)
        {
            Logger.TraceSource.Verbose($"{Id}: {execution?.GetType().Name}");

            var cb = GetCallback();
            if(cb == null)
            {
                Logger.TraceSource.Warning("ExecutionPlanCallback is not set");
            }
            else
            {
                // The callback's answer replaces the caller's allowRollback value; without a
                // callback the argument is passed through to the base class unchanged.
                allowRollback = cb.OnQueryAllowRollback(this);
            }

            await base.OnAfterExecutionAsync(execution, allowRollback).SuppressContextFlow();

            if(execution == null)
            {
                Logger.TraceSource.Error("argument: execution");
                return;
            }

            // The plan's status takes the finished execution's status.
            ExStatus = execution.ExStatus;
            
            var record = execution.ExecutionRecord;
            if(!stateContexts.TryGetValue(record.StateId, out var stateContext))
            {
                Logger.TraceSource.Error($"Unable to find stateId {record.StateId} in state contexts.");
                return;
            }

            var state = record.GetState();
            var dependencyState = record.GetDependencyState();

            var status  = execution.GetAsyncStatus(out var retVal, out var success);
            Logger.TraceSource.Information($"HR: {status}, AppId: {stateContext.DeploymentId}, State: {state}, " +
                                           $"DependAppId: {stateContext.DependencyDeploymentId}, DependState: {stateContext.DependencyState}, " +
                                           $"Complete: {stateContext.IsComplete}");

            // A Dependencies step reports on a dependency, so its result goes into the dependency
            // slot (the trailing true) under the dependency state from the record, not into the
            // app's own step.
            if(state == DeploymentState.Dependencies)
            {
                stateContext.SetState(record.StateId, dependencyState, success ? State.True : State.False, true);
            }
            else
            {
                stateContext.SetState(record.StateId, state, success ? State.True : State.False);
            }

            // Complete
            if(stateContext.IsComplete)
            {
                if(cb != null)
                {
                    await cb.OnAfterExecutionAsync(this, stateContext.DeploymentId, stateContext.State).SuppressContextFlow();
                }

                await EvaluateStateAsync(record.StateId).SuppressContextFlow();
                return;
            }

            // On cancellation the step goes back to Unstarted so a later evaluation can run it
            // again. No evaluation is triggered here.
            if(status == ErrorCodes.OperationAborted)
            {
                Logger.TraceSource.Information($"State {record.StateId} resetting state {state} due to cancellaion request.");
                stateContext.SetState(record.StateId, state, State.Unstarted);

                if(cb != null)
                {
                    await cb.OnAfterExecutionAsync(this, stateContext.DeploymentId, stateContext.State).SuppressContextFlow();
                }

                return;
            }

            // Update dependency state
            if(!stateContext.DependencyDeploymentId.IsEmpty() && cb != null)
            {
                await cb.OnAfterExecutionAsync(this, stateContext.DependencyDeploymentId, stateContext.DependencyState).SuppressContextFlow();
            }

            // Failed
            if(status != ErrorCodes.Ok)
            {
                if(cb != null)
                {
                    await cb.OnAfterExecutionAsync(this, stateContext.DeploymentId, stateContext.State).SuppressContextFlow();
                }

                await CompleteStateAsync(record.StateId, false, $"{state} failure: {Kernel32.GetWin32ErrorMessage((int)status)}").SuppressContextFlow();
                return;
            }

            // Operation failed
            if(!success)
            {
                // Download
                if(state == DeploymentState.DownloadContent)
                {
                    var haltOnFailure = OnDownloadFailure(stateContext.DeploymentId, retVal);
                    stateContext.SetState(record.StateId, state, haltOnFailure ? State.Unstarted : State.False);

                    if(cb != null)
                    {
                        await cb.OnAfterExecutionAsync(this, stateContext.DeploymentId, stateContext.State).SuppressContextFlow();
                    }

                    await EvaluateStateAsync(record.StateId).SuppressContextFlow();
                    return;
                }

                // Execute
                if(state == DeploymentState.ExecDeployment)
                {
                    // When the result carries the Deferred flag, the deferral callback decides.
                    // Otherwise the failure callback decides, given the retry interval and count
                    // taken from retVal. A true answer makes the step Unstarted so it runs again,
                    // and false leaves it False.
                    var again = ExecutionStatus.Deferred.IsIn(retVal) ? OnExecutionDeferral(stateContext.DeploymentId) : OnExecutionFailure(stateContext.DeploymentId, retVal);
                    stateContext.SetState(record.StateId, state, again ? State.Unstarted : State.False);

                    if(cb != null)
                    {
                        await cb.OnAfterExecutionAsync(this, stateContext.DeploymentId, stateContext.State).SuppressContextFlow();
                    }

                    await EvaluateStateAsync(record.StateId).SuppressContextFlow();
                    return;
                }
            }

            // Failed steps other than download and exec fall through to here with their state
            // already set to False, so the evaluation below sees the failure.
            var doRebootCheck = false;
            if(success)
            {
                // A successful exec that asks for a reboot is offered to the callback;
                // PerformReboot in the result tells it whether a restart should be done.
                if(state == DeploymentState.ExecDeployment && ExecutionStatus.Reboot.IsIn(retVal))
                {
                    var isRestart = ExecutionStatus.PerformReboot.IsIn(retVal);
                    if(OnRebootRequired(stateContext.DeploymentId, isRestart))
                    {
                        Logger.TraceSource.Verbose($"OnRebootRequired {stateContext.DeploymentId}");
                        doRebootCheck = true;
                    }
                }
            }


            if(cb != null)
            {
                await cb.OnAfterExecutionAsync(this, stateContext.DeploymentId, stateContext.State).SuppressContextFlow();
            }

            // Delay reboot check until 
            // after deployment state execution updated (if NOT completed)
            if(doRebootCheck)
            {
                return;
            }

            // Next state
            await EvaluateStateAsync(record.StateId).SuppressContextFlow();
        }

        /// <summary>
        /// Lets the base class finish its rollback work before telling the callback.
        /// </summary>
        public override void OnAfterRollback(IExecutionItem execution)
        {
            base.OnAfterRollback(execution);

            GetCallback()?.OnAfterRollback(this);
        }

        /// <summary>
        /// Passes the cache update for an app id and user SID on to the callback; without a
        /// callback nothing happens.
        /// </summary>
        public override async Task OnHubCacheAppUpdateAsync(IExecutionItem     execution,
                                                            string             appId,
                                                            bool               isInstalled,
                                                            SecurityIdentifier targetSid)
        {
            var cb = GetCallback();
            if(cb != null)
            {
                await cb.OnHubCacheAppUpdateAsync(this, appId, isInstalled, targetSid).SuppressContextFlow();
            }
        }

        /// <summary>
        /// Returns null for a null record; otherwise the execution factory builds the item from the
        /// record, with this plan as its owner.
        /// </summary>
        public override IExecutionItem GetExecution(ExecutionRecord executionRecord)
        {
            if(executionRecord == null)
            {
                Logger.TraceSource.Error("Null execution record!");
                return null;
            }

            return ExecutionFactory.GetExecution(this, executionRecord);
        }

        /// <summary>
        /// Sets the plan's status to describe the step about to run. Rollback shares the Exec
        /// reason code. Any state without a case keeps ReasonCode None and has SkipNotification
        /// set, and nothing here clears that flag for later steps.
        /// </summary>
        public void SetInitExecStatus(DeploymentState deployState)
        {
            var reasonCode = ExReasonCode.None;
            switch(deployState)
            {
                case DeploymentState.FirstDetection:
                    reasonCode = ExReasonCode.FirstDetection;
                    break;

                case DeploymentState.RequirementsEvaluation:
                    reasonCode = ExReasonCode.Eligibility;
                    break;

                case DeploymentState.SanitizeCache:
                    reasonCode = ExReasonCode.SanitizeCache;
                    break;

                case DeploymentState.DownloadContent:
                    reasonCode = ExReasonCode.Download;
                    break;

                case DeploymentState.TransformCache:
                    reasonCode = ExReasonCode.TransformCache;
                    break;

                case DeploymentState.ExecDeployment:
                    reasonCode = ExReasonCode.Exec;
                    break;

                case DeploymentState.Rollback:
                    reasonCode = ExReasonCode.Exec;
                    break;

                default:
                    ExStatus.SkipNotification = true;
                    break;
            }

            ExStatus.ReasonCode  = reasonCode;
            // The timestamp is sealed after the reason and description are set.
            ExStatus.Description = $"Inprogress - <{deployState}>";
            ExStatus.SealTimestamp();
        }

        /// <summary>
        /// Returns true when this call dealt with the requirements step by enqueuing it, waiting on
        /// it, or finishing the context because it failed. It returns false for any other value,
        /// such as True, so the caller moves on.
        /// </summary>
        protected async Task<bool> HandleRequirementsEvaluationAsync(DeploymentStateObject stateContext, Guid stateId)
        {
            // Not Done - Add EvaluateRequirements Execution
            if(stateContext.State.GetState(DeploymentState.RequirementsEvaluation) == State.Unstarted)
            {
                // The step is marked InProgress before the enqueue, so a second evaluation before
                // the result arrives only logs a wait and does not enqueue a duplicate.
                stateContext.SetState(stateId, DeploymentState.RequirementsEvaluation, State.InProgress);
                EnqueueNextExecution(ExecutionGuids.ConditionEvalExecution,
                                     stateId,
                                     stateContext.DeploymentId,
                                     stateContext.RootDeploymentId,
                                     0,
                                     DeploymentState.RequirementsEvaluation.CreateContext());
                return true;
            }

            // Executing
            if(stateContext.State.GetState(DeploymentState.RequirementsEvaluation) == State.InProgress)
            {
                Log(stateId, stateContext.DeploymentId, "Waiting for RequirementsEvaluation to complete");
                return true;
            }

            // Failed
            if(stateContext.State.GetState(DeploymentState.RequirementsEvaluation) == State.False)
            {
                await CompleteStateAsync(stateId, false, "Requirements evaluation was not successful.").SuppressContextFlow();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the content through requirements (install only), cache sanitizing, a consistency
        /// check against the content manifest, a download if needed, and cache transformation. Each
        /// check either handles the step and returns true, or falls through to the next. It returns
        /// false only when no step is left, so the caller can go on to later work.
        /// </summary>
        protected async Task<bool> HandleDownloadAsync(DeploymentStateObject                 stateContext,
                                                       Guid                                  stateId,
                                                       ContentManifestContentTypes contentTypes)
        {
            // Requirements
            if(await HandlePreDownloadAsync(stateContext, stateId).SuppressContextFlow())
            {
                return true;
            }

            // Cache
            if(stateContext.State.GetState(DeploymentState.SanitizeCache) == State.InProgress)
            {
                Log(stateId, stateContext.DeploymentId, "Waiting for SanitizeCache to complete");
                return true;
            }

            if(stateContext.State.GetState(DeploymentState.SanitizeCache) == State.False)
            {
                await CompleteStateAsync(stateId, false, "Failed to sanitize the cache directory.").SuppressContextFlow();
                return true;
            }

            // Cache Consistency
            if(stateContext.State.GetState(DeploymentState.CacheConsistency) == State.InProgress)
            {
                Log(stateId, stateContext.DeploymentId, "Waiting for CacheConsistency to complete");
                return true;
            }

            // Download
            if(stateContext.State.GetState(DeploymentState.DownloadContent) == State.InProgress)
            {
                Log(stateId, stateContext.DeploymentId, "Waiting for DownloadContent to complete");
                return true;
            }

            if(stateContext.State.GetState(DeploymentState.DownloadContent) == State.False)
            {
                await CompleteStateAsync(stateId, false, "Failed to download contents.").SuppressContextFlow();
                return true;
            }

            // A first install has not yet run any of the three cache steps.
            var firstTimeInstall = stateContext.State.GetState(DeploymentState.DownloadContent) == State.Unstarted && 
                                    stateContext.State.GetState(DeploymentState.SanitizeCache) == State.Unstarted &&
                                    stateContext.State.GetState(DeploymentState.CacheConsistency) == State.Unstarted;
            // This matches the state HandleInconsistentCacheAsync leads to: it sets SanitizeCache
            // to Unstarted when it starts a download, and a successful download sets
            // DownloadContent to True. The freshly downloaded cache is then sanitized and checked
            // again.
            var recoveryOrUpgradeInstall = stateContext.State.GetState(DeploymentState.DownloadContent) == State.True && 
                                           stateContext.State.GetState(DeploymentState.SanitizeCache) == State.Unstarted;
                
            // A cache that has already been transformed is never sanitized again. CacheConsistency
            // is reset so the check after sanitizing runs again, for example with the downloaded
            // content.
            if(stateContext.State.GetState(DeploymentState.TransformCache) == State.Unstarted && (firstTimeInstall || recoveryOrUpgradeInstall))
            {
                stateContext.SetState(stateId, DeploymentState.SanitizeCache, State.InProgress);
                stateContext.SetState(stateId, DeploymentState.CacheConsistency, State.Unstarted);
                EnqueueNextExecution(ExecutionGuids.SanitizeCacheExecution,
                                     stateId,
                                     stateContext.DeploymentId,
                                     stateContext.RootDeploymentId,
                                     0,
                                     DeploymentState.SanitizeCache.CreateContext());
                return true;
            }

            // Once sanitizing succeeds, the consistency check runs with the content types passed
            // through to it.
            if(stateContext.State.GetState(DeploymentState.SanitizeCache) == State.True &&
               stateContext.State.GetState(DeploymentState.CacheConsistency) == State.Unstarted)
            {
                stateContext.SetState(stateId, DeploymentState.CacheConsistency, State.InProgress);
                EnqueueNextExecution(ExecutionGuids.CacheConsistencyExecution,
                                     stateId,
                                     stateContext.DeploymentId,
                                     stateContext.RootDeploymentId,
                                     (uint)contentTypes,
                                     DeploymentState.CacheConsistency.CreateContext());
                return true;
            }

            // CacheConsistency False means the cache differs from the manifest. Unstarted should
            // not be reachable here, because the branches above start the check. Any other value,
            // such as True, goes on to transformation.
            switch(stateContext.State.GetState(DeploymentState.CacheConsistency))
            {
                // Invalid
                case State.False:
                    return await HandleInconsistentCacheAsync(stateContext, stateId, contentTypes).ConfigureAwait(false);
                
                case State.InProgress:
                    Log(stateId, stateContext.DeploymentId, "Waiting for CacheConsistency to complete");
                    return true;
                
                case State.Unstarted:
                    await CompleteStateAsync(stateId, false, "Unexpected CacheConsistency state").SuppressContextFlow();
                    return true;

                default:
                {
                    if(await HandlePostDownloadAsync(stateContext, stateId, contentTypes).SuppressContextFlow())
                    {
                        return true;
                    }

                    break;
                }
            }

            // Reached when transformation was not needed or has already succeeded.
            return false;
        }

        /// <summary>
        /// Returns false before first detection has started, or while any step from FirstDetection
        /// up to but not including Rollback is InProgress; otherwise true. The loop relies on the
        /// DeploymentState values being ordered, since it walks them by incrementing.
        /// </summary>
        protected bool IsDeploymentStuck(DeploymentStateObject stateContext)
        {
            if(stateContext.State.GetState(DeploymentState.FirstDetection) == State.Unstarted)
            {
                return false;
            }

            for(var i = DeploymentState.FirstDetection; i < DeploymentState.Rollback; ++i)
            {
                if(stateContext.State.GetState(i) == State.InProgress)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Finishes one context exactly once. value is the success flag and reason is the error
        /// text raised on failure. It notifies the callback of the final state. A dependency
        /// context then reports into its parent and re-evaluates the parent; the root context
        /// completes or aborts the whole plan.
        /// </summary>
        protected async Task CompleteStateAsync(Guid stateId, bool value, string reason = null)
        {
            if(!stateContexts.TryGetValue(stateId, out var state))
            {
                Logger.TraceSource.Error($"{stateId} not found!");
                return;
            }

            if(state.IsComplete)
            {
                return;
            }

            // IsComplete is set before any await, so a nested call for the same state id, made
            // while notifying or evaluating, returns at the check above.
            state.IsComplete = true;
            Logger.TraceSource.Information($"appId: {state.DeploymentId}, stateId: {stateId}, state: {state.State}");
            var cb = GetCallback();
            if(cb != null)
            {
                await cb.OnDeploymentFinalStateAsync(this, state.DeploymentId, state.State).SuppressContextFlow();
            }
            
            // If this state has a parent, then update as its dependency
            if(!state.ParentStateId.IsEmpty())
            {
                if(!stateContexts.TryGetValue(state.ParentStateId, out var parentState))
                {
                    Logger.TraceSource.Warning($"No parent state {state.ParentStateId} found for state {stateId}!");
                    return;
                }

                // The child's result goes into the parent's dependency slot under the child's
                // state id. This lets the parent's next evaluation see whether the dependency
                // succeeded.
                parentState.SetState(stateId, DeploymentState.DependencyEvalDeployment, value ? State.True : State.False, true);

                if(!value)
                {
                    // The true argument marks the error as coming from a dependency; the root
                    // failure below passes false and also aborts the plan.
                    RaiseError(state.DeploymentId, true, reason);
                }

                Logger.TraceSource.Information($"appId: {state.DeploymentId}, Calling EvaluateState on parent");
                await EvaluateStateAsync(state.ParentStateId).SuppressContextFlow();
            }
            else
            {
                if(value)
                {
                    Complete();
                }
                else
                {
                    RaiseError(state.DeploymentId, false, reason);
                    Abort();
                }
            }
        }

        /// <summary>
        /// Does nothing for a manifest without dependencies. Otherwise it syncs the parent context
        /// with the callback and then syncs each AutoInstall or Fatal dependency at FirstDetection,
        /// walking them in the same order as NextDependency.
        /// </summary>
        protected async Task InitializeDependenciesAsync(DeploymentStateObject stateContext, DeploymentManifest dm)
        {
            if(dm.GetDependencyCount() > 0)
            {
                Logger.TraceSource.Information($"Calling OnEvent DMID {stateContext.DeploymentId} after depends, {stateContext.State}");
                var cb = GetCallback();
                if(cb == null)
                {
                    Logger.TraceSource.Warning("ExecutionPlanCallback is not set");
                }
                else
                {
                    await cb.OnSyncContextAsync(this, stateContext.DeploymentId, stateContext.State).ConfigureAwait(false);
                }

                stateContext.DependencyState = (uint)State.Unstarted;
                // Starting from MaxValue makes NextDependency begin at index 0 and skip unflagged
                // dependencies. The loop stops when it returns the dependency count.
                stateContext.DependencyIndex = NextDependency(dm, ushort.MaxValue);
                while(stateContext.DependencyIndex < dm.GetDependencyCount())
                {
                    DeploymentManifestDependency dependency = default;
                    var dependencyId = Guid.Empty;
                    // If the dependency info cannot be read, the callback is still synced, with
                    // Guid.Empty as the id.
                    if(dm.GetDependencyInfo((uint)stateContext.DependencyIndex, out dependency))
                    {
                        dependencyId = dependency.DeploymentManifestId.FromString();
                    }

                    Logger.TraceSource.Information($"DMID {stateContext.DeploymentId} - Initializing dependency {stateContext.DependencyIndex + 1} of {dm.GetDependencyCount()}: {dependencyId}");
                    if(cb != null)
                    {
                        await cb.OnSyncContextAsync(this, dependencyId, (uint)DeploymentState.FirstDetection).ConfigureAwait(false);
                    }

                    stateContext.DependencyState = (uint)State.Unstarted;
                    stateContext.DependencyIndex = NextDependency(dm, stateContext.DependencyIndex);
                }

                // Puts back the not-iterating marker and clears the current dependency id, so
                // later dependency processing starts from the first entry.
                stateContext.DependencyIndex = ushort.MaxValue;
                stateContext.DependencyDeploymentId = Guid.Empty;
            }
        }

        /// <summary>
        /// Makes dmId the parent's current dependency and evaluates the child context for it. It
        /// reuses the context already created for this parent and manifest, so repeated evaluations
        /// of the parent do not create duplicates.
        /// </summary>
        protected async Task HandleDependencyAsync(DeploymentStateObject state, Guid stateId, Guid dmId)
        {
            state.DependencyDeploymentId = dmId;
            // FirstOrDefault gives Guid.Empty when no such child exists, which is what the IsEmpty
            // check below tests for.
            var dependencyStateId = stateContexts.Where(kv => kv.Value.DeploymentId         == dmId &&
                                                              kv.Value.ParentStateId == stateId)
                                            .Select(kv => kv.Key)
                                            .FirstOrDefault();

            // If not found
            if(dependencyStateId.IsEmpty())
            {
                dependencyStateId = Guid.NewGuid();
                // A new child inherits the root deployment id and the dependency counting flag
                // from its parent and starts its own dependency iteration from the not-started
                // marker.
                var dependencyState = new DeploymentStateObject(logger)
                {
                    DeploymentId             = dmId,
                    RootDeploymentId         = state.RootDeploymentId,
                    IsDependencyCountingAllowed = state.IsDependencyCountingAllowed,
                    DependencyIndex          = ushort.MaxValue,
                    ParentStateId            = stateId,
                };

                dependencyState.SetState(dependencyStateId, DeploymentState.FirstDetection, State.Unstarted);
                stateContexts.TryAdd(dependencyStateId, dependencyState);
            }

            await EvaluateStateAsync(dependencyStateId).SuppressContextFlow();
        }

        /// <summary>
        /// True only when a callback exists and allows a user install for this plan.
        /// </summary>
        protected bool IsUserInstallAllowed(Guid dmId)
        {
            var cb = GetCallback();
            return cb?.OnQueryAllowUserInstall(this) == true;
        }

        /// <summary>
        /// True only when a callback exists and reports this plan's app as required.
        /// </summary>
        protected bool IsRequiredApp(Guid dmId)
        {
            var cb = GetCallback();
            return cb?.OnQueryIsRequiredApp(this) == true;
        }

        /// <summary>
        /// True only when a callback exists and asks for notifications to be hidden.
        /// </summary>
        protected bool IsHideNotifications(Guid dmId)
        {
            var cb = GetCallback();
            return cb?.OnQueryHideNotifications(this) == true;
        }

        /// <summary>
        /// A dependency's count comes from the callback for that manifest id, and the app's own
        /// count from the callback for the plan. Both are 0 without a callback.
        /// </summary>
        protected uint GetInstallCount(Guid dmId, bool isDependency)
        {
            if(isDependency)
            {
                var cbDep = GetCallback();
                return cbDep?.OnQueryDependencyInstallCount(this, dmId) ?? 0;
            }
            else
            {
                var cbApp = GetCallback();
                return cbApp?.OnQueryInstallCount(this) ?? 0;
            }
        }

        /// <summary>
        /// Decides whether transformation and later deployment work is still needed from the step
        /// states and the install count. A context whose exec step is not done always needs it. For
        /// an install, only a context that is not yet initialized and has a non-zero reference
        /// count needs it. For any other target, only an executed, initialized context whose
        /// reference count has dropped to zero needs it.
        /// </summary>
        protected bool IsDeploymentNeeded(uint state, uint installCount)
        {
            // Not done deploying
            if(!state.IsDone(DeploymentState.ExecDeployment))
            {
                return true;
            }

            var isInitialized = state.GetState(DeploymentState.FirstDetection) == State.True;
            if(targetDeployState == State.True)
            {
                return (!isInitialized && InstallCountFlags.GetReferenceCount(installCount) != 0);
            }

            return state.GetState(DeploymentState.ExecDeployment) == State.True &&
                   isInitialized && InstallCountFlags.GetReferenceCount(installCount) == 0;
        }

        /// <summary>
        /// Reads back what Serialize wrote after the base class data: a 4-byte target state, an
        /// 8-byte context count, and then, for each context, a 16-byte state id followed by the
        /// context's own data. BitConverter uses the machine's byte order on both sides.
        /// </summary>
        public override bool Deserialize(System.IO.Stream stream)
        {
            if(stream == null)
            {
                Logger.TraceSource.Error("stream is null");
                return false;
            }

            if(!base.Deserialize(stream))
            {
                Logger.TraceSource.Error("base Deserialize Failed!");
                return false;
            }

            var buf = ArrayPool<byte>.Shared.Rent(16);
            try
            {
                stream.ReadFully(buf, 4);
                targetDeployState = (State)BitConverter.ToUInt32(buf, 0);

                // Drops the root context seeded by the constructor so that only the saved contexts
                // remain.
                stateContexts.Clear();
                stream.ReadFully(buf, 8);
                var size = BitConverter.ToUInt64(buf, 0);
                for(var i = 0ul; i < size; ++i)
                {
                    stream.ReadFully(buf, 16);
                    var guid = new Guid(buf);
                    var state = new DeploymentStateObject(logger);
                    if(!state.Deserialize(stream))
                    {
                        Logger.TraceSource.Error("DeployStateContext Deserialize Failed!");
                        return false;
                    }

                    // Any step saved as InProgress has no running execution after a reload.
                    // Resetting it to Unstarted lets the Handle methods start it again instead of
                    // waiting on it forever. This loop also covers Rollback.
                    for(var j = DeploymentState.FirstDetection; j <= DeploymentState.Rollback; ++j)
                    {
                        if(state.State.GetState(j) == State.InProgress)
                        {
                            state.SetState(guid, j, State.Unstarted);
                        }
                    }

                    // The same reset applies to the two dependency-level steps, which live in the
                    // dependency slot (the trailing true).
                    if(state.DependencyState.GetState(DeploymentState.DependencyEvalDeployment) == State.InProgress)
                    {
                        state.SetState(guid, DeploymentState.DependencyEvalDeployment, State.Unstarted, true);
                    }

                    if(state.DependencyState.GetState(DeploymentState.OtherGroupInstallation) == State.InProgress)
                    {
                        state.SetState(guid, DeploymentState.OtherGroupInstallation, State.Unstarted, true);
                    }

                    // Clearing IsComplete lets CompleteStateAsync run again for the reloaded
                    // context.
                    state.IsComplete = false;
                    stateContexts.TryAdd(guid, state);
                }

                return true;
            }
            catch(Exception ex)
            {
                // Any read error, including a short stream, makes the whole load return false; the
                // rented buffer is returned to the pool in every case.
                Logger.TraceSource.Error(ex);
                return false;
            }
            finally
            {
                ArrayPool<byte>.Shared.Return(buf);
            }
        }

        /// <summary>
        /// Writes the base class data, then the target state, the context count, and each state id
        /// followed by its context, matching the layout Deserialize reads.
        /// </summary>
        protected override bool Serialize(System.IO.Stream stream)
        {
            if(stream == null)
            {
                Logger.TraceSource.Error("stream is null.");
                return false;
            }

            if(!base.Serialize(stream))
            {
                Logger.TraceSource.Error("base Serialize Failed!");
                return false;
            }

            try
            {
                stream.Write(BitConverter.GetBytes((uint)targetDeployState), 0, 4);
                stream.Write(BitConverter.GetBytes((ulong)stateContexts.Count), 0, 8);
                foreach(var sc in stateContexts)
                {
                    stream.Write(sc.Key.ToByteArray(), 0, 16);
                    sc.Value.Serialize(stream);
                }

                return true;
            }
            catch(Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Uninstall and None plans skip the requirements evaluation; any other operation runs it
        /// before the cache steps.
        /// </summary>
        private async Task<bool> HandlePreDownloadAsync(DeploymentStateObject state, Guid stateId)
        {
            if(operationType == OperationType.Uninstall || operationType == OperationType.None)
            {
                return false;
            }

            return await HandleRequirementsEvaluationAsync(state, stateId).SuppressContextFlow();
        }

        /// <summary>
        /// install is true for a dependency context, so the install count is looked up per
        /// dependency; a root context uses the plan's count. It returns false, so the caller
        /// proceeds, when deployment is not needed, the content is not an application, or
        /// transformation already succeeded.
        /// </summary>
        private async Task<bool> HandlePostDownloadAsync(DeploymentStateObject stateContext, Guid stateId, ContentManifestContentTypes contentTypes)
        {
            var install = !stateContext.ParentStateId.IsEmpty();
            var installCount = GetInstallCount(stateContext.DeploymentId, install);
            if(!IsDeploymentNeeded(stateContext.State, installCount))
            {
                Log(stateId, stateContext.DeploymentId, "TransformCache not needed");
                return false;
            }

            // Only application content goes through TransformCache; other content types end the
            // download path after the consistency check.
            if(!contentTypes.HasFlag(ContentManifestContentTypes.Application))
            {
                Log(stateId, stateContext.DeploymentId, $"TransformCache not needed for none application contents {contentTypes}");
                return false;
            }

            // TransformCache
            if(stateContext.State.GetState(DeploymentState.TransformCache) == State.Unstarted)
            {
                // Marked InProgress before the enqueue so a re-evaluation waits instead of
                // starting a second transformation.
                stateContext.SetState(stateId, DeploymentState.TransformCache, State.InProgress);
                EnqueueNextExecution(ExecutionGuids.TransformCacheExecution,
                                     stateId,
                                     stateContext.DeploymentId,
                                     stateContext.RootDeploymentId,
                                     0,
                                     DeploymentState.TransformCache.CreateContext());
                return true;
            }

            if(stateContext.State.GetState(DeploymentState.TransformCache) == State.InProgress)
            {
                Log(stateId, stateContext.DeploymentId, "Waiting for TransformCache to complete");
                return true;
            }

            if(stateContext.State.GetState(DeploymentState.TransformCache) == State.False)
            {
                await CompleteStateAsync(stateId, false, "Failed to transform contents.").SuppressContextFlow();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles a cache that failed the consistency check, and always returns true. If nothing
        /// has been downloaded and a download is allowed, it starts one and resets SanitizeCache to
        /// Unstarted. HandleDownloadAsync then sanitizes and re-checks the downloaded content. A
        /// suspended plan just waits, and any other case finishes the context as failed.
        /// </summary>
        private async Task<bool> HandleInconsistentCacheAsync(DeploymentStateObject                 stateContext,
                                                              Guid                                  stateId,
                                                              ContentManifestContentTypes contentTypes)
        {
            // Download and retry verification
            if(stateContext.State.GetState(DeploymentState.DownloadContent) == State.Unstarted)
            {
                if(IsDownloadAllowed())
                {
                    stateContext.SetState(stateId, DeploymentState.DownloadContent, State.InProgress);
                    stateContext.SetState(stateId, DeploymentState.SanitizeCache, State.Unstarted);
                    EnqueueNextExecution(ExecutionGuids.DownloadExecution,
                                         stateId,
                                         stateContext.DeploymentId,
                                         stateContext.RootDeploymentId,
                                         (uint)contentTypes,
                                         DeploymentState.DownloadContent.CreateContext());
                    return true;
                }

                // While the plan is suspended the context stays unfinished, so a later evaluation
                // can still try the download.
                if(IsSuspended())
                {
                    Log(stateId, stateContext.DeploymentId, "Deployment suspended. Network down.");
                    return true;
                }

                Log(stateId, stateContext.DeploymentId, "Network down.");
            }

            // A cache that is still inconsistent after a successful download gets a different
            // failure reason from one that was never downloaded.
            if(stateContext.State.GetState(DeploymentState.DownloadContent) == State.True)
            {
                await CompleteStateAsync(stateId, false, "Downloaded content differs from Content Manifest.").SuppressContextFlow();
            }
            else
            {
                await CompleteStateAsync(stateId, false, "Cached content differs from Content Manifest.").SuppressContextFlow();
            }

            return true;
        }

        /// <summary>
        /// Looks up the content manifest for the deployment so the callback can tell which content
        /// failed. The callback's answer is returned, and it is false without a callback.
        /// </summary>
        private bool OnDownloadFailure(Guid dmId, uint status)
        {
            Guid contentId;
            deploymentObjectCache.GetContentManifestId(dmId, out contentId);

            var cb = GetCallback();
            return cb?.OnDownloadFailed(this, dmId, contentId, status) ?? false;
        }

        /// <summary>
        /// The retry interval and retry count passed to the callback are both read from the failure
        /// status by RetryStatus.
        /// </summary>
        private bool OnExecutionFailure(Guid dmId, uint status)
        {
            var cb = GetCallback();
            return cb?.OnExecutionFailed(this, dmId, RetryStatus.GetRetryInterval(status), RetryStatus.GetRetryCount(status), status) ?? false;
        }

        private bool OnExecutionDeferral(Guid dmId)
        {
            var cb = GetCallback();
            return cb?.OnExecutionDeferral(this, dmId) ?? false;
        }

        /// <summary>
        /// Returns whether the callback takes on the reboot, which is false without a callback;
        /// OnAfterExecutionAsync then skips the next evaluation.
        /// </summary>
        private bool OnRebootRequired(Guid dmId, bool performReboot)
        {
            var cb = GetCallback();
            return cb?.OnRebootRequired(this, dmId, performReboot) ?? false;
        }

        /// <summary>
        /// A download is allowed only when a callback exists and says so;
        /// HandleInconsistentCacheAsync otherwise waits while suspended or fails.
        /// </summary>
        private bool IsDownloadAllowed()
        {
            var cb = GetCallback();
            return cb?.OnQueryCanDownload(this) == true;
        }
    }
}
