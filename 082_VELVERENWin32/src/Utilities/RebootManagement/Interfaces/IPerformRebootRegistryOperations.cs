using System;
using VELVEREN.Win32.Agent.Entity.SystemReboot;

namespace VELVEREN.Win32.Utilities.RebootManagement.Interfaces
{
    /// <summary>
    /// Performing reboot regestry operations
    /// </summary>
    public interface IPerformRebootRegistryOperations
    {
        /// <summary>
        /// Get resource Names for reboot
        /// </summary>
        string GetResourcesNamesForReboot();

        /// <summary>
        /// To Create Reboot registry
        /// </summary>
        void CreateRebootRegistry(SystemRebootInput systemRebootInput);

        /// <summary>
        /// To Create Reboot Registry
        /// </summary>
        void CreateRebootRegistry(string resourceId, string name, string delayAfter, string resourceType);

        /// <summary>
        /// To Remove Reboot Registry
        /// </summary>
        void RemoveRebootRegistry();

        /// <summary>
        /// To Remove Reboot registry
        /// </summary>
        void RemoveRebootRegistry(SystemRebootInput systemRebootInput);

        /// <summary>
        /// To Remove reboot Registry
        /// </summary>
        bool RemoveRebootRegistry(string resourceId);

        /// <summary>
        /// Returns deadline from reboot registry
        /// </summary>
        string GetDeadlineFromRegistry();

        bool IsRebootResourceInRegistry(string resourceId);

        bool RemoveRebootedResources(DateTime rebootDatetime);
    }
}
