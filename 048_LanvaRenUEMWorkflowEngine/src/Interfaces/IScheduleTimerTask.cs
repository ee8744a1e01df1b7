using LanvaRen.UEM.WorkflowEngine.Models;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    ///  Defines timer task.
    /// </summary>
    internal interface IScheduleTimerTask
    {
        /// <summary>
        /// Schedules timer task.
        /// </summary>
        /// <param name="timerInput">Timer input.</param>
        /// <param name="schedulerActionMethod">Schedule action method.</param>
        /// <returns>Task.</returns>
        Task ScheduleTimerAsync(
            ScheduleTimerConfiguration timerInput,
            Func<Task> schedulerActionMethod);

        /// <summary>
        /// Re-Schedules timer task.
        /// </summary>
        /// <param name="timerInput">Timer input.</param>
        /// <param name="schedulerActionMethod">Schedule action method.</param>
        /// <returns>Task.</returns>
        Task RescheduleTimerAsync(
            ScheduleTimerConfiguration timerInput,
            Func<Task> schedulerActionMethod);

        /// <summary>
        ///  Stops timer.
        /// </summary>
        /// <returns>Task.</returns>
        Task StopTimerAsync();

        /// <summary>
        /// Gets the status of timer task.
        /// </summary>
        /// <returns>True if timer has been started, false otherwise.</returns>
        bool IsTimerRunning();
    }
}
