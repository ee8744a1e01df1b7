/*
 * Adds helpers to Windows Task Scheduler tasks for pushing a one-off time trigger forward,
 * removing triggers of one kind, and starting a task with an optional wait for it to finish. Each
 * helper writes its trigger edits back with RegisterChanges and logs exceptions instead of letting
 * them escape. RunAsync reports success only when the task result is zero.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32.TaskScheduler;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Extensions;
using Task = Microsoft.Win32.TaskScheduler.Task;

namespace EvviNo.Hub.SfdAgent.Tasks
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Compared against a run's LastTaskResult to detect a run that is no longer going.
        /// </summary>
        private const int SCHED_E_TASK_NOT_RUNNING = unchecked((int)0x8004130B);

        public static bool Schedule(this Task task, int ms)
        {
            try
            {
                if (task == null)
                {
                    return false;
                }

                // Clear past run-times or default time triggers
                foreach (Trigger trigger in task.Definition.Triggers.Where(trigger => trigger.TriggerType == TaskTriggerType.Time && (task.LastRunTime >= trigger.StartBoundary || trigger.StartBoundary.IsDefault())).ToList())
                {
                    task.Definition.Triggers.Remove(trigger);
                }

                // The new trigger fires ms milliseconds after now in UTC: ms = 5000 gives a start
                // five seconds from this call.
                TimeTrigger timeTrigger = new TimeTrigger
                {
                    StartBoundary = DateTime.UtcNow.AddMilliseconds(ms)
                };
                task.Definition.Triggers.Add(timeTrigger);
                // Persists the edited trigger list to the scheduler; without it the change stays
                // in this in-memory definition.
                task.RegisterChanges();
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Exception Scheduling task '{task?.Name}': {e}");
                return false;
            }
        }

        public static void ClearTriggers(this Task task, TaskTriggerType type)
        {
            try
            {
                // ToList snapshots the matches so removal does not change the collection being
                // enumerated.
                foreach (Trigger trigger in task.Definition.Triggers.Where(t => t.TriggerType == type).ToList())
                {
                    task.Definition.Triggers.Remove(trigger);
                }

                task.RegisterChanges();
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Exception clearing triggers for task '{task?.Name}': {e}");
            }
        }

        public static async Task<bool> RunAsync(this Task task, bool wait = true)
        {
            // A null or disabled task is never started and counts as failure.
            if (task?.Enabled != true)
            {
                return false;
            }

            try
            {
                using (RunningTask runningTask = task.Run())
                {
                    if (!wait)
                    {
                        // Without waiting, any result other than not-running counts as a start.
                        return runningTask.LastTaskResult != SCHED_E_TASK_NOT_RUNNING;
                    }

                    // Polls every 500 ms while the scheduler still shows the task queued or
                    // running.
                    while (runningTask.LastTaskResult != SCHED_E_TASK_NOT_RUNNING && (task.State == TaskState.Queued || task.State == TaskState.Running))
                    {
                        await System.Threading.Tasks.Task.Delay(500).SuppressContextFlow();
                    }

                    // Only a zero result counts as success.
                    return runningTask.LastTaskResult == 0;
                }
            }
            catch(Exception e)
            {
                Logger.TraceSource.Error($"Exception running task '{task?.Name}': {e}");
                return false;
            }
        }
    }
}
