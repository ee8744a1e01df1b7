/*
 * Drives one install or uninstall of a deployment manifest as a resumable state machine. Each call
 * to EvaluateStateAsync reads the per-step states stored on a DeploymentStateObject and advances
 * the first unfinished step. It returns after enqueuing an execution or while one is pending, so a
 * later call continues from the stored states. An install runs first detection, reference-count
 * check, requirements, dependencies, content download, execution and final detection in that
 * order; an uninstall skips requirements and handles its dependencies after final detection. A
 * failed dependency removal creates a separate rollback state object in the shared stateContexts
 * map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Schemas;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class DeploymentPlan : AppPlan
    {
        public DeploymentPlan(Guid manifestId, OperationType operation, IServiceProvider services, IExecutionPlanCallback executionPlanCallback, IDeploymentObjectCache deploymentObjectCache)
            : base("DeploymentPlan", manifestId, operation, services, executionPlanCallback, deploymentObjectCache)
        {
            // targetDeployState is the detection result the plan aims for: True for Install and
            // False for any other operation. It also selects the numeric arguments passed to the
            // detection and deploy executions.
            targetDeployState = (operation == OperationType.Install) ? State.True : State.False;
        }

        /// <summary>
        /// Returns true when dm lists no dependency whose manifest id parses to dependencyDmId,
        /// including when dm.Dependencies is null: the null-conditional makes the negated Any yield
        /// null, which ?? turns into true.
        /// </summary>
        public static bool IsDependencyDangling(DeploymentManifest dm, Guid dependencyDmId)
        {
            return !dm.Dependencies?.Any(d => d.DeploymentManifestId.FromString() == dependencyDmId) ?? true;
        }

        /// <summary>
        /// Scans referencedDependencies from the entry after dependencyIndex, or from the first
        /// entry when dependencyIndex is ushort.MaxValue (not started), and stops at the first id
        /// dm does not list. Example: referenced [A, B, C], dm lists A and C, start MaxValue: index
        /// 0 is A, listed; index 1 is B, not listed, so it returns true with danglingIndex 1 and
        /// dependencyDmId B. A next call with index 1 checks only C and returns false.
        /// </summary>
        public static bool NextDanglingDependency(DeploymentManifest dm, IEnumerable<Guid>? referencedDependencies, ushort dependencyIndex, out ushort danglingIndex, out Guid dependencyDmId)
        {
            dependencyDmId = Guid.Empty;
            danglingIndex = dependencyIndex;

            // A null or empty reference list ends the scan at once, leaving danglingIndex at the
            // passed value and dependencyDmId empty.
            if (!referencedDependencies?.Any() ?? true)
            {
                return false;
            }

            // Count() and ElementAt() enumerate the sequence on each pass. When the loop runs out,
            // danglingIndex equals the count and dependencyDmId holds the last id examined; the
            // false return marks both as meaningless.
            for (danglingIndex = (ushort)((dependencyIndex == ushort.MaxValue) ? 0 : dependencyIndex + 1); danglingIndex < referencedDependencies.Count(); danglingIndex++)
            {
                dependencyDmId = referencedDependencies.ElementAt(danglingIndex);

                if (IsDependencyDangling(dm, dependencyDmId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each call walks the steps in order, skipping finished ones, and stops at the first step
        /// that starts an execution, has to wait or ends the state. A step is marked InProgress
        /// before its execution is enqueued, and later calls that find it InProgress only log and
        /// return, so repeated calls don't enqueue it again.
        /// </summary>
        public override async Task EvaluateStateAsync(Guid stateId)
        {
            if (!IsRunning())
            {
                Logger.TraceSource.Error("Plan is NOT running.  Exiting.");
                return;
            }

            // States are looked up in stateContexts, the map that
            // HandleDependencyUninstallRollbackAsync also adds rollback states to.
            if (!stateContexts.TryGetValue(stateId, out DeploymentStateObject? state))
            {
                Logger.TraceSource.Error($"StateId {stateId} NOT Found!");
                return;
            }

            // A missing manifest ends the state as failed, since every later step reads it.
            if (!deploymentObjectCache.GetDeploymentManifest(state.DeploymentId, out DeploymentManifest? dm))
            {
                Logger.TraceSource.Error($"Unable to open DMID {state.DeploymentId}");
                await CompleteStateAsync(stateId, false, "Deployment Manifest not found").SuppressContextFlow();

                return;
            }

            Logger.TraceSource.Information($"Found Manifest for: {state.DeploymentId}");

            // A state with a parent state id is treated as a dependency. This changes the
            // reference-count arguments, the first-detection callback and whether the
            // dangling-dependency pass runs.
            bool isDependency = !state.ParentStateId.IsEmpty();

            Logger.TraceSource.Information($"App: {state.DeploymentId}, Depend: {state.DependencyDeploymentId} ({state.DependencyIndex}), Parent: {state.RootDeploymentId}");
            SfdStateExtensions.TraceStates(DeploymentState.FinalDetection, nameof(EvaluateStateAsync), state.State, null, null, null);

            // Script-based detection needs its scripts downloaded before the first detection can
            // run. A true result from HandleDownloadAsync stops this call. Otherwise the
            // detection, reference-count and requirements steps are reset to Unstarted before
            // detection begins.
            if (!dm.IsDetectionMethodCondition() && DeploymentState.FirstDetection.GetState(state.State) == State.Unstarted)
            {
                Logger.TraceSource.Information("Script based detection, download the scripts first for deployment plan.");

                bool needToFinish = await HandleDownloadAsync(state, stateId, ContentManifestContentTypes.ScriptsContent).SuppressContextFlow();

                if (needToFinish)
                {
                    return;
                }

                state.SetState(stateId, DeploymentState.FirstDetection, State.Unstarted, false);
                state.SetState(stateId, DeploymentState.CheckReferenceCount, State.Unstarted, false);
                state.SetState(stateId, DeploymentState.RequirementsEvaluation, State.Unstarted, false);
            }

            // The detection argument is 1 when the target is installed and 0 when it is removed.
            // The context records that the result belongs to FirstDetection.
            if (DeploymentState.FirstDetection.GetState(state.State) == State.Unstarted)
            {
                state.SetState(stateId, DeploymentState.FirstDetection, State.InProgress, false);

                EnqueueNextExecution(ExecutionGuids.DetectionExecution,
                                     stateId,
                                     state.DeploymentId,
                                     state.RootDeploymentId,
                                     (targetDeployState == State.True) ? 1u : 0u,
                                     ExecutionRecordContextExtensions.CreateContext(DeploymentState.FirstDetection));
                return;
            }

            // The first-detection callbacks fire once. This condition holds only on the call after
            // detection finishes, because the same call then moves CheckReferenceCount to
            // InProgress below.
            if (DeploymentState.CheckReferenceCount.GetState(state.State) == State.Unstarted && DeploymentState.FirstDetection.IsDone(state.State))
            {
                bool isInstalled = (DeploymentState.FirstDetection.GetState(state.State) == State.True);

                Log(stateId, state.DeploymentId, $"FirstDetection - IsInstalled => {(isInstalled ? "true" : "false")}");

                if (!isInstalled)
                {
                    GetCallback()?.OnFirstDetectionFailed(this, state.DeploymentId);
                }
                else
                {
                    GetCallback()?.OnFirstDetectionSucceeded(this, state.DeploymentId, isDependency, targetDeployState == State.True);
                }
            }

            if (DeploymentState.FirstDetection.GetState(state.State) == State.InProgress)
            {
                Log(stateId, state.DeploymentId, "Waiting for FirstDetection to complete");

                return;
            }

            // IsDependencyCountingAllowed is computed and stored before enqueuing because it is
            // packed into the reference-count arguments and later copied into rollback states. The
            // user-install, has-dependencies and required-app flags are raised only for a root
            // state.
            if (DeploymentState.CheckReferenceCount.GetState(state.State) == State.Unstarted)
            {
                state.SetState(stateId, DeploymentState.CheckReferenceCount, State.InProgress, false);

                state.IsDependencyCountingAllowed = IsDependencyCountingAllowed(state, dm);

                EnqueueNextExecution(ExecutionGuids.RefCountEvalExecution,
                                     stateId,
                                     state.DeploymentId,
                                     state.RootDeploymentId,
                                     RefCountEvalArguments.GetArgument(targetDeployState == State.True,
                                                                       !isDependency && IsUserInstallAllowed(state.DeploymentId),
                                                                       !isDependency && dm.GetDependencyCount() != 0,
                                                                       state.IsDependencyCountingAllowed,
                                                                       !isDependency && IsRequiredApp(state.DeploymentId),
                                                                       IsHideNotifications(state.DeploymentId)),
                                     ExecutionRecordContextExtensions.CreateContext(DeploymentState.CheckReferenceCount));
                return;
            }

            if (DeploymentState.CheckReferenceCount.GetState(state.State) == State.InProgress)
            {
                Log(stateId, state.DeploymentId, "Waiting for CheckReferenceCount to complete");

                return;
            }

            // installCount is read only after the reference-count check has finished. Together
            // with the stored states, it decides whether deployment is needed at all.
            uint installCount = GetInstallCount(state.DeploymentId, isDependency);

            bool isDeploymentNeeded = IsDeploymentNeeded(state.State, installCount);

            // Requirements are evaluated only for an install that still needs deployment.
            // Otherwise the step is marked True without evaluation.
            if (DeploymentState.RequirementsEvaluation.GetState(state.State) == State.Unstarted)
            {
                if ((targetDeployState == State.False) || !isDeploymentNeeded)
                {
                    Log(stateId, state.DeploymentId, "Skipping RequirementsEvaluation");

                    state.SetState(stateId, DeploymentState.RequirementsEvaluation, State.True, false);
                }
            }

            // A true result from HandleRequirementsEvaluationAsync stops this call, the same way
            // HandleDownloadAsync does.
            if (await HandleRequirementsEvaluationAsync(state, stateId).SuppressContextFlow())
            {
                return;
            }

            // Dependencies start here only for an install. For an uninstall the step stays
            // Unstarted until final detection has finished, at the end of this method.
            if ((DeploymentState.Dependencies.GetState(state.State) == State.Unstarted) && (targetDeployState == State.True))
            {
                state.SetState(stateId, DeploymentState.Dependencies, State.InProgress, false);

                await InitializeDependenciesAsync(state, dm).ConfigureAwait(false);
            }

            // The loop keeps its position in state.DependencyIndex and the current dependency's
            // sub-state in state.DependencyState, so a call that returns to wait resumes at the
            // same dependency.
            if (DeploymentState.Dependencies.GetState(state.State) == State.InProgress)
            {
                //  Initialize the dependency index on the first evaluation.
                if (state.DependencyIndex == ushort.MaxValue)
                {
                    state.DependencyState = 0u;
                    state.DependencyIndex = NextDependency(dm, state.DependencyIndex);
                }

                DeploymentManifestDependency dependencyInfo = default;

                // Each pass handles one dependency. A break from the switch falls through to the
                // reset below and moves to the next index; a return leaves the index where it is.
                while (state.DependencyIndex < dm.GetDependencyCount())
                {
                    bool autoInstall = false;
                    bool needed = false;
                    Guid dependency = Guid.Empty;

                    // If GetDependencyInfo fails, the entry counts as neither auto-install nor
                    // Fatal, so the check below ignores it.
                    if (dm.GetDependencyInfo((uint)state.DependencyIndex, out dependencyInfo))
                    {
                        autoInstall = dependencyInfo.AutoInstall;
                        needed = dependencyInfo.Fatal;
                        dependency = dependencyInfo.DeploymentManifestId.FromString();
                    }

                    // Auto-install dependencies are deployed through HandleDependencyAsync and
                    // tracked in DependencyEvalDeployment. The others are only detected and
                    // tracked in DependencyEvalDetection.
                    DeploymentState dependencyStatus = autoInstall ? DeploymentState.DependencyEvalDeployment : DeploymentState.DependencyEvalDetection;

                    Log(stateId, state.DeploymentId, $"DEPEND({state.DependencyIndex}): {dependency} {dependencyStatus}: {dependencyStatus.GetState(state.DependencyState)}");

                    // A non-auto dependency matters only when installing and marked Fatal. During
                    // an uninstall, only auto-install dependencies are acted on.
                    if (!autoInstall && (targetDeployState == State.False || !needed))
                    {
                        Log(stateId, state.DeploymentId, $"DEPEND({state.DependencyIndex}): Ignoring non-auto dependency");
                    }
                    else
                    {
                        switch (dependencyStatus.GetState(state.DependencyState))
                        {
                            case State.Unstarted:
                                //  Initialize the dependency state status for the current dependency then launch the dependency handler.
                                state.SetState(stateId, dependencyStatus, State.InProgress, true);

                                if (autoInstall)
                                {
                                    await HandleDependencyAsync(state, stateId, dependency).ConfigureAwait(false);
                                }
                                else
                                {
                                    // The id is read again from GetDependencyInfo before the
                                    // dependency's manifest is opened. A manifest that cannot be
                                    // opened ends the whole state as failed.
                                    Guid dependencyManifestId = Guid.Empty;

                                    if (dm.GetDependencyInfo((uint)state.DependencyIndex, out dependencyInfo))
                                    {
                                        dependencyManifestId = dependencyInfo.DeploymentManifestId.FromString();
                                    }

                                    if (!deploymentObjectCache.GetDeploymentManifest(dependencyManifestId, out DeploymentManifest? dependencyDeployment))
                                    {
                                        await CompleteStateAsync(stateId, false, "Unable to open dependent deployment manifest.").SuppressContextFlow();

                                        return;
                                    }

                                    // The detection runs against the dependency's manifest but
                                    // reports to this stateId. Its context carries the dependency
                                    // step, DependencyEvalDetection and the current index.
                                    EnqueueNextExecution(ExecutionGuids.DetectionExecution,
                                                         stateId,
                                                         dependencyManifestId,
                                                         state.RootDeploymentId,
                                                         (targetDeployState == State.True) ? 1u : 0u,
                                                         ExecutionRecordContextExtensions.CreateContext(DeploymentState.Dependencies, DeploymentState.DependencyEvalDetection, state.DependencyIndex));
                                }

                                SfdStateExtensions.TraceStates(DeploymentState.FinalDetection, nameof(EvaluateStateAsync), state.State, stateId, state.DeploymentId, this);

                                return;

                            // A True result moves on to the next dependency.
                            case State.True:
                                Log(stateId, state.DeploymentId, $"DEPEND({state.DependencyIndex}): Dependency {((autoInstall) ? "completed" : "detected")} successfully.");

                                state.DependencyDeploymentId = Guid.Empty;

                                break;

                            // During an uninstall, a dependency whose removal failed gets its
                            // reference restored through a rollback state, and the failure does
                            // not fail this state. If its manifest can't be opened, the failure is
                            // only logged and the loop moves on.
                            case State.False:
                                if (targetDeployState == State.False)
                                {
                                    if (!deploymentObjectCache.GetDeploymentManifest(dependencyInfo.DeploymentManifestId.FromString(), out DeploymentManifest? failedDependency))
                                    {
                                        Logger.TraceSource.Error($"Ignore dependency {dependencyInfo.DeploymentManifestId} uninstall failure.");

                                        break;
                                    }

                                    Log(stateId, state.DeploymentId, $"DEPEND({state.DependencyIndex}): Dependency uninstall failed. Ignoring failure. Re-adding dependency reference {dependencyInfo.DeploymentManifestId}");

                                    await HandleDependencyUninstallRollbackAsync(state, stateId, dependency).SuppressContextFlow();

                                    state.DependencyDeploymentId = Guid.Empty;

                                    return;
                                }

                                // During an install, a failed Fatal dependency marks Dependencies
                                // False and ends the state as failed. A failed optional one is
                                // logged and skipped.
                                state.DependencyDeploymentId = Guid.Empty;

                                if (needed)
                                {
                                    state.SetState(stateId, DeploymentState.Dependencies, State.False, false);

                                    await CompleteStateAsync(stateId, false, autoInstall ? "Required dependency failed to install." : "Dependency not set to auto install not detected.").SuppressContextFlow();

                                    return;
                                }

                                Log(stateId, state.DeploymentId, $"DEPEND({state.DependencyIndex}): Dependency failed, but is marked as optional. Ignoring: {dependencyInfo.DeploymentManifestId}");

                                break;

                            // InProgress returns without advancing, so the same dependency is
                            // checked again on the next call.
                            case State.InProgress:
                                Log(stateId, state.DeploymentId, $"DEPEND({state.DependencyIndex}): Waiting for dependency to complete.");

                                return;
                        }
                    }

                    //  Reset for next dependency.
                    state.DependencyDeploymentId = Guid.Empty;
                    state.DependencyState = 0u;
                    // The loop ends once the index returned by NextDependency is no longer below
                    // GetDependencyCount.
                    state.DependencyIndex = NextDependency(dm, state.DependencyIndex);
                }

                //  Handle any dangling dependencies.
                if (!isDependency && targetDeployState == State.False &&
                    ((GetReferencedDependencies(out IEnumerable<Guid>? dependentDms) && (dependentDms?.Any() ?? false)) ||
                     (state.DependencyIndex != ushort.MaxValue && state.DependencyIndex >= dm.GetDependencyCount() &&
                      DeploymentState.DependencyEvalDeployment.GetState(state.DependencyState) != State.Unstarted)))
                {
                    // This pass runs only when uninstalling a root state. It needs either a
                    // non-empty referenced-dependency list from the callback, or an index already
                    // past the regular dependencies with a DependencyEvalDeployment sub-state set.
                    // GetReferencedDependencies is evaluated first in either case, so dependentDms
                    // is assigned here.
                    bool foundReference = true;

                    Log(stateId, state.DeploymentId, $"Dangling dependencies: {string.Join(",", dependentDms)}");

                    // The dangling position is read and written through GetDependencyIndex and
                    // SetDependencyIndex, with the regular dependency count as argument.
                    // ushort.MaxValue means the pass has not started.
                    ushort danglingIndex = state.GetDependencyIndex((ushort)dm.GetDependencyCount());

                    Guid dependencyDmId;

                    if (danglingIndex == ushort.MaxValue)
                    {
                        //  Initialize the rollback state.
                        state.SetState(stateId, DeploymentState.DependencyEvalDeployment, State.Unstarted, true);

                        //  Start by obtaining the first index to the first/next dangling dependency.
                        foundReference = NextDanglingDependency(dm, dependentDms, danglingIndex, out danglingIndex, out dependencyDmId);
                    }
                    else
                    {
                        // When resuming, the dependency handled is the one whose id is held in
                        // state.DependencyDeploymentId.
                        dependencyDmId = state.DependencyDeploymentId;
                    }

                    // Mirrors the regular dependency loop for dangling ids: Unstarted starts the
                    // removal, InProgress waits, True moves on, and False restores the reference
                    // through a rollback state and stops this call.
                    while (foundReference)
                    {
                        // The index is saved on every pass, so a call that returns from the switch
                        // resumes at this dependency.
                        state.SetDependencyIndex((ushort)dm.GetDependencyCount(), danglingIndex);

                        switch (DeploymentState.DependencyEvalDeployment.GetState(state.DependencyState))
                        {
                            case State.Unstarted:
                                Log(stateId, state.DeploymentId, $"DANGLING DEPEND({danglingIndex}): Handling dependency: {dependencyDmId}");

                                //  Initialize the dependency state status for the dangling dependency then launch the dependency rollback handler.
                                state.SetState(stateId, DeploymentState.DependencyEvalDeployment, State.InProgress, true);

                                await HandleDependencyAsync(state, stateId, dependencyDmId).ConfigureAwait(false);

                                return;
                            case State.False:
                                Log(stateId, state.DeploymentId, $"DANGLING DEPEND({danglingIndex}): Dependency removal failed. Ignoring. Re-adding dependency reference {dependencyDmId}");

                                //  Ignore the dependency removal failure, the app will be completely removed in subsequent deployment runs.
                                await HandleDependencyUninstallRollbackAsync(state, stateId, dependencyDmId).SuppressContextFlow();

                                state.DependencyDeploymentId = Guid.Empty;

                                return;
                            case State.True:
                                Log(stateId, state.DeploymentId, $"DANGLING DEPEND({danglingIndex}): Dependency removal succeeded.");
                                break;
                            case State.InProgress:
                                Log(stateId, state.DeploymentId, $"DANGLING DEPEND({danglingIndex}): Waiting for dependency to complete : {dependencyDmId}");
                                return;
                        }

                        state.DependencyDeploymentId = Guid.Empty;

                        state.DependencyState = 0u;

                        // The scan restarts after the current index, so each dangling id is
                        // visited once per pass.
                        foundReference = NextDanglingDependency(dm, dependentDms, danglingIndex, out danglingIndex, out dependencyDmId);
                    }
                }

                // Reached when both loops finish without returning.
                state.SetState(stateId, DeploymentState.Dependencies, State.True, false);

                // For an uninstall, the dependencies step comes last, so finishing it finishes the
                // state.
                if (targetDeployState == State.False)
                {
                    await CompleteStateAsync(stateId, true).SuppressContextFlow();
                    return;
                }

                // For an install with dependencies, the callback receives the current state once
                // they are done, before content is downloaded.
                if (dm.GetDependencyCount() > 0)
                {
                    Logger.TraceSource.Information($"Calling OnEvent DMID {state.DeploymentId} after depends, {state.State}");
                    IExecutionPlanCallback? callback = GetCallback();

                    if (callback == null)
                    {
                        Logger.TraceSource.Warning("ExecutionPlanCallback is not set");
                    }
                    else
                    {
                        await callback.OnSyncContextAsync(this, state.DeploymentId, state.State).SuppressContextFlow();
                    }
                }
            }

            // Cleared here so no per-dependency data carries into the later steps, including when
            // the dependencies step was skipped.
            state.DependencyDeploymentId = Guid.Empty;
            state.DependencyState = 0u;

            //  Check to see if the dependency check failed.
            if (DeploymentState.Dependencies.GetState(state.State) == State.False)
            {
                await CompleteStateAsync(stateId, false, "Dependency evaluation failed.").SuppressContextFlow();
                return;
            }

            //  The app doesn't need to deploy, no point in evaluating.  Sanitize only occurs when uninstalling or if a permanent version has been
            //  installed.
            if (!isDeploymentNeeded && !IsSanitizeCacheNeeded(state.State, installCount))
            {
                // An uninstall whose first detection found nothing counts as already removed.
                // Otherwise, an install that detected the app reports it to the
                // dependency-detection callback as present.
                if (targetDeployState == State.False && DeploymentState.FirstDetection.GetState(state.State) == State.False)
                {
                    Log(stateId, state.DeploymentId, "Deployment and SanitizeCache not needed. App has already been removed or failure is being intentionally ignored.");
                }
                else
                {
                    if (targetDeployState == State.True && DeploymentState.FirstDetection.GetState(state.State) == State.True)
                    {
                        Logger.TraceSource.Information($"Calling OnEvent EVENT_DEPENDENCY_DETECTION_STATE_UPDATED DMID {state.DeploymentId}");
                        GetCallback()?.OnDependencyDetectionStateUpdated(this, state.DeploymentId, true);
                    }

                    Log(stateId, state.DeploymentId, $"Deployment and SanitizeCache not needed. App is user installed {(targetDeployState == State.True ? string.Empty : " and will not be removed.")}");
                }

                await CompleteStateAsync(stateId, true).SuppressContextFlow();

                return;
            }

            //  Prepare to install by download content.
            if (await HandleDownloadAsync(state, stateId, ContentManifestContentTypes.Application).SuppressContextFlow())
            {
                return;
            }

            // Reached when deployment is not needed but the cache still needs sanitizing, so the
            // content download above has already run before the state completes.
            if (!isDeploymentNeeded)
            {
                Log(stateId, state.DeploymentId, $"Deployment not needed. Already {((targetDeployState == State.True) ? "installed" : "uninstalled")}");

                if (targetDeployState == State.True && DeploymentState.FirstDetection.GetState(state.State) == State.True)
                {
                    Log(stateId, state.DeploymentId, $"Calling OnEvent EVENT_DEPENDENCY_DETECTION_STATE_UPDATED DMID {state.DeploymentId}");
                    GetCallback()?.OnDependencyDetectionStateUpdated(this, state.DeploymentId, true);

                    // InstallCountFlags.IsAssumeManaged tests a flag inside installCount. When it
                    // is set, OnAssumeManaged is also raised.
                    if (InstallCountFlags.IsAssumeManaged(installCount))
                    {
                        GetCallback()?.OnAssumeManaged(this, state.DeploymentId);
                    }
                }

                await CompleteStateAsync(stateId, true).SuppressContextFlow();

                return;
            }

            // Execution starts only after content is downloaded and only if the callback allows
            // it. Either way the call returns, and a suspended step stays Unstarted for a later
            // call to retry.
            if (DeploymentState.DownloadContent.GetState(state.State) == State.True && DeploymentState.ExecDeployment.GetState(state.State) == State.Unstarted)
            {
                if ((await IsExecutionAllowedAsync(isDependency).ConfigureAwait(false)))
                {
                    state.SetState(stateId, DeploymentState.ExecDeployment, State.InProgress, false);

                    Log(stateId, state.DeploymentId, $"Executing now. Time: {DateTime.UtcNow}");

                    // The deploy argument is the reverse of detection's: 0 for install, 1 for
                    // uninstall.
                    uint doUninstall = (targetDeployState == State.True) ? 0u : 1u;
                    EnqueueNextExecution(ExecutionGuids.DeployExecution, stateId, state.DeploymentId, state.RootDeploymentId, doUninstall, ExecutionRecordContextExtensions.CreateContext(DeploymentState.ExecDeployment));
                }
                else
                {
                    PendingState pendingState = GetSuspendState();

                    Log(stateId, state.DeploymentId, $"Execution suspended: {pendingState}");
                }

                return;
            }

            if (DeploymentState.ExecDeployment.GetState(state.State) == State.InProgress)
            {
                Log(stateId, state.DeploymentId, "Waiting for ExecDeployment to complete");

                return;
            }

            if (DeploymentState.ExecDeployment.GetState(state.State) == State.False)
            {
                await CompleteStateAsync(stateId, false, "Deployment execution failed.").SuppressContextFlow();

                return;
            }

            // Final detection uses the same argument as first detection and records FinalDetection
            // in its context.
            if (DeploymentState.ExecDeployment.GetState(state.State) == State.True && DeploymentState.FinalDetection.GetState(state.State) == State.Unstarted)
            {
                state.SetState(stateId, DeploymentState.FinalDetection, State.InProgress, false);

                EnqueueNextExecution(ExecutionGuids.DetectionExecution,
                                     stateId,
                                     state.DeploymentId,
                                     state.RootDeploymentId,
                                     (targetDeployState == State.True) ? 1u : 0u,
                                     ExecutionRecordContextExtensions.CreateContext(DeploymentState.FinalDetection));
                return;
            }

            if (DeploymentState.FinalDetection.GetState(state.State) == State.InProgress)
            {
                Log(stateId, state.DeploymentId, "Waiting for FinalDetection to complete");

                return;
            }

            // Checks the final detection result against the target: True after an install, False
            // after an uninstall. Dependencies is Unstarted here only in an uninstall that has not
            // handled its dependencies yet.
            if ((DeploymentState.Dependencies.GetState(state.State) == State.True || DeploymentState.Dependencies.GetState(state.State) == State.Unstarted) &&
                DeploymentState.FinalDetection.IsDone(state.State))
            {
                bool isInstalled = DeploymentState.FinalDetection.GetState(state.State) == State.True;

                Log(stateId, state.DeploymentId, $"FinalDetection - IsInstalled => {isInstalled}");

                // Example: an uninstall whose FinalDetection is True means the app is still found,
                // which does not match False, so the state fails.
                if (DeploymentState.FinalDetection.GetState(state.State) != targetDeployState)
                {
                    await CompleteStateAsync(stateId, false, "Final detection failed for deployment.").SuppressContextFlow();

                    return;
                }

                GetCallback()?.OnFinalDetectionSucceeded(this, state.DeploymentId);

                if (targetDeployState == State.True)
                {
                    await CompleteStateAsync(stateId, true).SuppressContextFlow();

                    return;
                }
            }

            // Only an uninstall reaches this with Dependencies Unstarted. The step is set
            // InProgress and the method re-enters itself, so the same call starts handling
            // dependencies after the app itself is gone.
            if (DeploymentState.FinalDetection.IsDone(state.State) && DeploymentState.Dependencies.GetState(state.State) == State.Unstarted)
            {
                state.SetState(stateId, DeploymentState.Dependencies, State.InProgress, false);

                await EvaluateStateAsync(stateId).SuppressContextFlow();
            }
        }

        /// <summary>
        /// Returns true whenever deployment is needed. Otherwise, an uninstall whose first
        /// detection found nothing needs no sanitizing. In every other case, sanitizing is needed
        /// when installCount is flagged assume-managed or is not flagged permanent.
        /// </summary>
        protected bool IsSanitizeCacheNeeded(uint state, uint installCount)
        {
            if (IsDeploymentNeeded(state, installCount))
            {
                return true;
            }

            if ((targetDeployState == State.False) && (DeploymentState.FirstDetection.GetState(state) == State.False))
            {
                return false;
            }

            return (InstallCountFlags.IsAssumeManaged(installCount) || !InstallCountFlags.IsPermanent(installCount));
        }

        /// <summary>
        /// Restores the reference on a dependency whose removal failed by creating a new child
        /// state for it, keyed by a fresh id in stateContexts. Detection, requirements and
        /// dependencies are preset so the child goes straight to a reference-count evaluation with
        /// the rollback argument. The closing EvaluateStateAsync call finds CheckReferenceCount
        /// InProgress and returns waiting.
        /// </summary>
        private async Task HandleDependencyUninstallRollbackAsync(DeploymentStateObject state, Guid stateId, Guid dmId)
        {
            Guid rollbackState = Guid.NewGuid();

            DeploymentStateObject rollbackStateObject = new DeploymentStateObject(logger)
            {
                DeploymentId = dmId, 
                RootDeploymentId = state.RootDeploymentId, 
                IsDependencyCountingAllowed = state.IsDependencyCountingAllowed, 
                DependencyIndex = ushort.MaxValue, 
                ParentStateId = stateId
            };

            rollbackStateObject.SetState(rollbackState, DeploymentState.FirstDetection, State.False, false);
            rollbackStateObject.SetState(rollbackState, DeploymentState.RequirementsEvaluation, State.True, false);
            rollbackStateObject.SetState(rollbackState, DeploymentState.Dependencies, State.True, false);
            rollbackStateObject.SetState(rollbackState, DeploymentState.CheckReferenceCount, State.InProgress, false);

            stateContexts.TryAdd(rollbackState, rollbackStateObject);

            // Clears the parent's per-dependency sub-states before the rollback is enqueued.
            state.DependencyState = 0u;

            EnqueueNextExecution(ExecutionGuids.RefCountEvalExecution, rollbackState, rollbackStateObject.DeploymentId, state.RootDeploymentId, RefCountEvalArguments.GetDependencyRollbackArgument(IsHideNotifications(rollbackStateObject.DeploymentId)), ExecutionRecordContextExtensions.CreateContext(DeploymentState.CheckReferenceCount));

            await EvaluateStateAsync(rollbackState).SuppressContextFlow();
        }

        /// <summary>
        /// Decides the flag passed to the reference-count evaluation. A dependency state keeps the
        /// flag it already holds. During an uninstall it also gets the flag when
        /// IsDependencyDangling reports its own id absent from its manifest's dependency list.
        /// </summary>
        private bool IsDependencyCountingAllowed(DeploymentStateObject state, DeploymentManifest dm)
        {
            if (!state.ParentStateId.IsEmpty())
            {
                return state.IsDependencyCountingAllowed || (targetDeployState == State.False && IsDependencyDangling(dm, state.DeploymentId));
            }
            
            bool referencedDependenciesResult = GetReferencedDependencies(out IEnumerable<Guid>? referencedDependencies);

            // For a root state, the flag is allowed when the root's reference count is 1 on
            // uninstall or 0 on install, or when the referenced-dependency query returns false and
            // the manifest lists no dependencies. Example: uninstalling a root with count 1
            // returns true at once; with count 2 and dependencies listed, it returns the query's
            // result.
            if (InstallCountFlags.GetReferenceCount(GetInstallCount(state.RootDeploymentId, false)) == ((targetDeployState != State.True) ? 1u : 0u) || (!referencedDependenciesResult && (dm.Dependencies?.Count() ?? 0) == 0))
            {
                return true;
            }

            return referencedDependenciesResult;
        }

        /// <summary>
        /// Without a callback, execution is not allowed, so EvaluateStateAsync logs a suspend and
        /// waits.
        /// </summary>
        private async Task<bool> IsExecutionAllowedAsync(bool isDependency)
        {
            IExecutionPlanCallback? callback = GetCallback();

            if (callback == null)
            {
                return false;
            }

            return await callback.OnQueryCanExecuteAsync(this, isDependency).ConfigureAwait(false);
        }

        /// <summary>
        /// Reports None when there is no callback.
        /// </summary>
        private PendingState GetSuspendState()
        {
            return GetCallback()?.OnQuerySuspendState(this) ?? PendingState.None;
        }

        /// <summary>
        /// Without a callback, this reports false and leaves referencedDependencies null.
        /// </summary>
        private bool GetReferencedDependencies(out IEnumerable<Guid>? referencedDependencies)
        {
            referencedDependencies = null;
            return GetCallback()?.OnQueryReferencedDependencies(this, out referencedDependencies) ?? false;
        }
    }
}
