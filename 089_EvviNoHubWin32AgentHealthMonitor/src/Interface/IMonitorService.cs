/*
 * Declares starting and stopping service monitoring and restarting the monitored service.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface
{
    public interface IMonitorService
    {
        bool StartServiceMonitoring();

        void RestartLanvaRenService();

        void StopMonitoringService();
    }
}
