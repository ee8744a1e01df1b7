/*
 * Sorts ManagedStatus values into two fixed groups held in static hash sets: statuses that count
 * as failed or lost installations, and statuses that count as unmanaged. The two sets share no
 * member, so no status is both. Any status in neither set returns false from both checks.
 */
using System.Collections.Generic;
using ManagedStatus = LanvaRen.UEM.DeviceSampling.Models.ManagedStatus;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public static class ManagedStatusHelper
    {
        private static readonly HashSet<ManagedStatus> UnManagedStatuses = new HashSet<ManagedStatus>
        {
            ManagedStatus.ManagementRejected,
            ManagedStatus.UserInstalled,
            ManagedStatus.UserInstalledApp,
            ManagedStatus.PromptingForManagement,
        };

        private static readonly HashSet<ManagedStatus> ReInstallStatuses = new HashSet<ManagedStatus>
        {
            ManagedStatus.Failed,
            ManagedStatus.DependentAppValidationFailed,
            ManagedStatus.DeviceEligibilityCheckFailed,
            ManagedStatus.ExecutionFailed,
            ManagedStatus.FinalDetectionFailed,
            ManagedStatus.DownloadFailed,
            ManagedStatus.MDMRemoved,
            ManagedStatus.ManagedButUninstalled,
        };

        /// <summary>
        /// Besides the explicit failure statuses, MDMRemoved and ManagedButUninstalled also count
        /// as failed here.
        /// </summary>
        public static bool IsInstallationFailed(ManagedStatus managedStatus)
        {
            return ReInstallStatuses.Contains(managedStatus);
        }

        public static bool IsUnmanaged(ManagedStatus managedStatus)
        {
            return UnManagedStatuses.Contains(managedStatus);
        }
    }
}
