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
            AppStatus status = AppStatus.UNKNOWN;

            switch (deploymentStatus.DeploymentState)
            {
                case DeploymentStateType.Failed:
                    status = deploymentStatus.GetFailureAppStatus();
                    break;
                case DeploymentStateType.Completed:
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
            AppStatus status = AppStatus.FAILED;
            switch (deploymentStatus.LastStateCase)
            {
                case DeploymentStatus.LastStateOneofCase.FirstDetection:
                    if (deploymentStatus.FirstDetection == FirstDetectionState.FirstDetectionFailed)
                        status = AppStatus.DEVICE_ELIGIBILITY_CHECK_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.ReferenceCounting:
                    if (deploymentStatus.ReferenceCounting == ReferenceCountingState.ReferenceCountingFailed)
                        status = AppStatus.DEVICE_ELIGIBILITY_CHECK_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.RequirementsEvaluation:
                    if (deploymentStatus.RequirementsEvaluation == RequirementsEvaluationState.RequirementsFailed)
                        status = AppStatus.DEVICE_ELIGIBILITY_CHECK_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.Dependencies:
                    if (deploymentStatus.Dependencies == DependenciesState.DependenciesFailed)
                        status = AppStatus.DEPENDENT_APP_VALIDATION_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.SanitizeCache:
                    if (deploymentStatus.SanitizeCache == SanitizeCacheState.SanitizeCacheFailed)
                        status = AppStatus.DOWNLOAD_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.Download:
                    if (deploymentStatus.Download == DownloadState.DownloadFailed)
                        status = AppStatus.DOWNLOAD_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.TransformCache:
                    if (deploymentStatus.TransformCache == TransformCacheState.CacheTransformFailed)
                        status = AppStatus.DOWNLOAD_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.Execution:
                    if (deploymentStatus.Execution == DeploymentExecutionState.ExecutionFailed)
                        status = AppStatus.EXECUTION_FAILED;
                    break;
                case DeploymentStatus.LastStateOneofCase.FinalDetection:
                    if (deploymentStatus.FinalDetection == FinalDetectionState.FinalDetectionFailed)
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
            AppStatus status = AppStatus.UNKNOWN;
            switch (deploymentStatus.LastStateCase)
            {
                case DeploymentStatus.LastStateOneofCase.FirstDetection:
                    if (deploymentStatus.FirstDetection == FirstDetectionState.FirstDetectionNotAttempted
                        || deploymentStatus.FirstDetection == FirstDetectionState.FirstDetectionInProgress)
                        status = AppStatus.CHECKING_DEVICE_ELIGIBILITY;
                    break;
                case DeploymentStatus.LastStateOneofCase.ReferenceCounting:
                    if (deploymentStatus.ReferenceCounting == ReferenceCountingState.ReferenceCountingNotAttempted
                        || deploymentStatus.ReferenceCounting == ReferenceCountingState.ReferenceCountingInProgress)
                        status = AppStatus.CHECKING_DEVICE_ELIGIBILITY;
                    break;
                case DeploymentStatus.LastStateOneofCase.RequirementsEvaluation:
                    if (deploymentStatus.RequirementsEvaluation == RequirementsEvaluationState.RequirementsNotAttempted
                        || deploymentStatus.RequirementsEvaluation == RequirementsEvaluationState.RequirementsInProgress)
                        status = AppStatus.CHECKING_DEVICE_ELIGIBILITY;
                    break;
                case DeploymentStatus.LastStateOneofCase.Dependencies:
                    if (deploymentStatus.Dependencies == DependenciesState.DependenciesNotAttempted
                        || deploymentStatus.Dependencies == DependenciesState.DependenciesInProgress)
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
            AppStatus status = AppStatus.INSTALLING;
            switch (deploymentStatus.LastStateCase)
            {
                case DeploymentStatus.LastStateOneofCase.Download:
                    if (deploymentStatus.Download == DownloadState.DownloadSuspended
                        || deploymentStatus.Download == DownloadState.DownloadContinueSuspendedDownload)
                    {
                        status = AppStatus.DOWNLOAD_IN_PROGRESS;
                    }
                    break;
                case DeploymentStatus.LastStateOneofCase.Execution:
                    switch (deploymentStatus.Execution)
                    {
                        case DeploymentExecutionState.ExecutionNotAttempted:
                        case DeploymentExecutionState.ExecutionPartialSuccess:
                            break;
                        case DeploymentExecutionState.ExecutionReboot:
                            status = AppStatus.PENDING_REBOOT;
                            break;
                        case DeploymentExecutionState.ExecutionDefer:
                        case DeploymentExecutionState.ExecutionGatherStatus:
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
            AppStatus status = deploymentStatus.CheckDeviceEligibilityStatus();
            if (status != AppStatus.UNKNOWN)
            {
                return status;
            }
            switch (deploymentStatus.LastStateCase)
            {
                case DeploymentStatus.LastStateOneofCase.SanitizeCache:
                    if (deploymentStatus.SanitizeCache == SanitizeCacheState.SanitizeCacheNotAttempted
                        || deploymentStatus.SanitizeCache == SanitizeCacheState.SanitizeCacheInProgress)
                        status = AppStatus.DOWNLOAD_IN_PROGRESS;
                    break;
                case DeploymentStatus.LastStateOneofCase.Download:
                    if (deploymentStatus.Download == DownloadState.DownLoadNotAttempted
                        || deploymentStatus.Download == DownloadState.DownloadInProgress)
                        status = AppStatus.DOWNLOAD_IN_PROGRESS;
                    break;
                case DeploymentStatus.LastStateOneofCase.TransformCache:
                    if (deploymentStatus.TransformCache == TransformCacheState.CacheTransformNotAttempted
                        || deploymentStatus.TransformCache == TransformCacheState.CacheTransformInProgress)
                        status = AppStatus.DOWNLOAD_IN_PROGRESS;
                    break;
                case DeploymentStatus.LastStateOneofCase.Execution:
                    if (deploymentStatus.Execution == DeploymentExecutionState.ExecutionNotAttempted
                        || deploymentStatus.Execution == DeploymentExecutionState.ExecutionInProgress
                        || deploymentStatus.Execution == DeploymentExecutionState.ExecutionReboot)
                        status = AppStatus.INSTALLING;
                    break;
                case DeploymentStatus.LastStateOneofCase.FinalDetection:
                    if (deploymentStatus.FinalDetection == FinalDetectionState.FinalDetectionNotAttempted
                        || deploymentStatus.FinalDetection == FinalDetectionState.FinalDetectionInProgress)
                        status = AppStatus.INSTALLING;
                    break;
            }

            return status;
        }
    }
}
