namespace VELVEREN.Win32.Utilities.EventTriggerHelpers
{
    public static class TaskStateExtensions
    {
        /// <summary>The agent's <see cref="TaskState"/> for a Task Scheduler task state.</summary>
        public static TaskState GetState(this Microsoft.Win32.TaskScheduler.TaskState state)
        {
            switch (state)
            {
                case Microsoft.Win32.TaskScheduler.TaskState.Disabled:
                    return TaskState.Disabled;
                case Microsoft.Win32.TaskScheduler.TaskState.Queued:
                    return TaskState.Queued;
                case Microsoft.Win32.TaskScheduler.TaskState.Ready:
                    return TaskState.Ready;
                case Microsoft.Win32.TaskScheduler.TaskState.Running:
                    return TaskState.Running;
                default:
                    return TaskState.Unknown;
            }
        }
    }
}
