namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Entity
{
    /// <summary>
    /// Names the health monitor shares with its common part: registry paths under HKLM and the
    /// value names read there.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The agent's config override key; its values override the built-in settings.
        /// </summary>
        public const string OverrideConfigKeyPath = @"SOFTWARE\LANVAREN\ConfigOverride";

        /// <summary>
        /// One subkey per MDM account, named by the enrollment GUID.
        /// </summary>
        public const string AccountsKeyPath = @"SOFTWARE\Microsoft\Provisioning\OMADM\Accounts";

        /// <summary>
        /// One subkey per enrollment, named by the enrollment GUID, with its EnrollmentState.
        /// </summary>
        public const string EnrollmentsKeyPath = @"SOFTWARE\Microsoft\Enrollments";

        /// <summary>
        /// The product name value of an uninstall entry.
        /// </summary>
        public const string DisplayName = "DisplayName";

        /// <summary>
        /// The health monitor's own Windows service and executable (same names as the agent's
        /// CommonConstants), the folders it keeps beside its install location, and the scheduled
        /// job that starts it with TaskSchedulerJobArgument for recovery.
        /// </summary>
        public const string HealthMonitoringServiceName = "EvviNo Hub Health Monitoring Service";
        public const string HealthMonitoringExecutableName = "EvviNoHubHealthMonitoring";
        public const string HealthMonitoringServiceProcessName = "EvviNoHubHealthMonitoring.exe";
        public const string TaskSchedulerJobName = "EvviNoHubHealthMonitoringJob";
        public const string TaskSchedulerJobArgument = "recovery";
        public const string ServiceFolder = "HubService";
        public const string ShadowFolder = "HubShadow";
        public const string MaintenanceFolder = "HubMaintenance";
        public const string UpgradeFolder = "HubUpgrade";

        /// <summary>
        /// The earlier health monitor, removed on start: its service, executable, job and service
        /// folder (the cleaner also removes its Shadow and Maintenance folders).
        /// </summary>
        public const string LegacyHealthMonitoringServiceName = "Hub Health Monitoring Service";
        public const string LegacyHealthMonitoringExecutableName = "HubHealthMonitoring";
        public const string LegacyHealthMonitoringServiceProcessName = "HubHealthMonitoring.exe";
        public const string LegacyTaskSchedulerJobName = "HubHealthMonitoringJob";
        public const string LegacyServiceFolder = "Service";

        /// <summary>
        /// Finding and repairing the Hub's MSI: the uninstall keys scanned (32-bit view first, as
        /// the agent's RegistryConstant), the product's display name, and the cmd.exe arguments
        /// with {0} the product code and {1} the log file.
        /// </summary>
        public const string HubInstallerDisplayName = "EvviNo Intelligent Hub Installer";
        public const string Uninstall32RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        public const string Uninstall64RegistryKey = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        public const string RepairHubMsiCommand = "/c msiexec.exe /fa {0} /qn /l*v \"{1}\"";

        /// <summary>
        /// Config override value (seconds) for the service check interval.
        /// </summary>
        public const string ServiceMonitoring = "ServiceMonitoring";

        /// <summary>
        /// Set (true) by the agent's installer while its MSI runs.
        /// </summary>
        public const string UpgradeCheckRegistryPath = @"SOFTWARE\LANVAREN";
        public const string Upgrade = "Upgrade";

        /// <summary>
        /// The key and value (1) through which a Hub repair is asked of the monitor; it deletes
        /// the value once handled.
        /// </summary>
        public const string HealthMonitoringRegistryPath = @"SOFTWARE\LANVAREN\HealthMonitoring";
        public const string RepairHub = "RepairHub";
    }
}
