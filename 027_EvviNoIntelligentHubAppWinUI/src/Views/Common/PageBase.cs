/*
 * Base page that gets its DataContext from ViewModelResolver and forwards app tile events from
 * XAML to the PageViewModelBase held there. A subclass calls SetViewModel with its view model
 * type, and each tile handler then calls the matching view model method. Each handler does nothing
 * when DataContext is not a PageViewModelBase.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;


namespace EvviNo.IntelligentHub.App.WinUI.Views.Common;

/// <summary>
/// This class is designed to wrap the Page class to offer
/// additional functionality including observable properties and
/// supporting dependency injection.
/// </summary>
[ExcludeFromCodeCoverage]
public abstract class PageBase : Page
{
    #region Methods

    protected void SetViewModel<T>() where T : PageViewModelBase
    {
        DataContext = ViewModelResolver.GetViewModel<T>();
    }

    /// <summary>
    /// Direct cast: it throws if DataContext holds another type and returns null if DataContext is
    /// null. Call it only after SetViewModel with a compatible type.
    /// </summary>
    protected T GetViewModel<T>() where T : PageViewModelBase
    {
        return (T)DataContext;
    }

    /// <summary>
    /// Uses an as-cast, so a missing or unrelated DataContext gives null and the null-conditional
    /// calls below are skipped.
    /// </summary>
    protected PageViewModelBase? ViewModelBase => DataContext as PageViewModelBase;

    protected virtual void AppTileItem_InstallClicked(object sender, EntitlementTile e)
    {
        ViewModelBase?.OnInstallClicked(e);
    }

    protected virtual void AppTileItem_UninstallClicked(object sender, EntitlementTile e)
    {
        ViewModelBase?.OnUninstallClicked(e);
    }

    protected virtual void AppTileItem_ToggleFavoriteClicked(object sender, EntitlementTile e)
    {
        ViewModelBase?.OnToggleFavoriteClicked(e);
    }

    protected virtual void AppTileItem_AppLaunchClicked(object sender, EntitlementTile e)
    {
        ViewModelBase?.OnAppLaunchClicked(e);
    }

    /// <summary>
    /// Horizon launches carry HorizonLaunchEventArgs rather than the EntitlementTile passed by the
    /// other handlers.
    /// </summary>
    protected virtual void AppTileItem_HorizonLaunchClicked(object sender, HorizonLaunchEventArgs e)
    {
        ViewModelBase?.OnHorizonLaunchClicked(e);
    }

    protected virtual void AppTileItem_GoToAppDetailClicked(object sender, EntitlementTile e)
    {
        ViewModelBase?.OnGoToAppDetailClicked(e);
    }

    protected virtual void AppTileItem_RequestClicked(object sender, EntitlementTile e)
    {
        ViewModelBase?.OnRequestClickedAsync(e);
    }

    #endregion
}
