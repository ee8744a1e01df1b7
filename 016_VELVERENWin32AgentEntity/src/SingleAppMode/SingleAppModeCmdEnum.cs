namespace VELVEREN.Win32.Agent.Entity.SingleAppMode
{
    /// <summary>
    /// Enumeration for different shell Operation.
    /// </summary>
    public enum SingleAppModeCmdEnum
    {
        /// <summary>
        /// Getting the Assigned app command.
        /// </summary>
        GetAssignedAccess = 0,

        /// <summary>
        /// Setting the Assigned app command.
        /// </summary>
        SetAssignedAccess,

        /// <summary>
        /// Clearing the Assigned app command.
        /// </summary>
        ClearAssignedAccess,
        // Names the callers use for the members above.
        Set = SetAssignedAccess,
        Clear = ClearAssignedAccess,
    }
}
