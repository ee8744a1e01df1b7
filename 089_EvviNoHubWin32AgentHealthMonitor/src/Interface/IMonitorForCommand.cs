/*
 * Declares starting, stopping and polling registry monitoring for repair actions, and deleting the
 * repair registry.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface
{
    public interface IMonitorForCommand
    {
        bool StartMonitoringRegistryForRepairAction();

        void StopMonitoringRegistryForRepairAction();

        void CheckRegistryForRepairAction();

        void DeleteRepairRegistry();
    }
}
