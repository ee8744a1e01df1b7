namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    /// <summary>
    /// This will provide the conditional check/validation flag whether condition satisfied or not
    /// and whether job marked as canceled or not.
    /// </summary>
    public enum ConditionResultStatus
    {
        Satisfied = 0,
        NotSatisfied,
        JobCancelled,
        // Names the callers use for the members above.
        CONDITIONS_SATISFIED = Satisfied,
        Success = Satisfied,
        CONDITIONS_FAILED = NotSatisfied,
        Failed = NotSatisfied,
        SatisfyNot = NotSatisfied,
        CANCEL_EXECUTION = JobCancelled,
    }
}
