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
    }
}
