/*
 * Maps a stored application record's deployment stage to the AppStatus reported for it, falling
 * back to QUEUED for stages the switch does not list. Queued and failed stages are refined by the
 * record's last DeploymentStatus through the DeploymentStatusExtensions helpers, so they report
 * which precheck is running or which step failed rather than a bare stage.
 */
namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Extension
{
    using Enums;
    using HubApi.Apps;

    /// <summary>
    /// Provides extension methods for mapping <see cref="ApplicationData"/> to a <see cref="AppStatus"/>.
    /// </summary>
    public static class ApplicationDataStatusExtensions
    {
        /// <summary>
        /// Translates a <see cref="ApplicationData"/>'s stage and status to <see cref="AppStatus"/>.
        /// </summary>
        /// <param name="applicationData"></param>
        /// <returns></returns>
        public static AppStatus ToAppStatus(this ApplicationData applicationData)
        {
            // QUEUED is the result for any stage missing from the switch below, not only for
            // DeploymentStage.Queued.
            AppStatus status = AppStatus.QUEUED;

            switch (applicationData.Stage)
            {
                case DeploymentStage.Queued:
                    // CheckDeviceEligibilityStatus yields a specific status only while a precheck
                    // step has started; a null LastResult or LastStatus falls back to QUEUED.
                    status = applicationData.LastResult?.LastStatus?.CheckDeviceEligibilityStatus() ?? AppStatus.QUEUED;
                    // UNKNOWN means no precheck is in progress, which a queued record still
                    // reports as QUEUED rather than leaking UNKNOWN.
                    if (status == AppStatus.UNKNOWN)
                    {
                        status = AppStatus.QUEUED;
                    }
                    break;
                case DeploymentStage.Downloaded:
                // A finished download also reports DOWNLOAD_IN_PROGRESS, because installation has
                // not begun yet.
                case DeploymentStage.Downloading:
                    status = AppStatus.DOWNLOAD_IN_PROGRESS;
                    break;
                case DeploymentStage.DownloadFailed:
                case DeploymentStage.InstallFailed:
                    // Both failure stages share one lookup, so the reported reason comes from the
                    // last recorded step, not from the stage; with no recorded status the result
                    // is plain FAILED.
                    status = applicationData.LastResult?.LastStatus?.GetFailureAppStatus() ?? AppStatus.FAILED;
                    break;
                case DeploymentStage.Installing:
                    status = AppStatus.INSTALLING;
                    break;
                case DeploymentStage.Installed:
                    // INSTALLED needs both conditions; a user-installed app that is assumed
                    // managed, or any app not user-installed, reports MANAGED.
                    status = applicationData.IsUserInstalled && !applicationData.IsAssumeManaged
                        ? AppStatus.INSTALLED
                        : AppStatus.MANAGED;
                    break;
                case DeploymentStage.Uninstalling:
                    status = AppStatus.PENDING_REMOVAL;
                    break;
                case DeploymentStage.Uninstalled:
                    status = AppStatus.MDM_REMOVED;
                    break;
                case DeploymentStage.Deferred:
                    status = AppStatus.APP_INSTALL_DEFERRED;
                    break;
                case DeploymentStage.PendingReboot:
                    status = AppStatus.PENDING_REBOOT;
                    break;
                case DeploymentStage.DownloadScheduled:
                    status = AppStatus.DOWNLOAD_SCHEDULED;
                    break;
                case DeploymentStage.InstallScheduled:
                    status = AppStatus.INSTALL_SCHEDULED;
                    break;
            }

            return status;
        }
    }
}
