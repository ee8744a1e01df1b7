using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

/// <inheritdoc />
public interface IThinappPackageContentDialogViewModel
{
    /// <summary>
    /// Gets UiDispatcher.
    /// </summary>
    IUIDispatcher UiDispatcher { get; }

    /// <summary>
    /// Event emitted when close dialog.
    /// </summary>
    event EventHandler OnCloseDialog;

    /// <summary>
    /// Used to set the parent entitlement in the VM when shown.
    /// </summary>
    /// <param name="entitlement">Parent entitlement. Used for getting exclude Thinapp platforms string which is set in SW SDK.</param>
    void SetEntitlement(Entitlement entitlement);

    /// <summary>
    /// Gets thinapp package data and set the UI controls.
    /// </summary>
    Task LoadThinappsInPackageData();

    /// <summary>
    /// Method to launch the selected thinapp.
    /// </summary>
    /// <param name="entitlement">Selected thinapp entitlement.</param>
    Task OnAppLaunchClicked(EntitlementTile entitlement);

    /// <summary>
    /// Method to toggle favorite for the selected thinapp.
    /// </summary>
    /// <param name="entitlement">Selected thinapp entitlement.</param>
    Task OnToggleFavoriteClicked(EntitlementTile entitlement);

    /// <summary>
    /// Method to navigate to app detail view for the entitlement.
    /// </summary>
    /// <param name="entitlement">Selected thinapp entitlement.</param>
    void OnGoToAppDetailClicked(EntitlementTile entitlement);
}
