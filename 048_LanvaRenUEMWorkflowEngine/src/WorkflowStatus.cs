namespace LanvaRen.UEM.WorkflowEngine
{
    public enum WorkflowStatus
    {
        Unknown,

        /// <summary>
        /// Maps to Not Complied in Device Detail
        /// </summary>
        ConditionNotMet,

        NotEvaluated,

        InProgress,

        Completed,

        Failed,

        Blocked,
        CompletedWithException,

        // Named by the LiteDB workflow store; numbered after the highest value.
        NotApplicable,

        // Named by the Win32 agent's workflow step executors; numbered after the highest value.
        Error,
        HookBlocked,
        WaitingForExecution
    }
}
