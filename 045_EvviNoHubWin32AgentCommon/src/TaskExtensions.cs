/*
 * Runs tasks fire-and-forget while still observing their exceptions, so failures are logged rather
 * than lost.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;

namespace EvviNo.Hub.Win32Agent.Common
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Allows a task to run without waiting on it to complete
        /// </summary>
        public static void Forget(this Task task)
        {
            // A task that completed without faulting, including a canceled one, needs no watcher
            // and returns at once.
            if (task.IsCompleted && !task.IsFaulted)
            {
                return;
            }

            // The returned task is discarded, and the async overload observes and logs any
            // exception.
            Forget(task, logException: true);
        }

        internal static async Task Forget(Task task, bool logException)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                if (logException)
                {
                    Log.Logger.LogError(ex, "Error occurred while awaiting fire and forget task.");
                }
            }
        }
    }
}
