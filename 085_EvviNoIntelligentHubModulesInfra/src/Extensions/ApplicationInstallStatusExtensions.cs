/*
 * Converts an ApplicationInstallStatus into one of four upper-case state strings through a fixed
 * lookup table, so many install statuses collapse into the same value. Statuses that are absent
 * from the table yield an empty string rather than an exception.
 */
using System;
using System.Collections.Generic;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions
{
    public static class ApplicationInstallStatusExtensions
    {
        /// <summary>
        /// Most table entries share this value: the failed, cancelled, uninstalled and
        /// uninstall-related statuses, plus Decoded and NotApplicable.
        /// </summary>
        private const string NotActivated = "NOT_ACTIVATED";

        /// <summary>
        /// HashMap of App Install Status to GB App Install Status.
        /// </summary>
        private static readonly Dictionary<ApplicationInstallStatus, string> AppToGBstatusMapping = new()
        {
            { ApplicationInstallStatus.Decoding, "ACTIVATION_IN_PROGRESS" },
            { ApplicationInstallStatus.NotInstalled, "ACTIVATION_IN_PROGRESS" },
            { ApplicationInstallStatus.Decoded, NotActivated },
            { ApplicationInstallStatus.NotApplicable, NotActivated },
            { ApplicationInstallStatus.Downloading, "ACTIVATION_IN_PROGRESS" },
            { ApplicationInstallStatus.ReadyToInstall, "ACTIVATION_IN_PROGRESS" },
            { ApplicationInstallStatus.Installed, "ACTIVATED" },
            { ApplicationInstallStatus.InstallFailed, NotActivated },
            { ApplicationInstallStatus.Installing, "ACTIVATION_IN_PROGRESS" },
            { ApplicationInstallStatus.PreparedToDecode, "DEACTIVATION_FAILED" },
            { ApplicationInstallStatus.Uninstalled, NotActivated },
            { ApplicationInstallStatus.DownloadedWaiting, "ACTIVATION_IN_PROGRESS" },
            { ApplicationInstallStatus.UninstallProcessing, NotActivated },
            { ApplicationInstallStatus.RetryingUnInstall, NotActivated },
            { ApplicationInstallStatus.UninstallFailed, NotActivated },
            { ApplicationInstallStatus.Cancelled, NotActivated },
            { ApplicationInstallStatus.Queued, "ACTIVATION_IN_PROGRESS" },
            { ApplicationInstallStatus.Uninstalling, NotActivated },
            { ApplicationInstallStatus.Removed, NotActivated },
        };

        /// <summary>
        /// Convert from UAP App Install Status to equivalent GB App Install Status.
        /// </summary>
        /// <param name="appInstallStatus">UAP App Install Status</param>
        /// <returns>GB App InstallStatus</returns>
        public static string ToGBAppInstallStatus(this ApplicationInstallStatus appInstallStatus)
        {
            // Some statuses are missing from the table, such as Paused, WaitingForNetwork,
            // Cancelling and Completed, which the stage mapping can produce. These return an empty
            // string instead of throwing KeyNotFoundException from the indexer.
            if (!AppToGBstatusMapping.ContainsKey(appInstallStatus))
            {
                return string.Empty;
            }

            return AppToGBstatusMapping[appInstallStatus];
        }
    }
}
