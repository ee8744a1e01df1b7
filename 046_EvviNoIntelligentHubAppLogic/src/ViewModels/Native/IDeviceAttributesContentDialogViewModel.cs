using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

/// <inheritdoc />
public interface IDeviceAttributesContentDialogViewModel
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
    /// SetData based on device detail info.
    /// </summary>
    /// <param name="deviceDetailInfo">Device detail info.</param>
    void SetData(DeviceDetailAttributes deviceDetailInfo);

    /// <summary>
    /// Gets copy to clip command.
    /// </summary>
    RelayCommand<string> CopyToClipCommand { get; }
}
