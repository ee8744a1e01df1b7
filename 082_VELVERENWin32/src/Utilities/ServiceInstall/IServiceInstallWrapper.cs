/*
 * Manages a Windows service by name: install and start, reconfigure and start, start, stop,
 * restart and uninstall. It also checks whether the service is installed, reads its status and
 * sets permissions, with write access off by default.
 */
namespace VELVEREN.Win32.Utilities.ServiceInstall
{
    public interface IServiceInstallWrapper
    {
        void Uninstall(string serviceName);

        bool ServiceIsInstalled(string serviceName);

        bool InstallAndStart(string serviceName, string displayName, string fileName, string arguments = null, string description = null);
        bool StartService(string serviceName);

        bool RestartService(string serviceName);

        bool StopService(string serviceName);

        ServiceState GetServiceStatus(string serviceName);

        bool ChangeConfigAndStart(string serviceName, string displayName, string fileName, string arguments = null, string description = null);
        
        bool SetServicePermissions(string serviceName, bool grantWriteAccess = false);

    }
}
