/*
 * Converts a DeploymentOperation into an ApplicationDeploymentStatus. GetStatus first rejects an
 * undefined operation state, then switches on the operation's Action. Refresh and detect go to the
 * private GetDetectStatus, install goes to GetInstallStatus, and uninstall uses GetUninstallStatus
 * only while the app is still installed. The caller's isInstalled flag can override what the
 * operation itself reports, and any case not handled ends as Unknown.
 */
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Enums;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Extension
{
    /// <summary>
    /// Helper class to convert DeploymentOperation to ApplicationDeploymentStatus.
    /// </summary>
    public static class DeploymentOperationExtensions
    {
        /// <summary>
        /// Get the status of the operation based on input and convert to Application deployment status.
        /// </summary>
        /// <param name="deploymentOperation">deployment operation.</param>
        /// <param name="isInstalled">is installed.</param>
        /// <returns>application deployment status.</returns>
        public static ApplicationDeploymentStatus GetStatus(this DeploymentOperation deploymentOperation, bool isInstalled)
        {
            var state = deploymentOperation.State;
            // Checked before the action switch, so no action branch ever sees an undefined state.
            if (state == OperationStateType.OperationUndefined)
            {
                return ApplicationDeploymentStatus.Unknown;
            }

            switch (deploymentOperation.Action)
            {
                case OperationType.OperationRefresh:
                    // An aborting refresh is reported as Aborted, and any other refresh state is
                    // judged like a detection.
                    return state == OperationStateType.OperationAborting ?
                        ApplicationDeploymentStatus.Aborted : GetDetectStatus(deploymentOperation, isInstalled);
                case OperationType.OperationDetect:
                    return GetDetectStatus(deploymentOperation, isInstalled);
                case OperationType.Install:
                    return deploymentOperation.GetInstallStatus(isInstalled);
                case OperationType.Uninstall:
                    // An aborting uninstall is UninstallFailed. If the app is no longer installed,
                    // the result is Uninstalled whatever the operation reports; otherwise the
                    // deployment state decides through GetUninstallStatus.
                    return state == OperationStateType.OperationAborting ?
                        ApplicationDeploymentStatus.UninstallFailed : isInstalled ? deploymentOperation.Status.GetUninstallStatus() : ApplicationDeploymentStatus.Uninstalled;
            }

            // Reached for any action not listed above.
            return ApplicationDeploymentStatus.Unknown;
        }

        /// <summary>
        /// Get the status of the operation based on input and convert to Application deployment status.
        /// </summary>
        /// <param name="deploymentStatus">deployment status.</param>
        /// <returns>application deployment status.</returns>
        public static ApplicationDeploymentStatus GetUninstallStatus(this DeploymentStatus deploymentStatus)
        {
            // Only undefined, failed and succeeded states are mapped; every other deployment
            // state, such as queued, falls to Unknown below.
            switch (deploymentStatus.DeploymentState)
            {
                case DeploymentStateType.DeploymentUndefined:
                    return ApplicationDeploymentStatus.Unknown;
                case DeploymentStateType.Failed:
                    return ApplicationDeploymentStatus.UninstallFailed;
                case DeploymentStateType.DeploymentSucceeded:
                    return ApplicationDeploymentStatus.Uninstalled;
            }

            return ApplicationDeploymentStatus.Unknown;
        }

        /// <summary>
        /// Get the status of the operation based on input and convert to Application deployment status.
        /// </summary>
        /// <param name="deploymentOperation">deployment operation.</param>
        /// <param name="isInstalled">is installed.</param>
        /// <returns>application deployment status.</returns>
        public static ApplicationDeploymentStatus GetInstallStatus(this DeploymentOperation deploymentOperation, bool isInstalled)
        {
            var status = deploymentOperation.Status;
            // LastStateCase tells which last-state value the status holds; the checks below
            // compare it with FirstDetection and Execution.
            var lastState = deploymentOperation.Status.LastStateCase;
            // The operation state is checked before the deployment state, so an aborting install
            // is InstallFailed even if its deployment state reads succeeded.
            switch (deploymentOperation.State)
            {
                case OperationStateType.OperationUndefined:
                    return ApplicationDeploymentStatus.Unknown;
                case OperationStateType.OperationAborting:
                    return ApplicationDeploymentStatus.InstallFailed;
            }

            switch (status.DeploymentState)
            {
                case DeploymentStateType.DeploymentQueued:
                    // Queued is reported only when the first detection found the app not
                    // installed; a queued install with any other last state is Unknown.
                    return lastState == DeploymentStatus.LastStateOneofCase.FirstDetection && status.FirstDetection == FirstDetectionState.NotInstalled
                        ? ApplicationDeploymentStatus.Queued : ApplicationDeploymentStatus.Unknown;
                case DeploymentStateType.Failed:
                    return ApplicationDeploymentStatus.InstallFailed;
                case DeploymentStateType.DeploymentSucceeded:
                    // When the caller already knows the app is installed, that decides the result
                    // without looking at how far the deployment got.
                    if (isInstalled)
                    {
                        return ApplicationDeploymentStatus.Installed;
                    }

                    // This comparison relies on the order of the enum, so every last-state case
                    // declared before Execution counts as not yet executed. For example,
                    // FirstDetection with NotInstalled gives Installing.
                    if (lastState < DeploymentStatus.LastStateOneofCase.Execution)
                    {
                        return lastState == DeploymentStatus.LastStateOneofCase.FirstDetection && status.FirstDetection == FirstDetectionState.Installed
                            ? ApplicationDeploymentStatus.Installed : ApplicationDeploymentStatus.Installing;
                    }

                    // Once execution or a later step has been reached, a succeeded deployment is
                    // reported as Installed even though isInstalled is false.
                    return ApplicationDeploymentStatus.Installed;
            }

            return ApplicationDeploymentStatus.Unknown;
        }

        /// <summary>
        /// Gives a definite answer only for a completed, succeeded operation whose last state is
        /// the first detection; every other combination is Unknown.
        /// </summary>
        private static ApplicationDeploymentStatus GetDetectStatus(DeploymentOperation deploymentOperation, bool isInstalled)
        {
            if (deploymentOperation.State == OperationStateType.OperationCompleted && deploymentOperation.Status.DeploymentState == DeploymentStateType.DeploymentSucceeded && deploymentOperation.Status.LastStateCase == DeploymentStatus.LastStateOneofCase.FirstDetection)
            {
                // Installed needs both the detection result and the caller's flag to agree. If the
                // detection says installed but isInstalled is false, the method falls through to
                // Unknown.
                if ((deploymentOperation.Status.FirstDetection == FirstDetectionState.Installed) && isInstalled)
                {
                    return ApplicationDeploymentStatus.Installed;
                }
                else if (deploymentOperation.Status.FirstDetection == FirstDetectionState.NotInstalled)
                {
                    // A detection of NotInstalled gives Uninstalled whatever isInstalled says.
                    return ApplicationDeploymentStatus.Uninstalled;
                }
            }

            return ApplicationDeploymentStatus.Unknown;
        }
    }
}
