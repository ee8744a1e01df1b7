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
    }
}
