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
            AppStatus status = AppStatus.QUEUED;

            switch (applicationData.Stage)
            {
                case DeploymentStage.PreEvaluate:
                    status = (AppStatus?)applicationData.LastResult?.LastStatus?.CheckDeviceEligibilityStatus() ?? AppStatus.QUEUED;
                    if (status == AppStatus.UNKNOWN)
                    {
                        status = AppStatus.QUEUED;
                    }
                    break;
                case DeploymentStage.EvaluateDependencies:
                case DeploymentStage.Fetch:
                    status = AppStatus.DOWNLOAD_IN_PROGRESS;
                    break;
                case DeploymentStage.Preinstall:
                case DeploymentStage.ValidateAppDependencies:
                    status = (AppStatus?)applicationData.LastResult?.LastStatus?.GetFailureAppStatus() ?? AppStatus.FAILED;
                    break;
                case DeploymentStage.Execute:
                    status = AppStatus.INSTALLING;
                    break;
                case DeploymentStage.PostEvaluate:
                    status = applicationData.IsUserInstalled && !applicationData.IsAssumeManaged
                        ? AppStatus.INSTALLED
                        : AppStatus.MANAGED;
                    break;
                case DeploymentStage.TryUpdateUninstallCount:
                case DeploymentStage.TryUpdateSystemCount:
                    status = AppStatus.PENDING_REMOVAL;
                    break;
                case DeploymentStage.Removed:
                    status = AppStatus.MDM_REMOVED;
                    break;
                case DeploymentStage.InstallDeferred:
                    status = AppStatus.APP_INSTALL_DEFERRED;
                    break;
                case DeploymentStage.PendingReboot:
                    status = AppStatus.PENDING_REBOOT;
                    break;
                case DeploymentStage.ExecuteScheduled:
                    status = AppStatus.DOWNLOAD_SCHEDULED;
                    break;
                case DeploymentStage.GetExecutionStateScheduled:
                    status = AppStatus.INSTALL_SCHEDULED;
                    break;
            }

            return status;
        }
    }
}
