using System.Windows.Input;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Catalog;

/// <summary>
/// Interface for BellMonitorControlViewModel.
/// </summary>
public interface IActivityMonitorViewModel : IDisposable
{
    /// <summary>
    /// Gets a value indicating whether if we show Empty App Install Panel.
    /// </summary>
    bool ShowEmptyAppInstallPanel { get; }

    /// <summary>
    /// Gets a value indicating whether if the device is still running the Enrollment Welcome Screen.
    /// </summary>
    bool IsEnrollmentWelcomeScreen { get; }

    /// <summary>
    /// Gets a value indicating whether if we should show Failed Apps Install.
    /// </summary>
    bool ShowFailedAppsInstall { get; }

    /// <summary>
    /// Gets a value indicating whether if we should show ActiveApps Install.
    /// </summary>
    bool ShowActiveAppsInstall { get; }

    /// <summary>
    /// Gets a value indicating whether if we should show Processed Apps Install.
    /// </summary>
    bool ShowProcessedAppsInstall { get; }

    /// <summary>
    /// Gets a value indicating whether if we should show Empty State Panel.
    /// </summary>
    bool ShowEmptyStatePanel { get; }

    /// <summary>
    /// Gets or sets a value indicating whether if we show App Install.
    /// </summary>
    bool ShowAppInstall { get; set; }

    /// <summary>
    /// Gets remove all historical items command.
    /// </summary>
    ICommand RemoveAllHistoricalItemsCommand { get; }

    /// <summary>
    /// Gets close monitor command.
    /// </summary>
    ICommand CloseMonitorCommand { get; }

    /// <summary>
    /// Load App Install Data.
    /// </summary>
    void LoadAppInstallData();
}
