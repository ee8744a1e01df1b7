/*
 * Declares starting and stopping of health monitoring.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface
{
    public interface IHealthMonitoringBusiness
    {
        void StartHealthMonitoring();

        void StopHealthMonitoring();
    }
}
