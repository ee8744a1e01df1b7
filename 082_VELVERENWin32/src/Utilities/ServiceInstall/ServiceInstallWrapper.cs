/*
 * Forwards each call unchanged to the matching static method of ServiceInstallHelper and returns
 * its result. This gives callers an instance behind IServiceInstallWrapper instead of a static
 * class.
 */
namespace VELVEREN.Win32.Utilities.ServiceInstall
{
    public class ServiceInstallWrapper : IServiceInstallWrapper
    {
        public void Uninstall(string serviceName)
        {
            ServiceInstallHelper.Uninstall(serviceName);
        }

        public bool ServiceIsInstalled(string serviceName)
        {
            return ServiceInstallHelper.ServiceIsInstalled(serviceName);
        }

        /// <summary>
        /// The optional arguments and description default to null and are passed through exactly as
        /// received.
        /// </summary>
        public bool InstallAndStart(string serviceName, string displayName, string fileName, string arguments = null, string description = null)
        {
            return ServiceInstallHelper.InstallAndStart(serviceName, displayName, fileName, arguments, description);
        }

        public bool StartService(string serviceName)
        {
            return ServiceInstallHelper.StartService(serviceName);
        }

        public bool RestartService(string serviceName)
        {
            return ServiceInstallHelper.RestartService(serviceName);
        }

        public bool StopService(string serviceName)
        {
            return ServiceInstallHelper.StopService(serviceName);
        }

        public ServiceState GetServiceStatus(string serviceName)
        {
            return ServiceInstallHelper.GetServiceStatus(serviceName);
        }

        /// <summary>
        /// Takes the same parameters as InstallAndStart, but forwards them to ChangeConfigAndStart.
        /// </summary>
        public bool ChangeConfigAndStart(string serviceName, string displayName, string fileName, string arguments = null, string description = null)
        {
            return ServiceInstallHelper.ChangeConfigAndStart(serviceName, displayName, fileName, arguments, description);
        }

        /// <summary>
        /// Write access is granted only when the caller asks for it, because grantWriteAccess
        /// defaults to false.
        /// </summary>
        public bool SetServicePermissions(string serviceName, bool grantWriteAccess = false)
        {
            return ServiceInstallHelper.SetServicePermissions(serviceName, grantWriteAccess);
        }
    }
}
