/*
 * Adapts a scheduled Task to ITask by exposing its name and converted state and by letting callers
 * start it; a null task is tolerated and reports TaskState.Unknown.
 */
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using Microsoft.Win32.TaskScheduler;

namespace VELVEREN.Win32.Utilities.EventTriggerHelpers
{
    public class AwTask : ITask
    {
        private readonly Task task;

        public AwTask(Task task)
        {
            this.task = task;
        }

        public string Name => task?.Name;
        public TaskState State
        {
            get
            {
                if (task == null)
                {
                    return TaskState.Unknown;
                }

                return task.State.GetState();
            }
        }

        public TaskState Run()
        {
            if (task == null)
            {
                return TaskState.Unknown;
            }

            // Reports the state of the running instance that Run returns, converted the same way
            // as State.
            var taskToRun = task.Run();
            return taskToRun.State.GetState();
        }
    }
}
