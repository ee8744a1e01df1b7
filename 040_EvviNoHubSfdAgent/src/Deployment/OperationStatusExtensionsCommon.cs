/*
 * Decodes a packed OperationStatus into its parts and into status types. The top nibble
 * (0xF0000000) names the operation outcome, bits 8 to 11 the state type, the low 12 bits the full
 * state and the low 4 bits the state value. ToExecutionState and ToDeploymentStatus switch on
 * these masked pieces, and ToDeploymentStatus also builds a display string from a prefix, a state
 * name and a suffix. Each case label is compared against masked bits, so a label matches only when
 * its enum value already lies inside that mask.
 */
using System;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public static class OperationStatusExtensionsCommon
    {
        private const uint OperationMask = 0xF0000000;
        private const uint StateMask = 0xFFF;
        private const uint StateTypeMask = 0xF00;
        /// <summary>
        /// The low 4 bits, shared by GetStateValue and by the started, failed and succeeded tests.
        /// </summary>
        private const uint StateValueMask = 15;

        public static OperationStatus GetOperation(this OperationStatus status) => status & (OperationStatus)OperationMask;

        public static OperationStatus GetState(this OperationStatus status) => status & (OperationStatus)StateMask;

        public static OperationStatus GetStateType(this OperationStatus status) => status & (OperationStatus)StateTypeMask;

        /// <summary>
        /// Example: 0x10000123 masked with 15 gives 3, whatever the upper bits hold.
        /// </summary>
        public static DeploymentStateValue GetStateValue(this OperationStatus statusCode) =>
            (DeploymentStateValue) ((uint) statusCode & StateValueMask);

        /// <summary>
        /// These three tests compare only the low 4 bits, so the operation and state-type bits
        /// never affect them.
        /// </summary>
        public static bool IsStarted(this OperationStatus status) =>
            ((uint) status & StateValueMask) == (uint) DeploymentStateValue.Started;

        public static bool IsFailed(this OperationStatus status) =>
            ((uint) status & StateValueMask) == (uint) DeploymentStateValue.Failed;

        public static bool IsSucceeded(this OperationStatus status) =>
            ((uint) status & StateValueMask) == (uint) DeploymentStateValue.Succeeded;

        /// <summary>
        /// Only the operation nibble is inspected; any value there without a case, zero included,
        /// yields None.
        /// </summary>
        public static ExecutionPlanState ToExecutionState(this OperationStatus status)
        {
            switch (status & (OperationStatus) OperationMask)
            {
                case OperationStatus.DeploymentOperationQueued:
                    return ExecutionPlanState.Unstarted;

                case OperationStatus.DeploymentOperationFailed:
                    return ExecutionPlanState.Aborted;

                case OperationStatus.DeploymentOperationSucceeded:
                    return ExecutionPlanState.Completed;

                case OperationStatus.DeploymentOperationSuspended:
                    return ExecutionPlanState.Suspended;

                default:
                    return ExecutionPlanState.None;
            }
        }

        /// <summary>
        /// Returns null, with statusString left as "UNKNOWN", when the operation nibble matches
        /// none of the four outcomes. Otherwise it fills DeploymentState plus the one sub-state
        /// field that belongs to the state type.
        /// </summary>
        public static DeploymentStatus ToDeploymentStatus(this OperationStatus status, bool isDependency,
            out string statusString)
        {
            var result = new DeploymentStatus();
            // Every conversion is logged at information level, including the ones that end up
            // returning null.
            Logger.TraceSource.Information($"Creating DeploymentStatus from status: {status}");
            statusString = "UNKNOWN";
            // None is read as queued, so a zero status yields a Queued result instead of null.
            if (status == OperationStatus.None)
            {
                status = OperationStatus.DeploymentOperationQueued;
            }
            // Default suffix taken from the low 4 bits. It survives only in the branches that cast
            // the state value, the non-retry Dependencies case and a state type with no case;
            // every other branch overwrites it.
            var stateSuffix = status.IsSucceeded() ? "Succeeded" : (status.IsFailed() ? "Failed" : "Running");

            // Stays empty when the state type matches no case; for example, a failed operation
            // whose low bits read Failed gives "Failed - Failed".
            var stateString = string.Empty;

            switch (status.GetOperation())
            {
                case OperationStatus.DeploymentOperationQueued:
                    result.DeploymentState = DeploymentStateType.Queued;
                    break;

                case OperationStatus.DeploymentOperationFailed:
                    result.DeploymentState = DeploymentStateType.Failed;
                    break;

                case OperationStatus.DeploymentOperationSucceeded:
                    result.DeploymentState = DeploymentStateType.Succeeded;
                    break;

                case OperationStatus.DeploymentOperationSuspended:
                    result.DeploymentState = DeploymentStateType.Suspended;
                    break;

                default:
                    return null;
            }

            // For dependencies every non-queued state reads "Dependency - ". Otherwise the prefix
            // is the DeploymentStateType name and " - ".
            statusString = (isDependency && result.DeploymentState != DeploymentStateType.Queued
                ? "Dependency - "
                : result.DeploymentState + " - ");
            // Switches on bits 8 to 11 only; the Download and Execution cases then switch again on
            // the full 12-bit state to pick the exact step.
            switch (status.GetStateType())
            {
                case OperationStatus.DeploymentOperationQueued:
                    // Both outcomes clear the suffix, so a queued operation reads "Queued -
                    // Unstarted" or "Queued - Deployment Aborted".
                    if (status.GetState() == OperationStatus.ParentDeploymentFailed)
                    {
                        result.OperationQueued = OperationQueuedState.DeploymentAborted;
                        stateString = "Deployment Aborted";
                        stateSuffix = string.Empty;
                    }
                    else
                    {
                        result.OperationQueued = OperationQueuedState.NotStarted;
                        stateString = "Unstarted";
                        stateSuffix = string.Empty;
                    }

                    break;

                case OperationStatus.FirstDetectionInProgress:
                    // The cast carries the raw 4-bit number across unchanged, so
                    // FirstDetectionState, like the other enums filled this way below, has to
                    // number its members the way DeploymentStateValue does.
                    result.FirstDetection = (FirstDetectionState)status.GetStateValue();
                    stateString = "First Detection ";
                    break; 
                case OperationStatus.CheckReferenceCountInProgress:
                    result.ReferenceCounting = (ReferenceCountingState)status.GetStateValue();
                    stateString = "Reference Count ";
                    break; 
                case OperationStatus.RequirementsEvaluationInProgress:
                    result.RequirementsEvaluation = (RequirementsEvaluationState)status.GetStateValue();
                    stateString = "Requirements Evaluation ";
                    break;
                case OperationStatus.DependenciesInProgress:
                    stateString = "Dependencies ";
                    // The retry state is matched on the full state before the 4-bit fallback and
                    // yields a "Dependencies Retry" ending.
                    if (status.GetState() == OperationStatus.DependenciesRetry)
                    {
                        result.Dependencies = DependenciesState.PendingRetry;
                        stateSuffix = "Retry";
                    }
                    else
                        result.Dependencies = (DependenciesState)status.GetStateValue();
                    break;
                case OperationStatus.PendingNetworkConnectivity:
                    stateString = "Download ";
                    // The state-type label reuses PendingNetworkConnectivity, and this inner
                    // switch then tells the download steps apart by their full state.
                    switch (status.GetState())
                    {
                        case OperationStatus.PendingNetworkConnectivity:
                            result.Download = DownloadState.PendingNetwork;
                            stateSuffix = "Network Down";
                            break;

                        case OperationStatus.DownloadContentInProgress:
                            result.Download = DownloadState.Downloading;
                            stateSuffix = "In Progress";
                            break;

                        case OperationStatus.PendingDownloadRetry:
                            result.Download = DownloadState.PendingRetry;
                            stateSuffix = "Retry";
                            break;

                        case OperationStatus.DownloadContentFailed:
                            result.Download = DownloadState.Failed;
                            stateSuffix = "Failed";
                            break;

                        case OperationStatus.DownloadContentSuccessful:
                            result.Download = DownloadState.Succeeded;
                            stateSuffix = "Succeeded";
                            break;
                        case OperationStatus.DownloadScheduled: 
                            result.Download = DownloadState.Scheduled;
                            stateSuffix = "Scheduled";
                            break;
                        // An unmatched download state leaves Download at its default and writes
                        // "UNKNOWN" as the suffix, for example "Dependency - Download UNKNOWN" for
                        // a non-queued dependency.
                        default:
                            stateSuffix = "UNKNOWN";
                            break;
                    }

                    break;

                case OperationStatus.SanitizeCacheInProgress:
                    result.SanitizeCache = (SanitizeCacheState)status.GetStateValue();
                    stateString = "Sanitize Cache ";
                    break;

                case OperationStatus.PendingUserSession:
                    stateString = "Execution ";
                    // Follows the same pattern as download: PendingUserSession labels the
                    // execution state type, and this switch picks the step by full state.
                    switch (status.GetState())
                    {
                        case OperationStatus.PendingUserSession:
                            result.Execution = DeploymentExecutionState.PendingUserSession;
                            stateSuffix = "Pending User Session";
                            break;

                        case OperationStatus.ExecDeploymentInProgress:
                            result.Execution = DeploymentExecutionState.Started;
                            stateSuffix = "In Progress";
                            break;

                        case OperationStatus.PendingExecDeploymentRetry:
                            result.Execution = DeploymentExecutionState.PendingRetry;
                            stateSuffix = "Retry";
                            break;

                        case OperationStatus.ExecDeploymentFailed:
                            result.Execution = DeploymentExecutionState.Failed;
                            stateSuffix = "Failed";
                            break;

                        case OperationStatus.ExecDeploymentSuccessful:
                            result.Execution = DeploymentExecutionState.Succeeded;
                            stateSuffix = "Succeeded";
                            break;

                        case OperationStatus.PendingReboot:
                            result.Execution = DeploymentExecutionState.PendingReboot;
                            stateSuffix = "Pending Reboot";
                            break;

                        case OperationStatus.ExecDeploymentDeferred:
                            result.Execution = DeploymentExecutionState.DeploymentDeferred;
                            stateSuffix = "Deferred";
                            break;

                        case OperationStatus.PendingQueryExecDeferral:
                            result.Execution = DeploymentExecutionState.QueryExecDeferral;
                            stateSuffix = "Pending Query App Execution Deferral";
                            break;
                        case OperationStatus.ExecInstallScheduled:
                            result.Execution = DeploymentExecutionState.InstallScheduled;
                            stateSuffix = "Install Scheduled";
                            break;
                        // As with download, an unrecognized execution state keeps Execution at its
                        // default and ends in "Execution UNKNOWN".
                        default:
                            stateSuffix = "UNKNOWN";
                            break;
                    }

                    break;

                case OperationStatus.TransformCacheInProgress:
                    result.TransformCache = (TransformCacheState)status.GetStateValue();
                    stateString = "Cache Transform ";
                    break;

                case OperationStatus.FinalDetectionInProgress:
                    result.FinalDetection = (FinalDetectionState)status.GetStateValue();
                    stateString = "Final Detection ";
                    break;
            }

            // Example: a successful final detection of a non-dependency ends with
            // " - Final Detection Succeeded".
            statusString = $"{statusString}{stateString}{stateSuffix}";
            return result;
        }

        /// <summary>
        /// Plain bitwise OR: no field is cleared first, so combining values with different
        /// operation or state bits keeps both sets of bits.
        /// </summary>
        public static OperationStatus CombineWith(this OperationStatus status, OperationStatus status2) => status | status2;
    }
}
