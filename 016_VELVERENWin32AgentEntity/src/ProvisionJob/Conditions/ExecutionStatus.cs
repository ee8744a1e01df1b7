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
        Blocked
    }
}
