/*
 * Declares one operation that cleans up the legacy service.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface
{
    public interface ILegacyHealthMonitoringCleaner
    {
        void CleanUpLegacyService();
    }
}
