/*
 * Maps a deployment's packed per-stage state word, its execution plan state and its pending reason
 * onto a single OperationStatus. Stages are walked in enum order from FirstDetection to
 * FinalDetection. Each stage's InProgress, False or True result becomes a value inside that
 * stage's block of the OperationStatus range found by StageBlock, and later stages overwrite
 * earlier ones. A pending reason can then override the stage result while the plan is running or
 * suspended, and a terminal or suspended plan state is combined into the result.
 */
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public static class OperationStatusExtensions
    {
        /// <summary>
        /// Returns None for any execution state other than the five handled, after logging the
        /// inputs; Unstarted gives DeploymentOperationQueued without reading state at all.
        /// </summary>
        public static OperationStatus ToStatus(
            this OperationType operationType, uint state, ExecutionPlanState executionState, PendingState pendingState)
        {
            // An all-ones state word is treated as 0 before any sub-state is read or traced.
            if (state == uint.MaxValue)
            {
                state = 0;
            }
            DeploymentState.FinalDetection.TraceStates(nameof(ToStatus), state);

            var status = OperationStatus.None;
            if (executionState == ExecutionPlanState.Unstarted)
            {
                status = OperationStatus.DeploymentOperationQueued;
            }
            else if (executionState == ExecutionPlanState.Running ||
                    executionState == ExecutionPlanState.Suspended ||
                    executionState == ExecutionPlanState.Completed ||
                    executionState == ExecutionPlanState.Aborted)
            {
                // For an uninstall that is no longer running, a conclusive result of the two
                // detection stages is passed through Invert(), so detection is read the opposite
                // way from an install; InProgress and Unstarted are left alone.
                if (operationType == OperationType.Uninstall && executionState != ExecutionPlanState.Running)
                {
                    var firstDetectionState = DeploymentState.FirstDetection.GetState(state);
                    if ((firstDetectionState != State.InProgress) && (firstDetectionState != State.Unstarted))
                    {
                        state = DeploymentState.FirstDetection.GetUpdatedValue(state, firstDetectionState.Invert());
                    }

                    var finalDetectionState = DeploymentState.FinalDetection.GetState(state);
                    if ((finalDetectionState != State.InProgress) && (finalDetectionState != State.Unstarted))
                    {
                        state = DeploymentState.FinalDetection.GetUpdatedValue(state, finalDetectionState.Invert());
                    }
                }

                // Only in Suspended are stage results that are still running or failed cleared, so
                // the stage walk below reports only the successes reached before suspension.
                if (executionState == ExecutionPlanState.Suspended)
                {
                    // reset Pending and Failed
                    for (DeploymentState index = DeploymentState.FirstDetection; index <= DeploymentState.FinalDetection; ++index)
                    {
                        var subStatus = index.GetState(state);
                        if ((subStatus == State.InProgress) || (subStatus == State.False))
                        {
                            state = index.GetUpdatedValue(state, State.Unstarted);
                        }
                    }
                }

                // The last stage that has a state gives the status; each stage owns a block of 0x100.
                for (DeploymentState index = DeploymentState.FirstDetection; index <= DeploymentState.FinalDetection; ++index)
                {
                    // Zero is what StageBlock returns for a stage it does not list, and such a
                    // stage never changes the status.
                    var block = StageBlock(index);
                    if (block == 0)
                    {
                        continue;
                    }

                    // Only these three results change status, so a stage with any other result
                    // keeps whatever an earlier stage set. For example, FirstDetection True
                    // followed by Dependencies InProgress ends as DependenciesInProgress, while
                    // FirstDetection True alone gives FirstDetectionInProgress + 2.
                    switch (index.GetState(state))
                    {
                        case State.InProgress:
                            // DownloadContent and ExecDeployment use named statuses instead of
                            // block offsets, since their blocks begin with a pending status rather
                            // than an InProgress one.
                            status = index == DeploymentState.DownloadContent ? OperationStatus.DownloadContentInProgress
                                : index == DeploymentState.ExecDeployment ? OperationStatus.ExecDeploymentInProgress
                                : (OperationStatus)block;
                            break;
                        case State.False:
                            status = index == DeploymentState.DownloadContent ? OperationStatus.DownloadContentFailed
                                : index == DeploymentState.ExecDeployment ? OperationStatus.ExecDeploymentFailed
                                : (OperationStatus)(block + 1);
                            break;
                        case State.True:
                            status = index == DeploymentState.DownloadContent ? OperationStatus.DownloadContentSuccessful
                                : index == DeploymentState.ExecDeployment ? OperationStatus.ExecDeploymentSuccessful
                                : (OperationStatus)(block + 2);
                            break;
                    }
                }

                // A recognized pending reason replaces the stage status only while the plan can
                // still progress. DownloadRetry and UrlExpired share one status, and any reason
                // not listed keeps the stage status.
                if (executionState == ExecutionPlanState.Running || executionState == ExecutionPlanState.Suspended)
                {
                    switch (pendingState)
                    {
                        case PendingState.NetworkConnectivity:
                            status = OperationStatus.PendingNetworkConnectivity;
                            break;
                        case PendingState.DownloadRetry:
                        case PendingState.UrlExpired:
                            status = OperationStatus.PendingDownloadRetry;
                            break;
                        case PendingState.UserSession:
                            status = OperationStatus.PendingUserSession;
                            break;
                        case PendingState.ExecRetry:
                            status = OperationStatus.PendingExecDeploymentRetry;
                            break;
                        case PendingState.Reboot:
                            status = OperationStatus.PendingReboot;
                            break;
                        case PendingState.PendingExecDeferred:
                            status = OperationStatus.PendingQueryExecDeferral;
                            break;
                        case PendingState.ExecDeferred:
                            status = OperationStatus.ExecDeploymentDeferred;
                            break;
                        case PendingState.Dependencies:
                            status = OperationStatus.DependenciesRetry;
                            break;
                        case PendingState.InstallScheduled:
                            status = OperationStatus.ExecInstallScheduled;
                            break;
                        case PendingState.DownloadScheduled:
                            status = OperationStatus.DownloadScheduled;
                            break;
                    }
                }

                // None here means no stage reached InProgress, False or True and no pending reason
                // applied.
                if (status == OperationStatus.None)
                {
                    status = OperationStatus.DeploymentOperationQueued;
                }

                // Running gets no outcome flag; the other three states merge their outcome into
                // the stage status through CombineWith rather than replacing it.
                if (executionState == ExecutionPlanState.Completed)
                {
                    status = status.CombineWith(OperationStatus.DeploymentOperationSucceeded);
                }
                else if (executionState == ExecutionPlanState.Aborted)
                {
                    status = status.CombineWith(OperationStatus.DeploymentOperationFailed);
                }
                else if (executionState == ExecutionPlanState.Suspended)
                {
                    status = status.CombineWith(OperationStatus.DeploymentOperationSuspended);
                }
            }
            else
            {
                Logger.TraceSource.Error($"{nameof(operationType)}: {operationType}, {nameof(state)}: {state}, " +
                                 $"{nameof(executionState)}: {executionState}, {nameof(pendingState)}: {pendingState}");
            }

            return status;
        }

        // First OperationStatus of the stage's block; the cache consistency check has none.
        private static uint StageBlock(DeploymentState stage)
        {
            // Returns each listed stage's InProgress status, or, for DownloadContent and
            // ExecDeployment, a non-zero value that only marks the stage as counted; every
            // unlisted stage yields 0.
            switch (stage)
            {
                case DeploymentState.FirstDetection: return (uint)OperationStatus.FirstDetectionInProgress;
                case DeploymentState.CheckReferenceCount: return (uint)OperationStatus.CheckReferenceCountInProgress;
                case DeploymentState.RequirementsEvaluation: return (uint)OperationStatus.RequirementsEvaluationInProgress;
                case DeploymentState.Dependencies: return (uint)OperationStatus.DependenciesInProgress;
                case DeploymentState.SanitizeCache: return (uint)OperationStatus.SanitizeCacheInProgress;
                case DeploymentState.DownloadContent: return (uint)OperationStatus.PendingNetworkConnectivity;
                case DeploymentState.TransformCache: return (uint)OperationStatus.TransformCacheInProgress;
                case DeploymentState.ExecDeployment: return (uint)OperationStatus.PendingUserSession;
                case DeploymentState.FinalDetection: return (uint)OperationStatus.FinalDetectionInProgress;
                default: return 0;
            }
        }
    }
}
