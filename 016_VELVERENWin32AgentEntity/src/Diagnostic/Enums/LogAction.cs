namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Enums
{
    /// <summary>
    /// This enum is used to define actions that are permitted in the Tunnel Detailed Logging feature.
    /// </summary>
    public enum LogAction
    {
        /// <summary>
        /// To stop pending Tunnel log levels.
        /// </summary>
        StopPendingLogs = 0,

        /// <summary>
        /// To apply snapshot log level to hub.
        /// </summary>
        SnapshotLogs = 1,

        /// <summary>
        /// Apply a timed log level to the Hub.
        /// </summary>
        TimedLogs = 2,
        // Names the callers use for the members above.
        None = StopPendingLogs,
        GenerateAndZip = SnapshotLogs,
        Start = TimedLogs,
    }
}
