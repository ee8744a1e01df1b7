namespace VELVEREN.Win32.Utilities.ServiceInstall
{
    public interface IServiceInstallWrapper
    {
        /// <summary>
        /// Uninstalls the service found with the service name
        /// </summary>
        void Uninstall(string serviceName);


        /// <summary>
        /// Returns true if the service name is installed
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        bool ServiceIsInstalled(string serviceName);


        /// <summary>
        /// Installs a new service, and immediately starts the service
        /// </summary>
        /// <param name="serviceName">valid name of a service (no spaces)</param>
        /// <param name="displayName">display name of a service (any string)</param>
        /// <param name="fileName">valid filename for the service to binary exe</param>
        /// <param name="arguments">command line arguments</param>
        /// <param name="description">description of the services</param>
        /// <returns>true if successful, false otherwise</returns>
        bool InstallAndStart(string serviceName, string displayName, string fileName, string arguments = null,
            string description = null);

        bool StartService(string serviceName);

        bool RestartService(string serviceName);

        bool StopService(string serviceName);

        ServiceState GetServiceStatus(string serviceName);

        bool ChangeConfigAndStart(string serviceName, string displayName, string fileName, string arguments = null,
            string description = null);

        bool SetServicePermissions(string serviceName, bool grantWriteAccess = false);
    }
}
