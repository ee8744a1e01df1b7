using LanvaRen.UEM.DesiredStateManagement.Entity.Scheduler;

namespace LanvaRen.UEM.DesiredStateManagement.Scheduler
{
    /// <summary>
    /// Common message that will be represented in Task Scheduler.
    /// </summary>
    public interface ITaskSchedulerMessage
    {
        /// <summary>
        /// Gets the schedule metadata.
        /// </summary>
        ScheduleMetadata ScheduleMetadata { get; }
    }
}
