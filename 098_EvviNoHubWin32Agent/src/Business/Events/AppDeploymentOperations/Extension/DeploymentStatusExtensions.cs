/*
 * Turns a DeploymentStatus into an AppStatus by first looking at the overall DeploymentState and
 * then, for failed, suspended and queued states, at the step that LastStateCase selects and that
 * step's own state. The public ToAppStatus dispatches to one helper per state; GetFailureAppStatus
 * and CheckDeviceEligibilityStatus are also public because ApplicationDataStatusExtensions calls
 * them for failed and queued stages. GetQueuedAppStatus reuses CheckDeviceEligibilityStatus first,
 * so precheck progress wins over download or install progress. Each helper starts from its own
 * default status and only overwrites it when the selected step is in a matching state.
 */
namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Extension
{
    using Enums;
    using HubApi.Apps;

    /// <summary>
    /// Provides extension methods for mapping <see cref="DeploymentStatus"/> to a <see cref="AppStatus"/>.
    /// </summary>
    public static class DeploymentStatusExtensions
    {
        /// <summary>
        /// Translates a <see cref="DeploymentStatus"/>'s <see cref="DeploymentStatus.DeploymentState"/> to <see cref="AppStatus"/>.
        /// </summary>
        /// <param name="deploymentStatus"></param>
        /// <returns></returns>
        public static AppStatus ToAppStatus(this DeploymentStatus deploymentStatus)
        {
            // Deployment states other than the four cases below stay UNKNOWN.
            AppStatus status = AppStatus.UNKNOWN;

            switch (deploymentStatus.DeploymentState)
            {
                case DeploymentStateType.Failed:
                    status = deploymentStatus.GetFailureAppStatus();
                    break;
                case DeploymentStateType.DeploymentSucceeded:
                    // A succeeded deployment reports MANAGED with no look at the step details.
                    status = AppStatus.MANAGED;
                    break;
                case DeploymentStateType.Suspended:
                    status = deploymentStatus.GetSuspendedAppStatus();
                    break;
                case DeploymentStateType.Queued:
                    status = deploymentStatus.GetQueuedAppStatus();
                    break;
            }

            return status;
        }

        /// <summary>
        /// Extracts the most recent failure status from the <paramref name="deploymentStatus"/>.
        /// </summary>
        /// <param name="deploymentStatus"></param>
        /// <returns></returns>
        public static AppStatus GetFailureAppStatus(this DeploymentStatus deploymentStatus)
        {
            // FAILED is kept when the last step is not listed below or its state is not the failed
            // one, so callers always get some failure status.
            AppStatus status = AppStatus.FAILED;
            switch (deploymentStatus.LastStateCase)
            {
                // The three eligibility steps share DEVICE_ELIGIBILITY_CHECK_FAILED, so callers
                // cannot tell which of them failed from the result.
                case DeploymentStatus.LastStateOneofCase.FirstDetection:
                    if (deploymentStatus.FirstDetection == FirstDetectionState.Failed)
                        status = AppStatus.DEVICE_ELIGIBILITY_CHECK_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.ReferenceCounting:
                    if (deploymentStatus.ReferenceCounting == ReferenceCountingState.Failed)
                        status = AppStatus.DEVICE_ELIGIBILITY_CHECK_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.RequirementsEvaluation:
                    if (deploymentStatus.RequirementsEvaluation == RequirementsEvaluationState.Failed)
                        status = AppStatus.DEVICE_ELIGIBILITY_CHECK_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.Dependencies:
                    if (deploymentStatus.Dependencies == DependenciesState.Failed)
                        status = AppStatus.DEPENDENT_APP_VALIDATION_FAILED;
                    break;
                // Cache sanitizing, downloading and cache transforming all report DOWNLOAD_FAILED;
                // for example a TransformCache step in Failed state gives DOWNLOAD_FAILED, not
                // EXECUTION_FAILED.
                case DeploymentStatus.LastStateOneofCase.SanitizeCache:
                    if (deploymentStatus.SanitizeCache == SanitizeCacheState.Failed)
                        status = AppStatus.DOWNLOAD_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.Download:
                    if (deploymentStatus.Download == DownloadState.DownloadFailed)
                        status = AppStatus.DOWNLOAD_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.TransformCache:
                    if (deploymentStatus.TransformCache == TransformCacheState.Failed)
                        status = AppStatus.DOWNLOAD_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.Execution:
                    if (deploymentStatus.Execution == DeploymentExecutionState.Failed)
                        status = AppStatus.EXECUTION_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.FinalDetection:
                    if (deploymentStatus.FinalDetection == FinalDetectionState.Failed)
                        status = AppStatus.FINAL_DETECTION_FAILED;
                    break;
            }

            return status;
        }

        /// <summary>
        /// Extracts the most recent technical prechecks status from <paramref name="deploymentStatus"/>.
        /// </summary>
        /// <param name="deploymentStatus"></param>
        /// <returns></returns>
        public static AppStatus CheckDeviceEligibilityStatus(this DeploymentStatus deploymentStatus)
        {
            // UNKNOWN doubles as "no precheck in progress"; both callers test for it to decide
            // whether to fall back to another status.
            AppStatus status = AppStatus.UNKNOWN;
            switch (deploymentStatus.LastStateCase)
            {
                // Only a Started state counts; a completed or failed precheck step returns UNKNOWN
                // here.
                case DeploymentStatus.LastStateOneofCase.FirstDetection:
                    if (deploymentStatus.FirstDetection == FirstDetectionState.Started)
                        status = AppStatus.CHECKING_DEVICE_ELIGIBILITY;
                    break;
                case DeploymentStatus.LastStateOneofCase.ReferenceCounting:
                    if (deploymentStatus.ReferenceCounting == ReferenceCountingState.Started)
                        status = AppStatus.CHECKING_DEVICE_ELIGIBILITY;
                    break;
                case DeploymentStatus.LastStateOneofCase.RequirementsEvaluation:
                    if (deploymentStatus.RequirementsEvaluation == RequirementsEvaluationState.Started)
                        status = AppStatus.CHECKING_DEVICE_ELIGIBILITY;
                    break;
                // Dependencies is the one precheck step with its own status,
                // VALIDATING_DEPENDENT_APPS.
                case DeploymentStatus.LastStateOneofCase.Dependencies:
                    if (deploymentStatus.Dependencies == DependenciesState.Started)
                        status = AppStatus.VALIDATING_DEPENDENT_APPS;
                    break;
            }

            return status;
        }

        /// <summary>
        /// Extracts the most recent suspended status from the <paramref name="deploymentStatus"/>.
        /// </summary>
        /// <param name="deploymentStatus"></param>
        /// <returns></returns>
        private static AppStatus GetSuspendedAppStatus(this DeploymentStatus deploymentStatus)
        {
            // A suspended deployment defaults to INSTALLING, including a suspended Download step
            // in a state other than the two retry waits.
            AppStatus status = AppStatus.INSTALLING;
            switch (deploymentStatus.LastStateCase)
            {
                case DeploymentStatus.LastStateOneofCase.Download:
                    // Waiting to retry or for a network still counts as downloading, since the
                    // download is expected to resume.
                    if (deploymentStatus.Download == DownloadState.PendingRetry
                        || deploymentStatus.Download == DownloadState.PendingNetwork)
                    {
                        status = AppStatus.DOWNLOAD_IN_PROGRESS;
                    }
                    break;
                case DeploymentStatus.LastStateOneofCase.Execution:
                    switch (deploymentStatus.Execution)
                    {
                        // A suspended execution that is merely Started keeps the INSTALLING
                        // default.
                        case DeploymentExecutionState.Started:
                            break;
                        // PendingReboot reports PENDING_REBOOT here, while GetQueuedAppStatus
                        // reports the same execution state as INSTALLING.
                        case DeploymentExecutionState.PendingReboot:
                            status = AppStatus.PENDING_REBOOT;
                            break;
                        case DeploymentExecutionState.DeploymentDeferred:
                        // Both deferral states report APP_INSTALL_DEFERRED, matching the Deferred
                        // stage mapping in ApplicationDataStatusExtensions.
                        case DeploymentExecutionState.QueryExecDeferral:
                            status = AppStatus.APP_INSTALL_DEFERRED;
                            break;
                    }
                    break;
            }
            return status;
        }

        /// <summary>
        /// Extracts the most recent queued status from the <paramref name="deploymentStatus"/>.
        /// </summary>
        /// <param name="deploymentStatus"></param>
        /// <returns></returns>
        private static AppStatus GetQueuedAppStatus(this DeploymentStatus deploymentStatus)
        {
            // A running precheck takes priority over every download or execution state checked
            // afterwards.
            AppStatus status = deploymentStatus.CheckDeviceEligibilityStatus();
            if (status != AppStatus.UNKNOWN)
            {
                return status;
            }
            // From here status is UNKNOWN and stays so unless the last step is in one of the
            // in-progress states below.
            switch (deploymentStatus.LastStateCase)
            {
                // Cache preparation and transformation are grouped with downloading, so all three
                // report DOWNLOAD_IN_PROGRESS while started.
                case DeploymentStatus.LastStateOneofCase.SanitizeCache:
                    if (deploymentStatus.SanitizeCache == SanitizeCacheState.Started)
                        status = AppStatus.DOWNLOAD_IN_PROGRESS;
                    break;
                case DeploymentStatus.LastStateOneofCase.Download:
                    if (deploymentStatus.Download == DownloadState.DownloadQueued
                        || deploymentStatus.Download == DownloadState.Downloading)
                        status = AppStatus.DOWNLOAD_IN_PROGRESS;
                    break;
                case DeploymentStatus.LastStateOneofCase.TransformCache:
                    if (deploymentStatus.TransformCache == TransformCacheState.Started)
                        status = AppStatus.DOWNLOAD_IN_PROGRESS;
                    break;
                // Under a queued deployment a pending reboot is still reported as INSTALLING.
                case DeploymentStatus.LastStateOneofCase.Execution:
                    if (deploymentStatus.Execution == DeploymentExecutionState.Started
                        || deploymentStatus.Execution == DeploymentExecutionState.PendingReboot)
                        status = AppStatus.INSTALLING;
                    break;
                // Final detection after execution is part of installing, so a started
                // FinalDetection step reports INSTALLING.
                case DeploymentStatus.LastStateOneofCase.FinalDetection:
                    if (deploymentStatus.FinalDetection == FinalDetectionState.Started)
                        status = AppStatus.INSTALLING;
                    break;
            }

            // UNKNOWN is returned for queued deployments whose last step matches none of the
            // in-progress states, for example a finished FinalDetection step.
            return status;
        }
    }
}
