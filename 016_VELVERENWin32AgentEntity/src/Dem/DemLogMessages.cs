/*
 * Fixed log text for DEM installation checks and outcomes, shared by callers so each message keeps
 * one wording. Being const, each string is copied into every assembly that uses it, so a changed
 * wording reaches a caller only after that caller is rebuilt.
 */
namespace VELVEREN.Win32.Agent.Entity.Dem
{
    /// <summary>
    /// Centralized log message strings for DEM operations.
    /// </summary>
    public static class DemLogMessages
    {
        public const string FeatureFlagDisabled = "DEM Privilege Elevation feature flag is disabled.";

        public const string NoProfileDetected = "No DEM Privilege Elevation profile detected.";

        /// <summary>
        /// Used when DEM is configured outside the Hub, in which case the Hub installation does not
        /// run.
        /// </summary>
        public const string StandaloneDetected = "Standalone DEM configuration detected; Hub-managed installation skipped.";

        public const string PendingReboot = "System is pending reboot from previous operation.";

        public const string AlreadyUpToDate = "DEM is already installed.";

        public const string InstalledVersionNewer = "Installed DEM version is newer than packaged version";

        /// <summary>
        /// Logged when the installation is skipped because another MSI operation is running.
        /// </summary>
        public const string DemInstallSkippedMsiInProgressMessage = "Another MSI operation is in progress; skipping DEM installation.";

        public const string InstallerNotFound = "DEM installer file not found in the expected path.";

        public const string InstallationException = "An exception occurred during DEM installation execution.";

        /// <summary>
        /// For an installer that ran but ended with an exit code other than zero.
        /// </summary>
        public const string DemInstallFailedNonZeroExitCodeMessage = "DEM installer returned non-zero exit code.";

        public const string InstallSuccess = "DEM installation completed successfully.";

        /// <summary>
        /// The success message for an installation that still needs a sign-out or a restart to
        /// finish.
        /// </summary>
        public const string DemInstallSuccessPendingRebootMessage = "DEM installation completed successfully; To finish setup, sign out and back in to Windows, or restart the PC.";
    }
}
