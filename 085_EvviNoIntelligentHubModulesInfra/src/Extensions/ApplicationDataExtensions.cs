/*
 * Builds an ApplicationInstallationStatus snapshot for an ApplicationData record through four
 * public overloads. They differ in where the status, progress, notification flag, parent id and
 * install date come from: the record's own stage and last result, a deployment operation, a
 * download progress, or a mix of these. Each overload first calls the private status-based builder
 * to fill the fields they all share, then overwrites the fields that depend on its source. A null
 * record always yields a bare NotApplicable status. Two further helpers use the record's UserId to
 * classify it as device-level or as user-level for a given user SID.
 */
using System;
using System.Globalization;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions
{
    /// <summary>
    /// Provides extension methods for application data.
    /// </summary>
    public static class ApplicationDataExtensions
    {
        #region Public Extension Methods


        /// <summary>
        /// Gets the application installation status from application data and deployment operation.
        /// </summary>
        /// <param name="applicationData">Application Data</param>
        /// <param name="deploymentOperation">DeploymentOperation</param>
        /// <returns>An <see cref="ApplicationInstallationStatus"/>instance.</returns>
        public static ApplicationInstallationStatus GetApplicationInstallationStatus(
            this ApplicationData applicationData,
            DeploymentOperation deploymentOperation)
        {
            if (applicationData != null)
            {
                // Status comes from the deployment operation, given whether the record is
                // installed. deploymentOperation is used here and below, so callers must pass a
                // non-null one.
                var status = deploymentOperation.GetStatus(applicationData.IsInstalled);
                var result = applicationData.GetApplicationInstallationStatus(status);
                result.HideNotification = deploymentOperation.Flags?.HideNotifications ?? false;
                result.LastParentId = deploymentOperation.ParentProductCode;
                // Progress is binary in this overload: 100 only for Installed, and 0 for every
                // other status, including in-flight ones such as Downloading.
                result.Progress = (status == ApplicationInstallStatus.Installed) ? 100 : 0;
                // The start time is parsed with the invariant culture, and a string without an
                // offset is taken as UTC. An unparsable or null string falls back to the current
                // local time instead of failing.
                result.InstallDate = DateTimeOffset.TryParse(deploymentOperation.StartTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var parsedDate) ? parsedDate : DateTimeOffset.Now;
                return result;
            }

            // Only Status is set on this fallback, so the name, version and ids stay at their
            // defaults.
            return new ApplicationInstallationStatus { Status = ApplicationInstallStatus.NotApplicable };
        }

        /// <summary>
        /// Gets the application installation status from application data.
        /// </summary>
        /// <param name="applicationData">Application Data</param>
        /// <returns>An <see cref="ApplicationInstallationStatus"/>instance.</returns>
        public static ApplicationInstallationStatus GetApplicationInstallationStatus(
            this ApplicationData applicationData)
        {
            if (applicationData != null)
            {
                // Here the status is derived from the record's Stage through the private mapping
                // below, with no outside operation involved.
                var status = applicationData.GetApplicationInstallStatus();
                var result = applicationData.GetApplicationInstallationStatus(status);
                // The flags and parent code come from the record's last result. If LastResult or
                // its flags are missing, notifications are not hidden and the parent id is null.
                result.HideNotification = applicationData.LastResult?.LastOperationFlags?.HideNotifications ?? false;
                result.LastParentId = applicationData.LastResult?.LastParentProductCode;
                result.Progress = (status == ApplicationInstallStatus.Installed) ? 100 : 0;
                // This uses the same parsing and fallback rule as the deployment overload, but
                // reads the record's DeploymentTime.
                result.InstallDate = DateTimeOffset.TryParse(applicationData.DeploymentTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var parsedDate) ? parsedDate : DateTimeOffset.Now;
                return result;
            }

            return new ApplicationInstallationStatus { Status = ApplicationInstallStatus.NotApplicable };
        }

        /// <summary>
        /// Gets the application installation status from application data and download progress.
        /// </summary>
        /// <param name="applicationData">Application Data</param>
        /// <param name="downloadProgress">Download Progress</param>
        /// <returns>An <see cref="ApplicationInstallationStatus"/>instance.</returns>
        public static ApplicationInstallationStatus GetApplicationInstallationStatus(
            this ApplicationData applicationData,
            DownloadProgress downloadProgress)
        {
            // Three conditions must all hold to go further: both arguments are non-null, and the
            // download progress reports some status other than NotApplicable for the record's
            // installed state.
            if (applicationData != null && downloadProgress != null &&
                downloadProgress.GetStatus(applicationData.IsInstalled) != ApplicationInstallStatus.NotApplicable)
            {
                // The result is built from the record's stage, not from the download status tested
                // above, so the two can differ.
                var result = applicationData.GetApplicationInstallationStatus();
                // Only a stage that maps to Installed or ReadyToInstall is kept, with its progress
                // replaced by the download's figure. Any other stage falls through to the
                // NotApplicable result; for example, DataLoaded maps to Downloading and is
                // dropped.
                if (result.Status == ApplicationInstallStatus.Installed ||
                    result.Status == ApplicationInstallStatus.ReadyToInstall)
                {
                    result.Progress = downloadProgress.GetDownloadProgress(result.Status);
                    return result;
                }
            }

            return new ApplicationInstallationStatus { Status = ApplicationInstallStatus.NotApplicable };
        }

        /// <summary>
        /// Gets the application installation status from application download and deployment operation.
        /// </summary>
        /// <param name="applicationData">Application Data</param>
        /// <param name="deploymentOperation">DeploymentOperation</param>
        /// <param name="downloadProgress">Download Progress</param>
        /// <returns>An <see cref="ApplicationInstallationStatus"/>instance.</returns>
        public static ApplicationInstallationStatus GetApplicationInstallationStatus(
            this ApplicationData applicationData,
            DeploymentOperation deploymentOperation,
            DownloadProgress downloadProgress)
        {
            if (applicationData != null)
            {
                // Unlike the download-only overload, the status here comes from the download
                // progress itself rather than from the record's stage. The flags, parent id and
                // start time come from the deployment operation.
                var status = downloadProgress.GetStatus(applicationData.IsInstalled);
                var result = applicationData.GetApplicationInstallationStatus(status);
                result.HideNotification = deploymentOperation.Flags?.HideNotifications ?? false;
                result.LastParentId = deploymentOperation.ParentProductCode;
                // When a download progress is present, its own figure for the status is used.
                // Otherwise the 100-or-0 rule of the other overloads applies.
                result.Progress = (downloadProgress != null) ? downloadProgress.GetDownloadProgress(status) : (status == ApplicationInstallStatus.Installed) ? 100 : 0;
                result.InstallDate = DateTimeOffset.TryParse(deploymentOperation.StartTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var parsedDate) ? parsedDate : DateTimeOffset.Now;

                return result;
            }

            return new ApplicationInstallationStatus { Status = ApplicationInstallStatus.NotApplicable };
        }

        #endregion

        #region Other Extension Methods

        /// <summary>
        /// Translates the record's deployment stage one to one into an install status. Some names
        /// change on the way: Processed becomes Installed, Uninstalled becomes NotInstalled,
        /// CleanUpPerformed becomes Completed and DataLoaded becomes Downloading. Any stage not
        /// listed yields NotApplicable.
        /// </summary>
        private static ApplicationInstallStatus GetApplicationInstallStatus(
            this ApplicationData applicationData)
        {
            if (applicationData == null)
            {
                return ApplicationInstallStatus.NotApplicable;
            }

            switch (applicationData.Stage)
            {
                case DeploymentStage.DataLoaded:
                    return ApplicationInstallStatus.Downloading;
                case DeploymentStage.ReadyToInstall:
                    return ApplicationInstallStatus.ReadyToInstall;
                case DeploymentStage.Processed:
                    return ApplicationInstallStatus.Installed;
                case DeploymentStage.Uninstalled:
                    return ApplicationInstallStatus.NotInstalled;
                case DeploymentStage.Decoded:
                    return ApplicationInstallStatus.Decoded;
                case DeploymentStage.Decoding:
                    return ApplicationInstallStatus.Decoding;
                case DeploymentStage.Installing:
                    return ApplicationInstallStatus.Installing;
                case DeploymentStage.Uninstalling:
                    return ApplicationInstallStatus.Uninstalling;
                case DeploymentStage.PreparedToDecode:
                    return ApplicationInstallStatus.PreparedToDecode;
                case DeploymentStage.Cancelling:
                    return ApplicationInstallStatus.Cancelling;
                case DeploymentStage.Paused:
                    return ApplicationInstallStatus.Paused;
                case DeploymentStage.WaitingForNetwork:
                    return ApplicationInstallStatus.WaitingForNetwork;
                case DeploymentStage.CleanUpPerformed:
                    return ApplicationInstallStatus.Completed;
                default:
                    return ApplicationInstallStatus.NotApplicable;
            }
        }

        /// <summary>
        /// Fills the fields every public overload shares and leaves Progress at 0 for the caller to
        /// overwrite. It does not check applicationData for null; each public caller does that
        /// first. Null Version and ProductCode become empty strings, both for the id conversion and
        /// for the stored Version. The application type is always Win32, the source is always Sfd,
        /// and Completed is derived from the given status.
        /// </summary>
        private static ApplicationInstallationStatus GetApplicationInstallationStatus(this ApplicationData applicationData, ApplicationInstallStatus appInstallStatus)
        {
            (string familyNameOrId, string fullNameOrId2) = (applicationData.Version ?? string.Empty).ConvertVersionHash(applicationData.ProductCode ?? string.Empty);

            //Create context
            return new ApplicationInstallationStatus
            {
                FamilyNameOrId = familyNameOrId,
                FullNameOrId2 = fullNameOrId2,
                ApplicationType = ApplicationType.Win32,
                Source = InstallStatusSource.Sfd,
                UpgradeCode = applicationData.UpgradeCode,
                Version = applicationData.Version ?? string.Empty,
                UserInstalled = applicationData.IsUserInstalled,
                AssumeManaged = applicationData.IsAssumeManaged,
                Name = applicationData.Name,
                Progress = 0,
                Status = appInstallStatus,
                Completed = appInstallStatus.Completed()
            };
        }

        /// <summary>
        /// Determines whether the application is deployed at the device level.
        /// Treat null/empty userId as SYSTEM/device-level installation.
        /// </summary>
        /// <param name="app">The application data to check.</param>
        /// <returns><c>true</c> if the application is device-level; otherwise, <c>false</c>.</returns>
        public static bool IsDeviceLevelApp(this ApplicationData app)
        {
            // A null record is never device-level, and a UserId that is null, empty or only
            // whitespace counts as device-level.
            return app != null && string.IsNullOrWhiteSpace(app.UserId);
        }

        /// <summary>
        /// Determines whether the application is deployed at user-level and is targeted to the current user.
        /// </summary>
        /// <param name="app">The application data to check.</param>
        /// <param name="userSid">The SID of the current user.</param>
        /// <returns><c>true</c> if the application is a user-level app and targeted for the current user; otherwise, <c>false</c>.</returns>
        public static bool IsUserLevelAppAndForCurrentUser(this ApplicationData app, string userSid)
        {
            // The SID comparison is ordinal and ignores case, so a difference in letter case still
            // matches. A null UserId on the record gives false.
            return app != null &&
                   userSid.Equals(app.UserId, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
