/*
 * Declares triggering a repair and launching a repair for a product code.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface
{
    public interface ITriggerRepair
    {
        bool TriggerRepair();

        bool LaunchRepair(string productCode);
    }
}
