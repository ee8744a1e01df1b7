using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.AppXBusiness
{
    /// <summary>
    /// This interface provides the methods to manage universal windows application
    /// </summary>
    public interface IManageUwpApp
    {
        /// <summary>
        /// This method checks if the UWP app is installed and returns the installed version in return value
        /// </summary>
        /// <returns>If the UWP is installed or not along with the installed version</returns>
        bool IsAppInstalled(out System.Version version);

        /// <summary>
        /// This method launches HubUi msix that is available in the path passed as input parameter. Installation of Hub will not be silent
        /// </summary>
        /// <param name="uiPackageFolder">Directory containing the msix and its dependencies</param>
        /// <returns>Success flag if installation of Hub is successfull or not</returns>
        Task<bool> InstallHubUiWithAdminPrivilegesAsync(string uiPackageFolder);

        /// <summary>
        /// This method installs the UWP app of Hub UI Process using the path of msix provided
        /// </summary>
        /// <param name="appxPath">The Full path of msix package for the app</param>
        /// <param name="numberOfRetries">Number of times the operation to be executed</param>
        /// <returns>Success flag if installation of Hub is successfull or not</returns>
        Task<bool> InstallAsync(string appxPath, int numberOfRetries = 3);

        /// <summary>
        /// This method uninstalls the UWP app of Hub
        /// </summary>
        /// <param name="allUsers">Flag to denote if it has to be uninstalled for all users</param>
        /// <returns>Success flag if uninstallation of Hub is successful or not</returns>
        Task<bool> UnInstallAsync(bool allUsers);

        /// <summary>
        /// This method launches HubUi with arguments and a MaxTimeOut.
        /// </summary>
        /// <param name="arguments">The arguments with which Hub UWP app has to be launched</param>
        /// <param name="timeoutInSeconds">The time duration after which Hub launch has to be cancelled</param>
        /// <param name="retryCount">Number of launch attempts</param>
        /// <returns>Success flag if launch of Hub is successfull or not</returns>
        Task<bool> LaunchAsync(string arguments, int timeoutInSeconds = 120, int retryCount = 3);

        /// <summary>
        /// Verifies if the Hub UI URI is registered for protocol activation.
        /// </summary>
        /// <param name="timeoutInSeconds">Specifies the timeout duration for the registration check in seconds.</param>
        /// <returns>Returns true if Uri is registered. False in case uri is not registered.</returns>
        Task<bool> IsAppUriRegisteredAsync(int timeoutInSeconds = 120);
    }
}
