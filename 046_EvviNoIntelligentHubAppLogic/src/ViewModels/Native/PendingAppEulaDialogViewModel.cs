/*
 * Holds the single app EULA shown by a pending-EULA dialog. AddPendingAppEula feeds the
 * AppEulaInfo setter, which raises the property-change notification inside the UI dispatcher's
 * SafeAction.
 */
using Microsoft.Toolkit.Mvvm.ComponentModel;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

public class PendingAppEulaDialogViewModel : ObservableObject, IPendingAppEulaDialogViewModel
{
    private AppEulaInfo appEulaInfo;

    public PendingAppEulaDialogViewModel(IUIDispatcher uIDispatcher)
    {
        UiDispatcher = uIDispatcher;
    }

    public AppEulaInfo AppEulaInfo
    {
        get => appEulaInfo;
        set
        {
            UiDispatcher.SafeAction(() => SetProperty(ref appEulaInfo, value));
        }
    }

    public IUIDispatcher UiDispatcher { get; }

    /// <summary>
    /// Each call replaces the previous EULA, so only the latest one is kept.
    /// </summary>
    public void AddPendingAppEula(AppEulaInfo appEulaInfo)
    {
        AppEulaInfo = appEulaInfo;
    }    
}
