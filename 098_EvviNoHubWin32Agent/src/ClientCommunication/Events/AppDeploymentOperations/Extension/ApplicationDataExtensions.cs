/*
 * Builds the ApplicationInstallationStatus record reported for a Win32 app. One overload combines
 * the app's ApplicationData with a DeploymentOperation and takes its status from
 * DeploymentOperationExtensions.GetStatus. The other overload uses only the ApplicationData and
 * maps its Stage through GetStatus. Both set ApplicationType to Win32 and Source to Sfd, copy the
 * same identity and context fields, and fall back to the current time when no date can be parsed.
 * Completed is always computed from the chosen status by the private Completed method, so both
 * paths agree on which statuses count as finished.
 */
using Entity = EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Entity;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Enums;
using EvviNo.Hub.HubApi.Apps;
using System;
using System.Globalization;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Extension
{
    /// <summary>
    /// Helper class to convert application data to application installation status.
    /// </summary>
    public static class ApplicationDataExtensions
    {
        /// <summary>
        ///  AppDeployment Api<paramref name="deploymentOperation"/> entity 'Flags' is added to update the status.
        /// Get the status of the operation based on input and convert to application installation status.
        /// </summary>
        /// <param name="applicationData">application data.</param>
        /// <param name="deploymentOperation">deployment operation.</param>
        /// <returns>application installation status.</returns>
        public static Entity.ApplicationInstallationStatus GetApplicationInstallationStatus(this ApplicationData applicationData, DeploymentOperation deploymentOperation)
        {
            // The operation decides the status, but the app's IsInstalled flag is passed along and
            // can override it, for example turning a succeeded install into Installed.
            var status = DeploymentOperationExtensions.GetStatus(deploymentOperation, applicationData.IsInstalled);
            // A StartTime that is null or unparseable makes TryParse fail, so InstallDate falls
            // back to DateTimeOffset.Now. This overload parses with the current culture, and a
            // missing Flags object leaves HideNotification false.
            DateTimeOffset installDate;
            return new Entity.ApplicationInstallationStatus()
            {
                ApplicationType = ApplicationType.Win32,
                Source = InstallStatusSource.Sfd,
                UpgradeCode = applicationData.UpgradeCode,
                Version = applicationData.Version,
                UserInstalled = applicationData.IsUserInstalled,
                AssumeManaged = applicationData.IsAssumeManaged,
                HideNotification = deploymentOperation.Flags?.HideNotifications ?? false,
                Name = applicationData.Name,
                LastParentId = deploymentOperation.ParentProductCode,
                InstallDate = DateTimeOffset.TryParse(deploymentOperation.StartTime, out installDate) ? installDate : DateTimeOffset.Now,
                Status = status,
                Completed = Completed(status)
            };
        }

        /// <summary>
        ///  LastResultOperationFlags.HideNotifications is used to update the status.
        /// Get the status of the operation based on input and convert to application installation status.
        /// </summary>
        /// <param name="applicationData">application data.</param>
        /// <returns>application installation status.</returns>
        public static Entity.ApplicationInstallationStatus GetApplicationInstallationStatus(this ApplicationData applicationData)
        {
            // The status comes from the app's own Stage, not from an operation, so IsInstalled
            // plays no part in this path.
            var status = applicationData.GetStatus();

            // DeploymentTime is parsed with the invariant culture and AssumeUniversal, so a time
            // with no offset is read as UTC rather than local time. A null LastResult leaves
            // LastParentId null and HideNotification false.
            DateTimeOffset installDate;
            return new Entity.ApplicationInstallationStatus()
            {
                ApplicationType = ApplicationType.Win32,
                Source = InstallStatusSource.Sfd,
                UpgradeCode = applicationData.UpgradeCode,
                Version = applicationData.Version,
                UserInstalled = applicationData.IsUserInstalled,
                AssumeManaged = applicationData.IsAssumeManaged,
                HideNotification = applicationData.LastResult?.LastOperationFlags?.HideNotifications ?? false,
                Name = applicationData.Name,
                LastParentId = applicationData.LastResult?.LastParentProductCode,
                InstallDate = DateTimeOffset.TryParse(applicationData.DeploymentTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out installDate) ? installDate : DateTimeOffset.Now,
                Status = status,
                Completed = Completed(status)
            };
        }

        /// <summary>
        /// Get the status of the operation based on input and convert to application installation status.
        /// </summary>
        /// <param name="applicationData">application data.</param>
        /// <returns>application installation status.</returns>
        public static ApplicationDeploymentStatus GetStatus(this ApplicationData applicationData)
        {
            // Maps each listed stage one to one onto the status of the same name, so a new stage
            // needs its own case here or it is reported as Unknown.
            switch (applicationData.Stage)
            {
                case DeploymentStage.Queued:
                    return ApplicationDeploymentStatus.Queued;

                case DeploymentStage.Downloading:
                    return ApplicationDeploymentStatus.Downloading;

                case DeploymentStage.DownloadFailed:
                    return ApplicationDeploymentStatus.DownloadFailed;

                case DeploymentStage.Downloaded:
                    return ApplicationDeploymentStatus.Downloaded;

                case DeploymentStage.Installing:
                    return ApplicationDeploymentStatus.Installing;

                case DeploymentStage.Installed:
                    return ApplicationDeploymentStatus.Installed;

                case DeploymentStage.InstallFailed:
                    return ApplicationDeploymentStatus.InstallFailed;

                case DeploymentStage.Uninstalled:
                    return ApplicationDeploymentStatus.Uninstalled;

                case DeploymentStage.Uninstalling:
                    return ApplicationDeploymentStatus.Uninstalling;

                case DeploymentStage.UninstallFailed:
                    return ApplicationDeploymentStatus.UninstallFailed;

                case DeploymentStage.InstallScheduled:
                    return ApplicationDeploymentStatus.InstallScheduled;

                case DeploymentStage.DownloadScheduled:
                    return ApplicationDeploymentStatus.DownloadScheduled;

                // None is grouped with default, so an unset stage and any stage not listed above
                // both give Unknown.
                case DeploymentStage.None:
                default:
                    return ApplicationDeploymentStatus.Unknown;
            }
        }

        /// <summary>
        /// Decides whether a status counts as finished. Success, every failure kind, Aborted and
        /// the two scheduled states return true.
        /// </summary>
        private static bool Completed(ApplicationDeploymentStatus status)
        {
            switch (status)
            {
                case ApplicationDeploymentStatus.Installed:
                case ApplicationDeploymentStatus.InstallFailed:
                case ApplicationDeploymentStatus.DownloadFailed:
                case ApplicationDeploymentStatus.CatastrophicFailure:
                case ApplicationDeploymentStatus.UninstallFailed:
                case ApplicationDeploymentStatus.Uninstalled:
                case ApplicationDeploymentStatus.UninstallCatastrophicFailure:
                case ApplicationDeploymentStatus.Aborted:
                // Scheduled states are counted as completed together with the final outcomes.
                case ApplicationDeploymentStatus.InstallScheduled:
                case ApplicationDeploymentStatus.DownloadScheduled:
                    return true;

                case ApplicationDeploymentStatus.Queued:
                case ApplicationDeploymentStatus.Downloading:
                case ApplicationDeploymentStatus.Downloaded:
                case ApplicationDeploymentStatus.Installing:
                case ApplicationDeploymentStatus.Uninstalling:
                case ApplicationDeploymentStatus.Unknown:
                // In-progress states, Unknown and any value not listed here return false.
                default:
                    return false;
            }
        }
    }
}
