/*
 * Groups ApplicationStatusReason values into three classes through extension methods: install
 * failed, install in progress and uninstall in progress. As written the three sets share no value,
 * so a reason matches at most one check. Any reason not listed, such as NotInstalled, makes all
 * three return false.
 */
namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    /// <summary>
    /// Validates Application status state 
    /// </summary>
    public static class ApplicationStatusValidator
    {

        /// <summary>
        /// Method to Validate Install failed state
        /// </summary>
        /// <param name="statusReason">Application status Reason</param>
        /// <returns>Bool value</returns>
        public static bool CheckIfApplicationInstallFailed(this ApplicationStatusReason statusReason)
        {
            // The stacked case labels fall through to one return true. Every other value breaks
            // out and reaches the false below.
            switch (statusReason)
            {
                case ApplicationStatusReason.DownloadFailed:
                case ApplicationStatusReason.ExecutionFailed:
                case ApplicationStatusReason.Failed:
                case ApplicationStatusReason.FinalDetectionFailed:
                // Failed eligibility and dependent-app checks count as install failures, alongside
                // download and execution failures.
                case ApplicationStatusReason.DeviceEligibilityCheckFailed:
                case ApplicationStatusReason.DependentAppValidationFailed:
                    return true;

                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Method to Validate Install In progress state
        /// </summary>
        /// <param name="statusReason">Application status Reason</param>
        /// <returns>Bool value</returns>
        public static bool CheckIfApplicationInstalling(this ApplicationStatusReason statusReason)
        {
            // PendingReboot counts as still installing, as do the eligibility and dependent-app
            // checks.
            return statusReason == ApplicationStatusReason.DownloadInProgress ||
                   statusReason == ApplicationStatusReason.Installing ||
                   statusReason == ApplicationStatusReason.PendingReboot ||
                   statusReason == ApplicationStatusReason.CheckingDeviceEligibility ||
                   statusReason == ApplicationStatusReason.ValidatingDependentApps;
        }

        /// <summary>
        /// Method to Validate UnInstall In progress state
        /// </summary>
        /// <param name="statusReason">Application status Reason</param>
        /// <returns>Bool value</returns>
        public static bool CheckIfApplicationUnInstalling(this ApplicationStatusReason statusReason)
        {
            // A remove command in held state still counts as uninstalling.
            return statusReason == ApplicationStatusReason.PendingRemoval ||
                   statusReason == ApplicationStatusReason.RemoveAppCommandInHeldState;
        }
    }
}
