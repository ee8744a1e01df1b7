/*
 * Drives one app's detection as a state machine that resumes on each call. EvaluateStateAsync
 * reads the stored state for a state id, moves forward by about one stage, and returns; later
 * calls continue once queued executions or dependency plans have finished. The stages run in
 * order: an optional script download, first detection of the app itself, a walk over the
 * manifest's fatal dependencies, and then completion of the state. Progress is kept in the shared
 * DeploymentStateObject fields State, DependencyIndex, DependencyState and DependencyDeploymentId.
 * The execution plan callback supplies cached install and detection answers and is told the
 * outcome of each dependency.
 */
using System;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Logging;
using EvviNo.Hub.SfdAgent.Schemas;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Application control plan for executing detection scripts and determining installed state of an app.
    /// </summary>
    /// <seealso cref="EvviNo.Hub.SfdAgent.Deployment.AppPlan" />
    public class DetectionPlan : AppPlan
    {
        /// <summary>
        /// Holds the service provider when it is an OperationContext and null otherwise; it is read
        /// only to raise the IsPreviouslyInstalled operation flag.
        /// </summary>
        private readonly OperationContext context;

        /// <summary>
        /// Every argument passes unchanged to the base plan, named "DetectionPlan"; the same
        /// service provider is also kept as an operation context.
        /// </summary>
        public DetectionPlan(Guid manifestId, OperationType operation, IServiceProvider services, IExecutionPlanCallback executionPlanCallback, IDeploymentObjectCache deploymentObjectCache) : base("DetectionPlan", manifestId, operation, services, executionPlanCallback, deploymentObjectCache)
        {
            context = services as OperationContext;
        }

        /// <summary>
        /// Several branches return right after scheduling work, so the method must be called again
        /// with the same state id to go on. The state checks are ordered so that a later call skips
        /// the stages that are already finished.
        /// </summary>
        public override async Task EvaluateStateAsync(Guid stateId)           
        {            
            // A stopped plan ignores the call and does not complete the state.
            if (!IsRunning())
            {
                Logger.TraceSource.Error("Plan is NOT running. Exiting.");
                return;
            }

            // An unknown state id is only logged, because there is no context to complete.
            if (!stateContexts.TryGetValue(stateId, out DeploymentStateObject stateContext))
            {
                Logger.TraceSource.Error($"StateId {stateId} NOT Found!");
                return;
            }

            // When the manifest is missing, the state completes as failed before any detection
            // stage starts.
            if (!deploymentObjectCache.GetDeploymentManifest(stateContext.DeploymentId, out var manifest))
            {
                Logger.TraceSource.Error($"Unable to open DMID {stateContext.DeploymentId}");
                await CompleteStateAsync(stateId, false, "Deployment Manifest not found").ConfigureAwait(false);
                return;
            }

            Logger.TraceSource.Information($"Found Manifest for: {stateContext.DeploymentId}");
            Logger.TraceSource.Information($"App: {stateContext.DeploymentId}, Depend: {stateContext.DependencyDeploymentId} ({stateContext.DependencyIndex}), Parent: {stateContext.RootDeploymentId}");            
            DeploymentState.FirstDetection.TraceStates(nameof(EvaluateStateAsync), stateContext.State);
          
            // Scripts are fetched only for detection that is not condition-based and only while
            // FirstDetection is unstarted. The installed flag is queried first, so it is set even
            // when the download ends this pass.
            if (!manifest.IsDetectionMethodCondition() && (stateContext.State.GetState(DeploymentState.FirstDetection) == State.Unstarted))
            {
                Logger.TraceSource.Information("Script based detection, download the scripts first for detection plan.");
                CheckAndSetIsPreviouslyInstalled(stateContext);
                // A true result ends this pass before FirstDetection is scheduled; false goes on
                // to start it in the same call.
                if (await HandleDownloadAsync(stateContext, stateId, ContentManifestContentTypes.ScriptsContent).ConfigureAwait(false))
                {
                    return;
                }
            }

            if (stateContext.State.GetState(DeploymentState.FirstDetection) == State.Unstarted)
            {
                // FirstDetection is marked in progress before the run is enqueued, so a call made
                // while the run is pending stops at the InProgress check below instead of
                // enqueuing a second run.
                stateContext.SetState(stateId, DeploymentState.FirstDetection, State.InProgress);                
                // This second query also covers condition-based manifests, which skipped the call
                // above.
                CheckAndSetIsPreviouslyInstalled(stateContext);
                Log(stateId, stateContext.DeploymentId, $"Prior to FirstDetection - IsInstalled => {stateContext.IsPreviouslyInstalled}");
                // The detection execution is queued with a zero argument and a context naming
                // FirstDetection. The next stage reads FirstDetection True as installed and any
                // other finished value as not installed.
                EnqueueNextExecution(ExecutionGuids.DetectionExecution, stateId, stateContext.DeploymentId, stateContext.RootDeploymentId, 0, ExecutionRecordContextExtensions.CreateContext(DeploymentState.FirstDetection));
                return;
            }

            // This stage runs once first detection has finished and before dependencies begin. An
            // app that is found passes on to the dependency stage; an app that is not found ends
            // here and its dependencies are never evaluated.
            if (stateContext.State.GetState(DeploymentState.Dependencies) == State.Unstarted && stateContext.State.IsDone(DeploymentState.FirstDetection))
            {
                bool isInstalled = stateContext.State.GetState(DeploymentState.FirstDetection) == State.True;
                Log(stateId, stateContext.DeploymentId, $"FirstDetection - IsInstalled => {(isInstalled ? "true" : "false")}");
              

                if (!isInstalled)
                {
                    // The second argument tells GetInstallCount whether this state has a parent
                    // state id.
                    var installCountFlags = GetInstallCount(stateContext.DeploymentId, !stateContext.ParentStateId.IsEmpty());
                    bool isRequiredInstall = InstallCountFlags.IsRequired(installCountFlags);

                    // Only a required app triggers the failure callback; in both cases the state
                    // is completed.
                    if (isRequiredInstall)
                    {
                        var callback = GetCallback();
                        if (callback != null)
                            await callback.OnRequiredAppDetectionFailedAsync(this, stateContext.DeploymentId).ConfigureAwait(false);
                    }
                    await CompleteStateAsync(stateId, true, "First detection failed.").ConfigureAwait(false);
                    return;
                }
            }

            // This branch is reached on a call made while the queued detection is still running;
            // nothing is changed.
            if (stateContext.State.GetState(DeploymentState.FirstDetection) == State.InProgress)
            {
                Log(stateId, stateContext.DeploymentId, "Waiting for FirstDetection to complete");
                return;
            }

            // Dependencies can only start after FirstDetection found the app, because every other
            // first-detection result has already returned above.
            if (stateContext.State.GetState(DeploymentState.Dependencies) == State.Unstarted)
            {
                stateContext.SetState(stateId, DeploymentState.Dependencies, State.InProgress);
                await InitializeDependenciesAsync(stateContext, manifest).ConfigureAwait(false);
            }

            if (stateContext.State.GetState(DeploymentState.Dependencies) == State.InProgress)
            {
                // ushort.MaxValue marks that no dependency has been picked yet. The per-dependency
                // state is zeroed before NextDependency selects the first index.
                if (stateContext.DependencyIndex == ushort.MaxValue)
                {
                    stateContext.DependencyState = 0;
                    // find first dependency with start state
                    stateContext.DependencyIndex = NextDependency(manifest, stateContext.DependencyIndex);
                }
                // loop through all dependencies
                for (; stateContext.DependencyIndex < manifest.GetDependencyCount(); stateContext.DependencyIndex = NextDependency(manifest, stateContext.DependencyIndex))
                {
                    // The loop resumes from the stored DependencyIndex, so a later call continues
                    // with the dependency that was pending instead of starting over.
                    bool fatal = false;
                    Guid manifestId = Guid.Empty;
                    // If the dependency info cannot be read, fatal stays false and the entry is
                    // skipped as non-fatal with an empty id.
                    if (manifest.GetDependencyInfo((uint)stateContext.DependencyIndex, out DeploymentManifestDependency dependency))
                    {
                        fatal = dependency.Fatal;
                        manifestId = dependency.DeploymentManifestId.FromString();
                    }
                    DeploymentState dependencyKind = DeploymentState.Dependencies;
                    Log(stateId, stateContext.DeploymentId, $"DEPEND({stateContext.DependencyIndex}): {manifestId} {dependencyKind}: {stateContext.DependencyState.GetState(dependencyKind)}");
                    
                    // Non-fatal dependencies are never detected here. Their per-dependency fields
                    // are cleared so the next entry starts fresh.
                    if (!fatal)
                    {
                        Log(stateId, stateContext.DeploymentId, $"DEPEND({stateContext.DependencyIndex}): Ignoring non-fatal dependency");
                        stateContext.DependencyDeploymentId = Guid.Empty;
                        stateContext.DependencyState = 0;
                        continue;
                    }
                    
                    bool isInstalled = true;
                    switch (stateContext.DependencyState.GetState(dependencyKind))
                    {
                        case State.Unstarted: // start dependency detection plan
                            // first, set the state indicating that we have started
                            stateContext.SetState(stateId, dependencyKind, State.InProgress, forceSave: true);
                            Log(stateId, stateContext.DeploymentId, $"Calling OnEvent QUERY_LAST_DETECTION_TIME for DMID {manifestId} before starting Dependency Detection");
                            // Without a callback the time falls back to DateTime.MinValue. The
                            // resulting age is far above an hour, so a fresh dependency plan
                            // always starts.
                            DateTime lastDetectionTime = GetCallback()?.OnQueryLastDetectionTime(this, manifestId) ?? DateTime.MinValue;

                            // A result less than an hour old is reused. For example, a detection
                            // 40 minutes ago gives 0:40 < 1:00, so the cached answer decides; one
                            // 90 minutes ago starts a new plan.
                            if((DateTime.Now - lastDetectionTime) < TimeSpan.FromHours(1))
                            {
                                Log(stateId, stateContext.DeploymentId, $"Calling OnEvent QUERY_DEPENDENCY_IS_INSTALLED DMID {manifestId} before starting Dependency Detection");
                                // A missing callback counts the dependency as installed.
                                isInstalled = GetCallback()?.OnQueryDependencyIsInstalled(this, manifestId) ?? true;
                                Log(stateId, stateContext.DeploymentId, $"Prior to DependencyDetection - DependencyIsInstalled => {isInstalled}");
                            
                                Log(stateId, stateContext.DeploymentId, $"Dependency app {manifestId} is previously {(isInstalled ? "detected." : "not detected")}.");
                                // A cached installed answer leaves the switch and moves to the
                                // next dependency without running its plan.
                                if (isInstalled)
                                {
                                    break;
                                }

                                // dependency app not detected
                                Log(stateId, stateContext.DeploymentId, $"Calling OnEvent EVENT_DEPENDENCY_DETECTION_STATE_UPDATED DMID {stateContext.DeploymentId}");
                                GetCallback()?.OnDependencyDetectionStateUpdated(this, stateContext.DeploymentId, false);

                                // A cached not-installed answer fails the dependency stage at once
                                // and completes the state without running the dependency plan.
                                stateContext.SetState(stateId, DeploymentState.Dependencies, State.False);
                                await CompleteStateAsync(stateId, true, "Required dependency failed detection.").ConfigureAwait(false);
                                return;
                            }

                            // This dependency is handed to its own plan and the method returns.
                            // The next call finds the result in the per-dependency state as True,
                            // False or still InProgress.
                            await HandleDependencyAsync(stateContext, stateId, manifestId).ConfigureAwait(false);                            
                            DeploymentState.FirstDetection.TraceStates(nameof(EvaluateStateAsync), stateContext.State, stateId, stateContext.DeploymentId, this);
                            return; // exit this loop since we will be repeated called from HandleDependencyAsync to continue dependencies
                        // A failed dependency plan fails the whole detection: the callback is told
                        // false and the state completes as unsuccessful.
                        case State.False: // earlier dependency failure - fail the detection
                            stateContext.DependencyDeploymentId = Guid.Empty;
                            stateContext.SetState(stateId, DeploymentState.Dependencies, State.False);
                            Log(stateId, stateContext.DeploymentId, $"Calling OnEvent EVENT_DEPENDENCY_DETECTION_COMPLETED DMID {stateContext.DeploymentId} Dependency {manifestId}");
                            GetCallback()?.OnDependencyDetectionCompleted(this, manifestId, false);
                            stateContext.SetState(stateId, DeploymentState.Dependencies, State.False);
                            await CompleteStateAsync(stateId, false, "Dependency detection operation failed.").ConfigureAwait(false);
                            return;
                        case State.True: // earlier dependency completed - set state and fall through to next dependency                            
                            Log(stateId, stateContext.DeploymentId, $"DEPEND({stateContext.DependencyIndex}): Dependency detection completed.");                            
                            Log(stateId, stateContext.DeploymentId, $"Calling OnEvent QUERY_DEPENDENCY_IS_INSTALLED DMID {manifestId} after completing Dependency Detection.");
                            // Even after a successful plan, the callback's installed answer
                            // decides the outcome; a missing callback counts as installed.
                            isInstalled = GetCallback()?.OnQueryDependencyIsInstalled(this, manifestId) ?? true;
                            Log(stateId, stateContext.DeploymentId, $"Dependency app {manifestId} is {(isInstalled ? "detected." : "not detected.")}");

                            Log(stateId, stateContext.DeploymentId, $"Calling OnEvent EVENT_DEPENDENCY_DETECTION_COMPLETED DMID {stateContext.DeploymentId} Dependency {manifestId}");
                            GetCallback()?.OnDependencyDetectionCompleted(this, manifestId, isInstalled);

                            if (!isInstalled)
                            {
                                // dependency requirement failed                                 
                                stateContext.SetState(stateId, DeploymentState.Dependencies, State.False);
                                await CompleteStateAsync(stateId, true, $"Required dependency {manifestId} failed detection.").ConfigureAwait(false);
                                return;
                            }

                            // Only an installed dependency reaches this point. Its id is cleared
                            // before the loop moves on.
                            stateContext.DependencyDeploymentId = Guid.Empty;
                            break;
                        case State.InProgress: // currently executing dependency plan - dependency method must call EvaluateStateAsync when the dependency plan is complete
                            // The method returns without advancing, so the same index is checked
                            // again on the next call.
                            Log(stateId, stateContext.DeploymentId, $"DEPEND({stateContext.DependencyIndex}): Waiting for dependency detection to complete.");                            
                            return;
                        default: // unknown state - move on to next dependency
                            break;
                    }
                    
                    // These fields are cleared after each handled dependency so the next index
                    // starts from a zeroed per-dependency state.
                    stateContext.DependencyDeploymentId = Guid.Empty;
                    stateContext.DependencyState = 0;
                }

                // This point is reached only after every fatal dependency was found installed.
                // Dependencies is marked True before the sync callback so the synced state shows
                // them as done.
                stateContext.SetState(stateId, DeploymentState.Dependencies, State.True);

                // Manifests without dependencies skip the sync. A missing callback is only logged
                // and does not block completion.
                if (manifest.GetDependencyCount() > 0)
                {                    
                    Logger.TraceSource.Information($"Calling OnEvent DMID {stateContext.DeploymentId} after depends, {stateContext.State}");
                    var callback = GetCallback();
                    if (callback == null)
                    {
                        Logger.TraceSource.Warning("ExecutionPlanCallback is not set");                        

                    }
                    else
                    {
                        await callback.OnSyncContextAsync(this, stateContext.DeploymentId, stateContext.State).ConfigureAwait(false);
                    }
                }
            }

            // we are completing the deployment
            stateContext.DependencyDeploymentId = Guid.Empty;
            // The final completion follows the Dependencies result: False completes as failed,
            // True as succeeded, and any other value leaves the state open.
            stateContext.DependencyState = 0;
            if (stateContext.State.GetState(DeploymentState.Dependencies) == State.False)
            {
                // complete as failed because dependecy failed
                await CompleteStateAsync(stateId, false, "Dependency detection failed.").ConfigureAwait(false);
            }
            else if (stateContext.State.GetState(DeploymentState.Dependencies) == State.True)
            {
                // complete as successful because all dependencies succeeded                                        
                await CompleteStateAsync(stateId, true, "Dependency detection succeeded.").ConfigureAwait(false);
            }                
        }

        /// <summary>
        /// Asks the callback whether the app is already installed and stores the answer on the
        /// state context; without a callback the answer is false. The operation flag is only ever
        /// added, never cleared, and only when an operation context exists.
        /// </summary>
        private void CheckAndSetIsPreviouslyInstalled(DeploymentStateObject stateContext)
        {
            Logger.TraceSource.Information($"Calling OnEvent QUERY_IS_INSTALLED DMID {stateContext.DeploymentId} before starting FirstDetection");                        
            stateContext.IsPreviouslyInstalled = GetCallback()?.OnQueryIsInstalled(this, stateContext.DeploymentId) ?? false;
            if(context != null && stateContext.IsPreviouslyInstalled)
                context.OperationFlags |= OperationFlags.IsPreviouslyInstalled;            
        }
    }
}
