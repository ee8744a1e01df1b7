namespace EvviNo.Hub.DeviceManagementResources.Apps.DmApplications;

/// <summary>
/// Handle the "DmApplication" uninstallation
/// </summary>
public interface IDmApplicationUninstaller : IApplicationUninstaller
{   
    /// <summary>
    /// Checks status of app to indicate whether the app is in "Installing" stage or "Removing" stage.
    /// </summary>
    /// <param name="statusReason">Current Status of the app.</param>
    /// <returns>true if installing / false if uninstalling.</returns>
    bool CheckIfApplicationInstalling(ApplicationStatusReason statusReason);

    /// <summary>
    /// Checks status of app to indicate whether the app is in "Installing" stage or "Removing" stage.
    /// </summary>
    /// <param name="statusReason">Current Status of the app.</param>
    /// <returns>true if uninstalling / false if installing.</returns>
    bool CheckIfApplicationUnInstalling(ApplicationStatusReason statusReason);
}
