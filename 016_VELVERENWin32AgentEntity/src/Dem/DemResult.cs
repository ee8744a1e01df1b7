namespace VELVEREN.Win32.Agent.Entity.Dem
{
    /// <summary>
    /// Result of a DEM action execution.
    /// </summary>
    public enum DemResult
    {
        /// <summary>
        /// Default/unknown result.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Action completed successfully.
        /// </summary>
        Success,

        /// <summary>
        /// Action completed but requires a system reboot to finish.
        /// </summary>
        PendingReboot,

        /// <summary>
        /// Action was skipped (for example, already at target version).
        /// </summary>
        Skipped,

        /// <summary>
        /// Action failed with an error.
        /// </summary>
        Failed,
        NotApplicable,
    }
}
