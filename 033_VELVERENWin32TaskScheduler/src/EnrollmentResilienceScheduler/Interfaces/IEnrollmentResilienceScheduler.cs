/*
 * Contract for scheduling and running enrollment resilience work by event type; scheduling reports
 * a bool.
 */
using VELVEREN.Win32.Agent.Entity;
using System.Threading.Tasks;

namespace VELVEREN.Win32.TaskScheduler.EnrollmentResilienceScheduler.Interfaces
{
    public interface IEnrollmentResilienceScheduler
    {
        Task<bool> ScheduleEnrollmentResilienceAsync(EventType eventType);

        Task ExecuteEnrollmentResilienceAsync(EventType eventType);
    }
}
