/*
 * Declares a check for whether a Task Scheduler task exists by name.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface
{
    public interface ITaskServiceWrapper
    {
        bool IsTaskAvailable(string taskName);
    }
}
