using System;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Scheduler
{
    /// <summary>
    /// Interface to schedule a task .
    /// </summary>
    public interface ITaskScheduler
    {
        /// <summary>
        /// Inti the Task Scheduler, should be called before calling any other method.
        /// </summary>
        /// <returns></returns>
        Task<bool> InitAsync();

        /// <summary>
        /// Uninitializes the schedulers.
        /// </summary>
        /// <returns></returns>
        Task UnInitAsync();

        /// <summary>
        /// Schedules the with parameters being passed.
        /// </summary>
        /// <param name="scheduleMessage"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        Task<bool> ScheduleAsync(ITaskSchedulerMessage scheduleMessage, TimeSpan period);


        /// <summary>
        /// Removes the task from the scheduler queue.
        /// </summary>
        /// <param name="scheduleId"></param>
        /// <returns></returns>
        Task<bool> RemoveAsync(string scheduleId);
    }
}
