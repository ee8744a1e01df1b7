using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.HubUI
{
    /// <summary>
    /// This interface provides the HubUI specific methods as a wrapper on top of IManageUwpApp interface
    /// </summary>
    public interface IManageHubUiUwpApp : IManageUwpApp
    {
        /// <summary>
        /// This method stops the UWP app for hubUi.
        /// </summary>
        Task StopHubUiAsync(bool showMessage);

        /// <summary>
        /// This method shows a toast notification to closes of Hubui for upgrade of the app to the latest version
        /// </summary>
        /// <param name="appxPath">The Full path of msix </param>
        /// <returns>true if the notification was successfully shown, false otherwise</returns>
        bool ShowUpgradeToast(string appxPath, bool upgradeComplete, bool forceShow);

        /// <summary>
        /// This method checks if the UWP app for hubui package msix is installed
        /// </summary>
        /// <param name="uiPackageFolder">The Full path of msix package for the app</param>
        /// <returns>true if the Hubui Appx is already installed, false otherwise</returns>
        bool IsHubUiInstalledWithLatestVersion(string uiPackageFolder);
    }
}
