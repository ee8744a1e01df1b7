namespace VELVEREN.Win32.Agent.Entity.SingleAppMode
{
    /// <summary>
    /// Enumeration for different PowerShellCommandExecutor Operation.
    /// </summary>
    public enum PowerShellCmdExecEnum
    {
        /// <summary>
        /// Single App Pass Execution.
        /// </summary>
        ExecutionPass = 2,

        /// <summary>
        /// Single App Fail Execution.
        /// </summary>
        ExecutionFail,

        /// <summary>
        /// Execution blocked due to an attempt to change the assigned access app to a different app.
        /// </summary>
        ExecutionDuplicate,
        ProcessNotStarted = 5,
        // Names the callers use for the members above.
        Success = ExecutionPass,
        Failed = ExecutionFail,
    }
}
