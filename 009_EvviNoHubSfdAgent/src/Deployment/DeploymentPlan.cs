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
            targetDeployState = (operation == OperationType.Install) ? State.Deploy_Install : State.Deploy_Remove;
        }

        public static bool IsDependencyDangling(DeploymentManifest dm, Guid dependencyDmId)
        {
            return !dm.Dependencies?.Any(d => d.DeploymentManifestId.FromString() == dependencyDmId) ?? true;
        }

        public static bool NextDanglingDependency(DeploymentManifest dm, IEnumerable<Guid>? referencedDependencies, ushort dependencyIndex, out ushort danglingIndex, out Guid dependencyDmId)
        {
            dependencyDmId = Guid.Empty;
            danglingIndex = dependencyIndex;

            if (!referencedDependencies?.Any() ?? true)
            {
                return false;
            }

            danglingIndex = (ushort)((dependencyIndex == ushort.MaxValue) ? 0 : dependencyIndex + 1);

            if (danglingIndex >= referencedDependencies.Count())
            {
                return false;
            }

            dependencyDmId = referencedDependencies.ElementAt(danglingIndex);

            return IsDependencyDangling(dm, dependencyDmId);
        }

        public override async Task EvaluateStateAsync(Guid stateId)
        {
            if (!IsRunning())
            {
                Logger.TraceSource.Error("Plan is NOT running.  Exiting.");
                return;
            }

            if (!stateContexts.TryGetValue(stateId, out DeploymentStateObject? state))
            {
                Logger.TraceSource.Error($"StateId {stateId} NOT Found!");
                return;
            }

            if (!deploymentObjectCache.GetDeploymentManifest(state.DeploymentId, out DeploymentManifest? dm))
            {
                Logger.TraceSource.Error($"Unable to open DMID {state.DeploymentId}");
                await CompleteStateAsync(stateId, false, "Deployment Manifest not found").SuppressContextFlow();

                return;
            }

            Logger.TraceSource.Information($"Found Manifest for: {state.DeploymentId}");

            bool isDependency = !state.ParentStateId.IsEmpty();

            Logger.TraceSource.Information($"App: {state.DeploymentId}, Depend: {state.DependencyDeploymentId} ({state.DependencyIndex}), Parent: {state.RootDeploymentId}");
            SfdStateExtensions.TraceStates(DeploymentState.FinalDetectionStatus, nameof(EvaluateStateAsync), state.State, null, null, null);

            if (!dm.IsDetectionMethodCondition() && DeploymentState.DetectionStatus.GetState(state.State) == State.None)
            {
                Logger.TraceSource.Information("Script based detection, download the scripts first for deployment plan.");

                bool needToFinish = await HandleDownloadAsync(state, stateId, ContentManifestContentTypes.ScriptsContent).SuppressContextFlow();

                if (needToFinish)
                {
                    return;
                }

                state.SetState(stateId, DeploymentState.FirstDetectionStatus, State.None, false);
                state.SetState(stateId, DeploymentState.CheckLicenseRestrictionsStatus, State.None, false);
                state.SetState(stateId, DeploymentState.ValidatePreConditionStatus, State.None, false);
            }

            if (DeploymentState.DetectionStatus.GetState(state.State) == State.None)
            {
                state.SetState(stateId, DeploymentState.DetectionStatus, State.Pending, false);

                EnqueueNextExecution(ExecutionGuids.DetectionExecution,
                                     stateId,
                                     state.DeploymentId,
                                     state.RootDeploymentId,
                                     (targetDeployState == State.Deploy_Install) ? 1u : 0u,
                                     ExecutionRecordContextExtensions.CreateContext(DeploymentState.DetectionStatus));
                return;
            }

            if (DeploymentState.CheckReferenceCountStatus.GetState(state.State) == State.None && DeploymentState.DetectionStatus.IsDone(state.State))
            {
                bool isInstalled = (DeploymentState.DetectionStatus.GetState(state.State) == State.Complete);

                Log(stateId, state.DeploymentId, $"FirstDetection - IsInstalled => {(isInstalled ? "true" : "false")}");

                if (!isInstalled)
                {
                    GetCallback()?.OnFirstDetectionFailed(this, state.DeploymentId);
                }
                else
                {
                    GetCallback()?.OnFirstDetectionSucceeded(this, state.DeploymentId, isDependency, targetDeployState == State.Deploy_Install);
                }
            }

            if (DeploymentState.DetectionStatus.GetState(state.State) == State.Pending)
            {
                Log(stateId, state.DeploymentId, "Waiting for FirstDetection to complete");

                return;
            }

            if (DeploymentState.CheckReferenceCountStatus.GetState(state.State) == State.None)
            {
                state.SetState(stateId, DeploymentState.CheckReferenceCountStatus, State.Pending, false);

                state.IsDependencyCountingAllowed = IsDependencyCountingAllowed(state, dm);

                EnqueueNextExecution(ExecutionGuids.RefCountEvalExecution,
                                     stateId,
                                     state.DeploymentId,
                                     state.RootDeploymentId,
                                     RefCountEvalArguments.GetArgument(targetDeployState == State.Deploy_Install,
                                                                       !isDependency && IsUserInstallAllowed(state.DeploymentId),
                                                                       !isDependency && dm.GetDependencyCount() != 0,
                                                                       state.IsDependencyCountingAllowed,
                                                                       !isDependency && IsRequiredApp(state.DeploymentId),
                                                                       IsHideNotifications(state.DeploymentId)),
                                     ExecutionRecordContextExtensions.CreateContext(DeploymentState.CheckReferenceCountStatus));
                return;
            }

            if (DeploymentState.CheckReferenceCountStatus.GetState(state.State) == State.Pending)
            {
                Log(stateId, state.DeploymentId, "Waiting for CheckReferenceCount to complete");

                return;
            }

            uint installCount = GetInstallCount(state.DeploymentId, isDependency);

            bool isDeploymentNeeded = IsDeploymentNeeded(state.State, installCount);

            if (DeploymentState.EvalRequirementsStatus.GetState(state.State) == State.None)
            {
                if ((targetDeployState == State.Deploy_Remove) || !isDeploymentNeeded)
                {
                    Log(stateId, state.DeploymentId, "Skipping RequirementsEvaluation");

                    state.SetState(stateId, DeploymentState.EvalRequirementsStatus, State.Complete, false);
                }
            }

            if (await HandleRequirementsEvaluationAsync(state, stateId).SuppressContextFlow())
            {
                return;
            }

            if ((DeploymentState.ProcessDependenciesStatus.GetState(state.State) == State.None) && (targetDeployState == State.Deploy_Install))
            {
                state.SetState(stateId, DeploymentState.ProcessDependenciesStatus, State.Pending, false);

                await InitializeDependenciesAsync(state, dm).ConfigureAwait(false);
            }

            if (DeploymentState.ProcessDependenciesStatus.GetState(state.State) == State.Pending)
            {
                //  Initialize the dependency index on the first evaluation.
                if (state.DependencyIndex == ushort.MaxValue)
                {
                    state.DependencyState = 0u;
                    state.DependencyIndex = NextDependency(dm, state.DependencyIndex);
                }

                DeploymentManifestDependency dependencyInfo = default;

                while (state.DependencyIndex < dm.GetDependencyCount())
                {
                    bool autoInstall = false;
                    bool needed = false;
                    Guid dependency = Guid.Empty;

                    if (dm.GetDependencyInfo((uint)state.DependencyIndex, ref dependencyInfo))
                    {
                        autoInstall = dependencyInfo.AutoInstall;
                        needed = dependencyInfo.Fatal;
                        dependency = dependencyInfo.DeploymentManifestId.FromString();
                    }

                    DeploymentState dependencyStatus = autoInstall ? DeploymentState.DependencyInstallStatus : DeploymentState.DependencyDetectionStatus;

                    Log(stateId, state.DeploymentId, $"DEPEND({state.DependencyIndex}): {dependency} {dependencyStatus}: {dependencyStatus.GetState(state.DependencyState)}");

                    if (!autoInstall && (targetDeployState == State.Deploy_Remove || !needed))
                    {
                        Log(stateId, state.DeploymentId, $"DEPEND({state.DependencyIndex}): Ignoring non-auto dependency");
                    }
                    else
                    {
                        switch (dependencyStatus.GetState(state.DependencyState))
                        {
                            case State.None:
                                //  Initialize the dependency state status for the current dependency then launch the dependency handler.
                                state.SetState(stateId, dependencyStatus, State.Pending, true);

                                if (autoInstall)
                                {
                                    await HandleDependencyAsync(state, stateId, dependency).ConfigureAwait(false);
                                }
                                else
                                {
                                    Guid dependencyManifestId = Guid.Empty;

                                    if (dm.GetDependencyInfo((uint)state.DependencyIndex, ref dependencyInfo))
                                    {
                                        dependencyManifestId = dependencyInfo.DeploymentManifestId.FromString();
                                    }

                                    if (!deploymentObjectCache.GetDeploymentManifest(dependencyManifestId, out DeploymentManifest? dependencyDeployment))
                                    {
                                        await CompleteStateAsync(stateId, false, "Unable to open dependent deployment manifest.").SuppressContextFlow();

                                        return;
                                    }

                                    EnqueueNextExecution(ExecutionGuids.DetectionExecution,
                                                         stateId,
                                                         dependencyManifestId,
                                                         state.RootDeploymentId,
                                                         (targetDeployState == State.Deploy_Install) ? 1u : 0u,
                                                         ExecutionRecordContextExtensions.CreateContext(DeploymentState.ProcessDependenciesStatus, DeploymentState.DependencyDetectionStatus, state.DependencyIndex));
                                }

                                SfdStateExtensions.TraceStates(DeploymentState.FinalDetectionStatus, nameof(EvaluateStateAsync), state.State, stateId, state.DeploymentId, this);

                                return;

                            case State.Complete:
                                Log(stateId, state.DeploymentId, $"DEPEND({state.DependencyIndex}): Dependency {((autoInstall) ? "completed" : "detected")} successfully.");

                                state.DependencyDeploymentId = Guid.Empty;

                                break;

                            case State.Failed:
                                if (targetDeployState == State.Deploy_Remove)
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

                                state.DependencyDeploymentId = Guid.Empty;

                                if (needed)
                                {
                                    state.SetState(stateId, DeploymentState.ProcessDependenciesStatus, State.Failed, false);

                                    await CompleteStateAsync(stateId, false, autoInstall ? "Required dependency failed to install." : "Dependency not set to auto install not detected.").SuppressContextFlow();

                                    return;
                                }

                                Log(stateId, state.DeploymentId, $"DEPEND({state.DependencyIndex}): Dependency failed, but is marked as optional. Ignoring: {dependencyInfo.DeploymentManifestId}");

                                break;

                            case State.Pending:
                                Log(stateId, state.DeploymentId, $"DEPEND({state.DependencyIndex}): Waiting for dependency to complete.");

                                return;
                        }
                    }

                    //  Reset for next dependency.
                    state.DependencyDeploymentId = Guid.Empty;
                    state.DependencyState = 0u;
                    state.DependencyIndex = NextDependency(dm, state.DependencyIndex);
                }

                //  Handle any dangling dependencies.
                if (!isDependency && targetDeployState == State.Deploy_Remove &&
                    ((GetReferencedDependencies(out IEnumerable<Guid>? dependentDms) && (dependentDms?.Any() ?? false)) ||
                     (state.DependencyIndex != ushort.MaxValue && state.DependencyIndex >= dm.GetDependencyCount() &&
                      DeploymentState.DependencyInstallStatus.GetState(state.DependencyState) != State.None)))
                {
                    bool foundReference = true;

                    Log(stateId, state.DeploymentId, $"Dangling dependencies: {string.Join(",", dependentDms)}");

                    ushort danglingIndex = state.GetDependencyIndex((ushort)dm.GetDependencyCount());

                    Guid dependencyDmId;

                    if (danglingIndex == ushort.MaxValue)
                    {
                        //  Initialize the rollback state.
                        state.SetState(stateId, DeploymentState.DependencyInstallStatus, State.None, true);

                        //  Start by obtaining the first index to the first/next dangling dependency.
                        foundReference = NextDanglingDependency(dm, dependentDms, danglingIndex, out danglingIndex, out dependencyDmId);
                    }
                    else
                    {
                        dependencyDmId = state.DependencyDeploymentId;
                    }

                    while (foundReference)
                    {
                        state.SetDependencyIndex((ushort)dm.GetDependencyCount(), danglingIndex);

                        switch (DeploymentState.DependencyInstallStatus.GetState(state.DependencyState))
                        {
                            case State.None:
                                Log(stateId, state.DeploymentId, $"DANGLING DEPEND({danglingIndex}): Handling dependency: {dependencyDmId}");

                                //  Initialize the dependency state status for the dangling dependency then launch the dependency rollback handler.
                                state.SetState(stateId, DeploymentState.DependencyInstallStatus, State.Pending, true);

                                await HandleDependencyAsync(state, stateId, dependencyDmId).ConfigureAwait(false);

                                return;
                            case State.Failed:
                                Log(stateId, state.DeploymentId, $"DANGLING DEPEND({danglingIndex}): Dependency removal failed. Ignoring. Re-adding dependency reference {dependencyDmId}");

                                //  Ignore the dependency removal failure, the app will be completely removed in subsequent deployment runs.
                                await HandleDependencyUninstallRollbackAsync(state, stateId, dependencyDmId).SuppressContextFlow();

                                state.DependencyDeploymentId = Guid.Empty;

                                return;
                            case State.Complete:
                                Log(stateId, state.DeploymentId, $"DANGLING DEPEND({danglingIndex}): Dependency removal succeeded.");
                                break;
                            case State.Pending:
                                Log(stateId, state.DeploymentId, $"DANGLING DEPEND({danglingIndex}): Waiting for dependency to complete : {dependencyDmId}");
                                return;
                        }

                        state.DependencyDeploymentId = Guid.Empty;

                        state.DependencyState = 0u;

                        foundReference = NextDanglingDependency(dm, dependentDms, danglingIndex, out danglingIndex, out dependencyDmId);
                    }
                }

                state.SetState(stateId, DeploymentState.ProcessDependenciesStatus, State.Complete, false);

                if (targetDeployState == State.Deploy_Remove)
                {
                    await CompleteStateAsync(stateId, true).SuppressContextFlow();
                    return;
                }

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

            state.DependencyDeploymentId = Guid.Empty;
            state.DependencyState = 0u;

            //  Check to see if the dependency check failed.
            if (DeploymentState.ProcessDependenciesStatus.GetState(state.State) == State.Failed)
            {
                await CompleteStateAsync(stateId, false, "Dependency evaluation failed.").SuppressContextFlow();
                return;
            }

            //  The app doesn't need to deploy, no point in evaluating.  Sanitize only occurs when uninstalling or if a permanent version has been
            //  installed.
            if (!isDeploymentNeeded && !IsSanitizeCacheNeeded(state.State, installCount))
            {
                if (targetDeployState == State.Deploy_Remove && DeploymentState.DetectionStatus.GetState(state.State) == State.Failed)
                {
                    Log(stateId, state.DeploymentId, "Deployment and SanitizeCache not needed. App has already been removed or failure is being intentionally ignored.");
                }
                else
                {
                    if (targetDeployState == State.Deploy_Install && DeploymentState.DetectionStatus.GetState(state.State) == State.Complete)
                    {
                        Logger.TraceSource.Information($"Calling OnEvent EVENT_DEPENDENCY_DETECTION_STATE_UPDATED DMID {state.DeploymentId}");
                        GetCallback()?.OnDependencyDetectionStateUpdated(this, state.DeploymentId, true);
                    }

                    Log(stateId, state.DeploymentId, $"Deployment and SanitizeCache not needed. App is user installed {(targetDeployState == State.Deploy_Install ? string.Empty : " and will not be removed.")}");
                }

                await CompleteStateAsync(stateId, true).SuppressContextFlow();

                return;
            }

            //  Prepare to install by download content.
            if (await HandleDownloadAsync(state, stateId, ContentManifestContentTypes.Deploy).SuppressContextFlow())
            {
                return;
            }

            if (!isDeploymentNeeded)
            {
                Log(stateId, state.DeploymentId, $"Deployment not needed. Already {((targetDeployState == State.Deploy_Install) ? "installed" : "uninstalled")}");

                if (targetDeployState == State.Deploy_Install && DeploymentState.DetectionStatus.GetState(state.State) == State.Complete)
                {
                    Log(stateId, state.DeploymentId, $"Calling OnEvent EVENT_DEPENDENCY_DETECTION_STATE_UPDATED DMID {state.DeploymentId}");
                    GetCallback()?.OnDependencyDetectionStateUpdated(this, state.DeploymentId, true);

                    if (InstallCountFlags.IsAssumeManaged(installCount))
                    {
                        GetCallback()?.OnAssumeManaged(this, state.DeploymentId);
                    }
                }

                await CompleteStateAsync(stateId, true).SuppressContextFlow();

                return;
            }

            if (DeploymentState.DownloadStatus.GetState(state.State) == State.Complete && DeploymentState.DeployStatus.GetState(state.State) == State.None)
            {
                if ((await IsExecutionAllowedAsync(isDependency).ConfigureAwait(false)))
                {
                    state.SetState(stateId, DeploymentState.DeployStatus, State.Pending, false);

                    Log(stateId, state.DeploymentId, $"Executing now. Time: {DateTime.UtcNow}");

                    uint doUninstall = (targetDeployState == State.Deploy_Install) ? 0u : 1u;
                    EnqueueNextExecution(ExecutionGuids.DeployExecution, stateId, state.DeploymentId, state.RootDeploymentId, doUninstall, ExecutionRecordContextExtensions.CreateContext(DeploymentState.DeployStatus));
                }
                else
                {
                    PendingState pendingState = GetSuspendState();

                    Log(stateId, state.DeploymentId, $"Execution suspended: {pendingState}");
                }

                return;
            }

            if (DeploymentState.DeployStatus.GetState(state.State) == State.Pending)
            {
                Log(stateId, state.DeploymentId, "Waiting for ExecDeployment to complete");

                return;
            }

            if (DeploymentState.DeployStatus.GetState(state.State) == State.Failed)
            {
                await CompleteStateAsync(stateId, false, "Deployment execution failed.").SuppressContextFlow();

                return;
            }

            if (DeploymentState.DeployStatus.GetState(state.State) == State.Complete && DeploymentState.FinalDetectionStatus.GetState(state.State) == State.None)
            {
                state.SetState(stateId, DeploymentState.FinalDetectionStatus, State.Pending, false);

                EnqueueNextExecution(ExecutionGuids.DetectionExecution,
                                     stateId,
                                     state.DeploymentId,
                                     state.RootDeploymentId,
                                     (targetDeployState == State.Deploy_Install) ? 1u : 0u,
                                     ExecutionRecordContextExtensions.CreateContext(DeploymentState.FinalDetectionStatus));
                return;
            }

            if (DeploymentState.FinalDetectionStatus.GetState(state.State) == State.Pending)
            {
                Log(stateId, state.DeploymentId, "Waiting for FinalDetection to complete");

                return;
            }

            if ((DeploymentState.ProcessDependenciesStatus.GetState(state.State) == State.Complete || DeploymentState.ProcessDependenciesStatus.GetState(state.State) == State.None) &&
                DeploymentState.FinalDetectionStatus.IsDone(state.State))
            {
                bool isInstalled = DeploymentState.FinalDetectionStatus.GetState(state.State) == State.Complete;

                Log(stateId, state.DeploymentId, $"FinalDetection - IsInstalled => {isInstalled}");

                if (DeploymentState.FinalDetectionStatus.GetState(state.State) != targetDeployState)
                {
                    await CompleteStateAsync(stateId, false, "Final detection failed for deployment.").SuppressContextFlow();

                    return;
                }

                GetCallback()?.OnFinalDetectionSucceeded(this, state.DeploymentId);

                if (targetDeployState == State.Deploy_Install)
                {
                    await CompleteStateAsync(stateId, true).SuppressContextFlow();

                    return;
                }
            }

            if (DeploymentState.FinalDetectionStatus.IsDone(state.State) && DeploymentState.ProcessDependenciesStatus.GetState(state.State) == State.None)
            {
                state.SetState(stateId, DeploymentState.ProcessDependenciesStatus, State.Pending, false);

                await EvaluateStateAsync(stateId).SuppressContextFlow();
            }
        }

        protected bool IsSanitizeCacheNeeded(uint state, uint installCount)
        {
            if (IsDeploymentNeeded(state, installCount))
            {
                return true;
            }

            if ((targetDeployState == State.Deploy_Remove) && (DeploymentState.DetectionStatus.GetState(state) == State.Failed))
            {
                return false;
            }

            return (InstallCountFlags.IsAssumeManaged(installCount) || !InstallCountFlags.IsPermanent(installCount));
        }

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

            rollbackStateObject.SetState(rollbackState, DeploymentState.DetectionStatus, State.Failed, false);
            rollbackStateObject.SetState(rollbackState, DeploymentState.EvalRequirementsStatus, State.Complete, false);
            rollbackStateObject.SetState(rollbackState, DeploymentState.ProcessDependenciesStatus, State.Complete, false);
            rollbackStateObject.SetState(rollbackState, DeploymentState.CheckReferenceCountStatus, State.Pending, false);

            stateContexts.TryAdd(rollbackState, rollbackStateObject);

            state.DependencyState = 0u;

            EnqueueNextExecution(ExecutionGuids.RefCountEvalExecution, rollbackState, rollbackStateObject.DeploymentId, state.RootDeploymentId, RefCountEvalArguments.GetDependencyRollbackArgument(IsHideNotifications(rollbackStateObject.DeploymentId)), ExecutionRecordContextExtensions.CreateContext(DeploymentState.CheckReferenceCountStatus));

            await EvaluateStateAsync(rollbackState).SuppressContextFlow();
        }

        private bool IsDependencyCountingAllowed(DeploymentStateObject state, DeploymentManifest dm)
        {
            if (!state.ParentStateId.IsEmpty())
            {
                return state.IsDependencyCountingAllowed || (targetDeployState == State.Deploy_Remove && IsDependencyDangling(dm, state.DeploymentId));
            }
            
            bool referencedDependenciesResult = GetReferencedDependencies(out IEnumerable<Guid>? referencedDependencies);

            if (GetInstallCount(state.RootDeploymentId, false).GetReferenceCount() == ((targetDeployState != State.Deploy_Install) ? 1u : 0u) || (!referencedDependenciesResult && (dm.Dependencies?.Count() ?? 0) == 0))
            {
                return true;
            }

            return referencedDependenciesResult;
        }

        private async Task<bool> IsExecutionAllowedAsync(bool isDependency)
        {
            IExecutionPlanCallback? callback = GetCallback();

            if (callback == null)
            {
                return false;
            }

            return await callback.OnQueryCanExecuteAsync(this, isDependency).ConfigureAwait(false);
        }

        private PendingState GetSuspendState()
        {
            return GetCallback()?.OnQuerySuspendState(this) ?? PendingState.None;
        }

        private bool GetReferencedDependencies(out IEnumerable<Guid>? referencedDependencies)
        {
            referencedDependencies = null;
            return GetCallback()?.OnQueryReferencedDependencies(this, out referencedDependencies) ?? false;
        }
    }
}
