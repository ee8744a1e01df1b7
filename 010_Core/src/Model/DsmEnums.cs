namespace Core.Model
{
    /// <summary>
    /// Starts at 1, so 0 has no name.
    /// </summary>
    public enum ProcessType
    {
        Reapply = 1,
        NotReapply = 2,

        // The names the baseline client uses for the same two values.
        ApplyAlways = Reapply,
        ApplyOnce = NotReapply
    }

    public enum SchedulerState
    {
        Pending,
        Running,

        // Named by the workflow scheduler; numbered after the highest value.
        Triggered,
        Added
    }

    /// <summary>
    /// Numbers are explicit because the state is persisted.
    /// </summary>
    public enum DsmTaskSchedulerState
    {
        Pending = 0,
        Running = 1,
        Completed = 2,
        Failed = 3
    }

}
