namespace VELVEREN.Win32.Agent.Entity.Script.Enums
{
    // All script execution status.
    public enum ScriptStatus
    {
        // Script fail execution.
        Failed = 0,

        // Script execute successfully.
        Executed,

        // if script id inprogress.
        InProgress,

        // Blocked at the constraint check.
        Blocked,

        // Not started yet.
        NotStarted,
        NotCompleted,
        TimedOut,
        // Names the callers use for the members above.
        Success = Executed,
        NoRun = NotStarted,
    }
}
