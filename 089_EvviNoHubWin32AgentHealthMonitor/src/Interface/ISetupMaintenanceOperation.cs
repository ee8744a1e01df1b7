/*
 * Declares setup of the maintenance folder, shadow folder and Task Scheduler job, each returning
 * success.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface
{
    public interface ISetupMaintenanceOperation
    {
        bool SetupMaintenanceFolder();
        
        bool SetupShadowFolder();

        bool SetupMaintenanceJob(string jobName);
    }
}
