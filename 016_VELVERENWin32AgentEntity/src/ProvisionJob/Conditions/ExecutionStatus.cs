namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    // Represents all the execution status..
    public enum ExecutionStatus
    {
        //// represents Job execution failure..
        Failure = 0,

        //// represents Job execution success..
        Success,

        //// represents Job execution In progress..
        InProgress,

        //// represents Job execution Blocked..
        Blocked,
        Pass,
        TimedOut,
        Unknown,
        Skipped,
        NotSupported,
        NotCompleted,
        Noncompliant,
        Enforced,
        RestartRequired,
        ProcessCommandLineInValid,
        Reverted,
        // Names the callers use for the members above.
        Succeed = Success,
        Succeeded = Success,
        Successful = Success,
        Sucess = Success,
        SUCCESS = Success,
        SUCCEEDED = Success,
        success = Success,
        COMPLETED = Success,
        Completed = Success,
        Executed = Success,
        RUN_SUCCESS = Success,
        REMEDIATION_SUCCESS = Success,
        Fail = Failure,
        Failed = Failure,
        FAILED = Failure,
        FAILURE = Failure,
        Unsuccessful = Failure,
        RUN_FAILED = Failure,
        REMEDIATION_FAILED = Failure,
        Error = Failure,
        ExecutionBlocked = Blocked,
        BlockCommands = Blocked,
        FILES_PRESENT_FOR_DOWNLOAD = InProgress,
        PASS = Pass,
        Timedout = TimedOut,
    }
}
