/*
 * Declares one operation that applies properties to the service.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface
{
    public interface ISetUpServiceProperties
    {
        void ModifyServiceProperties();
    }
}
