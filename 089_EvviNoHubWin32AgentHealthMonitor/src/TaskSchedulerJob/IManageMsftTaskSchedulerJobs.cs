/*
 * Declares adding the recovery Task Scheduler job and removing a job by name.
 */
using Microsoft.Win32.TaskScheduler;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.TaskSchedulerJob
{
    public interface IManageMsftTaskSchedulerJobs
    {
        Task AddJobForRecovery();

        void RemoveJobFromTaskScheduler(string taskSchedulerJobName);
    }
}
