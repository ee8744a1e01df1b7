namespace LanvaRen.UEM.WorkflowEngine
{
    public enum StateType
    {
        Unknown = 0,

        Task = 1,

        /// <summary>
        /// Parallel is always executed asynchronously.
        /// The current flows don't have end state. So there is no need for a synchronous flow in parallel state.
        /// This needs to be revisited when there is an end-state in the flow.
        /// </summary>
        Parallel = 2,

        Choice = 3,

        Succeed = 4,

        Fail = 5,

        Branch = 6,

        Wait = 7,
    }
}
