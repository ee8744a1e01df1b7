namespace LanvaRen.UEM.WorkflowEngine
{
    public enum WorkflowStepStatus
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

        WaitingForEvent,

        WaitingForSchedule,

        WaitingToBeRetried,

        WaitingForTimeWindow,

        VersionConflictResolved,

        /// <summary>
        /// This should never be sent to the Resource Status Messaging API 
        /// This is only meant to be used for callbacks for V2Installers (Currently just RecordsUpdated as a callback for DataSync)
        /// </summary>
        CompletedWithException,

        ConditionEvaluationFailed,

        ConditionEvaluationBlocked,

        RemovalFailed,

        BlockRemovalFailed,

        Skipped,

        // Named by the LiteDB workflow store; numbered after the highest value.
        NotApplicable,

        Suspended,

        ExecutionCompleted,

        SkippedDueToDependency,

        // Named by the Win32 agent's workflow step executors; numbered after the highest value.
        Stopped,

        Executing,

        DeviceRejected,

        Expired
    }
}
