using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

/// <inheritdoc />
public interface ILaunchPasswordContentDialogViewModel
{
    /// <summary>
    /// Gets UiDispatcher.
    /// </summary>
    IUIDispatcher UiDispatcher { get; }

    /// <summary>
    /// For handle close dialog.
    /// </summary>
    void HandleCloseDialog();

    /// <summary>
    /// Event emitted when close dialog.
    /// </summary>
    event EventHandler OnCloseDialog;

    /// <summary>
    /// Gets ContentDialog Task to know if the Dialog will be imminently closing with a result we need.
    /// Result also contains information related to the length of the password.
    /// </summary>
    Task<bool> ContentDialogTask { get; }


    /// <summary>
    /// SetData based on entitlement.
    /// </summary>
    /// <param name="entitlement">Entitlement.</param>
    /// <param name="launchClient">Additional launch instructions associated with password launch.</param>
    void SetData(Entitlement entitlement, string launchClient);
}
