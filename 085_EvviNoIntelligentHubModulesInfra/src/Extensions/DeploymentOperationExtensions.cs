/*
 * Maps a hub deployment operation, together with the caller's flag for whether the app is
 * currently installed, onto one ApplicationInstallStatus. GetStatus picks a path by the
 * operation's action: install and refresh use the install mapping, detect uses a detection check,
 * and remove uses the uninstall mapping. Those mappings settle queued and aborting operation
 * states themselves and hand other states to the DeploymentStatus extensions, which read the
 * deployment state first and the last reported stage second. No state is shared between calls, and
 * unmatched actions or deployment states fall back to NotInstalled.
 */
using EvviNo.Hub.HubApi.Apps;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions
{
    public static class DeploymentOperationExtensions
    {
        /// <summary>
        /// For example, an install whose operation is neither queued nor aborting and whose
        /// deployment succeeded reads Installed when isInstalled is true, whatever its last stage.
        /// </summary>
        public static ApplicationInstallStatus GetStatus(this DeploymentOperation deploymentOperation, bool isInstalled)
        {
            // This check runs before the action switch, so the helpers below can read the
            // operation's State without a null check.
            if (deploymentOperation == null || deploymentOperation.State == OperationStateType.OperationUndefined)
            {
                return ApplicationInstallStatus.NotInstalled;
            }

            switch (deploymentOperation.Action)
            {
                case OperationType.OperationInstall:
                    {
                        // Only install operations can report AbortPending. Every other install
                        // state goes through the install mapping.
                        if (deploymentOperation.State == OperationStateType.OperationAborting)
                            return ApplicationInstallStatus.AbortPending;
                        return GetInstallStatus(deploymentOperation, isInstalled);
                    }
                case OperationType.OperationDetect:
                    return GetDetectStatus(deploymentOperation, isInstalled);
                // Refresh skips the AbortPending check, so an aborting refresh reads
                // DownloadFailed or FailedToInstall instead.
                case OperationType.OperationRefresh:
                    return GetInstallStatus(deploymentOperation, isInstalled);
                // Removal has its own mapping, where a queued or downloading operation reads
                // UninstallPending.
                case OperationType.OperationRemove:
                    return GetUninstallStatus(deploymentOperation, isInstalled);
                default:
                    break;
            }

            return ApplicationInstallStatus.NotInstalled;
        }

        private static ApplicationInstallStatus GetDetectStatus(DeploymentOperation deploymentOperation, bool isInstalled)
        {
            // All three conditions must hold. A completed operation whose last state is not
            // FirstDetection gives NotInstalled, even when it succeeded.
            if (deploymentOperation.State == OperationStateType.OperationCompleted &&
                deploymentOperation.Status.DeploymentState == DeploymentStateType.DeploymentSucceeded &&
                deploymentOperation.Status.LastStateCase == DeploymentStatus.LastStateOneofCase.FirstDetection)
            {
                // Installed needs both the detection result and isInstalled; a detection of
                // installed while isInstalled is false drops through to NotInstalled.
                if (deploymentOperation.Status.FirstDetection == FirstDetectionState.FirstDetectionInstalled && isInstalled)
                    return ApplicationInstallStatus.Installed;
                if (deploymentOperation.Status.FirstDetection == FirstDetectionState.FirstDetectionNotInstalled)
                    return ApplicationInstallStatus.Uninstalled;
            }
            return ApplicationInstallStatus.NotInstalled;
        }

        /// <summary>
        /// Serves install and refresh operations: queued and aborting operation states are decided
        /// here, and every other state by the operation's DeploymentStatus.
        /// </summary>
        private static ApplicationInstallStatus GetInstallStatus(DeploymentOperation deploymentOperation, bool isInstalled)
        {
            switch (deploymentOperation.State)
            {
                case OperationStateType.OperationQueued:
                    return ApplicationInstallStatus.Queued;
                case OperationStateType.OperationAborting:
                    // Only refresh operations reach this branch, since aborting installs return
                    // AbortPending in GetStatus; an aborting operation without a status reads
                    // FailedToInstall.
                    return deploymentOperation.Status != null && deploymentOperation.Status.LastStateCase == DeploymentStatus.LastStateOneofCase.Download ? ApplicationInstallStatus.DownloadFailed : ApplicationInstallStatus.FailedToInstall;
            }

            return deploymentOperation.Status.GetInstallStatus(isInstalled);
        }

        private static ApplicationInstallStatus GetUninstallStatus(DeploymentOperation deploymentOperation, bool isInstalled)
        {
            switch (deploymentOperation.State)
            {
                case OperationStateType.OperationDownloading:
                case OperationStateType.OperationQueued:
                    return ApplicationInstallStatus.UninstallPending;
                case OperationStateType.OperationAborting:
                    return ApplicationInstallStatus.FailedToUnInstall;
            }

            // If the caller reports the app as not installed, the removal reads Uninstalled
            // whatever the deployment status says; otherwise the status decides.
            return isInstalled ? deploymentOperation.Status.GetUninstallStatus() : ApplicationInstallStatus.Uninstalled;
        }

        /// <summary>
        /// Reads the deployment state first and the last reported stage second; isInstalled matters
        /// only for queued and succeeded states.
        /// </summary>
        public static ApplicationInstallStatus GetInstallStatus(this DeploymentStatus deploymentStatus, bool isInstalled)
        {
            switch (deploymentStatus.DeploymentState)
            {
                case DeploymentStateType.DeploymentUndefined:
                    return ApplicationInstallStatus.NotInstalled;
                case DeploymentStateType.DeploymentQueued:
                    // A queued deployment for an app that is already installed reads NotInstalled;
                    // otherwise the last stage picks a finer status.
                    return isInstalled ? ApplicationInstallStatus.NotInstalled : GetAppStatusForQueued(deploymentStatus);
                case DeploymentStateType.DeploymentInProgress:
                    // These tests use the numeric order of LastStateOneofCase: stages ordered
                    // before Download read Queued, and stages after it read Installing.
                    if (deploymentStatus.LastStateCase < DeploymentStatus.LastStateOneofCase.Download)
                        return ApplicationInstallStatus.Queued;
                    if (deploymentStatus.LastStateCase > DeploymentStatus.LastStateOneofCase.Download)
                        return ApplicationInstallStatus.Installing;
                    // When the last stage is exactly Download, neither test matches and the method
                    // returns NotInstalled at its end.
                    break;

                case DeploymentStateType.DeploymentFailed:
                    return deploymentStatus.LastStateCase == DeploymentStatus.LastStateOneofCase.Download
                        ? ApplicationInstallStatus.DownloadFailed
                        : ApplicationInstallStatus.FailedToInstall;
                case DeploymentStateType.DeploymentSucceeded:
                    // isInstalled settles success directly; without it the last stage decides
                    // between Installing and Installed.
                    return isInstalled ? ApplicationInstallStatus.Installed : GetInstallStatusForSucceeded(deploymentStatus);
            }

            return ApplicationInstallStatus.NotInstalled;
        }

        private static ApplicationInstallStatus GetInstallStatusForSucceeded(DeploymentStatus deploymentStatus)
        {
            // The only caller in this class passes a succeeded status, so this throws only if the
            // helper is called with another state.
            if (deploymentStatus.DeploymentState != DeploymentStateType.DeploymentSucceeded)
                throw new InvalidOperationException();

            // Success before the Execution stage still reads as Installing, unless the last
            // state is a detection that found the app installed.
            if (deploymentStatus.LastStateCase < DeploymentStatus.LastStateOneofCase.Execution &&
                (deploymentStatus.LastStateCase != DeploymentStatus.LastStateOneofCase.FirstDetection ||
                 deploymentStatus.FirstDetection != FirstDetectionState.FirstDetectionInstalled))
            {
                return ApplicationInstallStatus.Installing;
            }

            return ApplicationInstallStatus.Installed;
        }

        /// <summary>
        /// Refines a queued deployment for an app not yet installed, using the last reported stage.
        /// </summary>
        private static ApplicationInstallStatus GetAppStatusForQueued(DeploymentStatus deploymentStatus)
        {
            if (deploymentStatus.DeploymentState != DeploymentStateType.DeploymentQueued)
                throw new InvalidOperationException();

            switch (deploymentStatus.LastStateCase)
            {
                // Only a detection that found the app missing reads Queued; any other detection
                // value reads NotInstalled.
                case DeploymentStatus.LastStateOneofCase.FirstDetection:
                    return deploymentStatus.FirstDetection == FirstDetectionState.FirstDetectionNotInstalled ? ApplicationInstallStatus.Queued : ApplicationInstallStatus.NotInstalled;
                case DeploymentStatus.LastStateOneofCase.Download:
                    // Any download value other than succeeded reads Downloading.
                    return deploymentStatus.Download == DownloadState.DownloadSucceeded
                        ? ApplicationInstallStatus.Downloaded
                        : ApplicationInstallStatus.Downloading;
            }

            // Every other last stage reads Installing, even though the deployment itself is still
            // queued.
            return ApplicationInstallStatus.Installing;
        }

        /// <summary>
        /// Maps a deployment status for a removal: queued and in-progress both read
        /// UninstallPending, and there is no isInstalled input.
        /// </summary>
        public static ApplicationInstallStatus GetUninstallStatus(this DeploymentStatus deploymentStatus)
        {
            switch (deploymentStatus.DeploymentState)
            {
                case DeploymentStateType.DeploymentUndefined:
                    return ApplicationInstallStatus.NotInstalled;
                case DeploymentStateType.DeploymentInProgress:
                    return ApplicationInstallStatus.UninstallPending;
                case DeploymentStateType.DeploymentSucceeded:
                    return ApplicationInstallStatus.Uninstalled;
                case DeploymentStateType.DeploymentQueued:
                    return ApplicationInstallStatus.UninstallPending;
                case DeploymentStateType.DeploymentFailed:
                    return ApplicationInstallStatus.FailedToUnInstall;
            }

            return ApplicationInstallStatus.NotInstalled;
        }
    }
}
