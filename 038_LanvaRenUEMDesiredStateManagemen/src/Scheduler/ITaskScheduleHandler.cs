using LanvaRen.UEM.DesiredStateManagement.Entity.Scheduler;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Scheduler
{
    /// <summary>
    /// Interface to schedule a task using <see cref="TaskScheduler"/>.
    /// </summary>
    /// <typeparam name="TMessage"></typeparam>
    public interface ITaskScheduleHandler<in TMessage> where TMessage : ITaskSchedulerMessage
    {
        /// <summary>
        /// Handle the task scheduler message.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        Task<TaskSchedulerExecutionResult> HandleAsync(TMessage message);
    }
}
