/*
 * Declares the service-control operations: uninstall, install and start, start, stop, restart,
 * status query, permissions and failure-action properties.
 */
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity.Service;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface
{
    public interface IServiceInstallHelper
    {
        void Uninstall(string serviceName);

        bool IsServiceInstalled(string serviceName);

        /// <summary>
        /// arguments and description default to null, so callers may omit them.
        /// </summary>
        bool InstallAndStart(
            string serviceName,
            string displayName,
            string fileName,
            string arguments = null,
            string description = null);

        bool StartInstalledService(string serviceName);

        bool RestartService(string serviceName);

        void StartService(string name);

        void StopService(string serviceName);

        ServiceInstallState GetServiceStatus(string serviceName);

        /// <summary>
        /// grantWriteAccess defaults to false; SetUpServiceProperties passes false explicitly.
        /// </summary>
        bool SetServicePermissions(string serviceName, bool grantWriteAccess = false);

        /// <summary>
        /// SetUpServiceProperties calls this with ScActionType.Restart, the service folder name and
        /// the service process name.
        /// </summary>
        void SetServiceProperties(string serviceName, ScActionType actionType, string serviceFolderName, string serviceProcessName);
    }
}
