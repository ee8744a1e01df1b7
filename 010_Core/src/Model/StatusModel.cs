namespace Core.Model
{
    /// <summary>
    /// Represents compliance status
    /// </summary>
    public enum ComplianceStatus
    {
        /// <summary>
        /// None
        /// </summary>
        None,

        /// <summary>
        /// Non compliant
        /// </summary>
        NonCompliant,

        /// <summary>
        /// Intermediate. Partial install
        /// </summary>
        Intermediate,

        /// <summary>
        /// Compliant / installed
        /// </summary>
        Compliant
    }

    /// <summary>
    /// Values are explicit and out of order, since their numbers are persisted; 5, 6 and 9 are not
    /// assigned.
    /// </summary>
    public enum Status
    {
        None = 0,

        // Unknown
        Unknown = 1,

        CONFIRMED_INSTALL = 4,

        FAILED_INSTALL = 3,

        Pending_Install = 2,

        CONFIRMED_REMOVAL = 7,

        /// <summary>
        /// Numbered 8; keep it when adding members.
        /// </summary>
        MISSING_HASH = 8,

        // Sequencing extras
        Pending_Reboot = 10,

        // App prompt extras
        PENDING_LOGOUT = 11,

        // Baseline results
        Applied = 12,

        Failed = 13,

        // Named by the baseline callers; numbered after the highest value.
        InstalledInMachineSession = 14,

        InstalledInUserSession = 15,

        Removing = 16,

        NotStarted = 17,

        NotProcessed = 18,

        SettingConflicts = 19,

        Drifted = 20,
    }
}
