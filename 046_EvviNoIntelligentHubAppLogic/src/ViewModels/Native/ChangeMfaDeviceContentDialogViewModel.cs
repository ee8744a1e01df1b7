/*
 * Lets the user pick a preferred MFA device. SetData fills the device list, the user selects an
 * entry, and the confirm command sends that device's UDID to the device support service and sets a
 * success or failure flag from the result. The close command raises OnCloseDialog for the host.
 * Every property setter routes its change notification through the UI dispatcher so bindings
 * update on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;


namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

public class ChangeMfaDeviceContentDialogViewModel : ObservableObject
{
    #region Private Variables
    private readonly ILogger<ChangeMfaDeviceContentDialogViewModel> logger;
    private readonly IDeviceSupportService deviceSupportService;

    private ObservableCollection<MyMfaDevice> myMfaDevices;
    private MyMfaDevice selectedMfaDevice;
    private bool isChangeMfaDeviceSuccess;
    private bool isChangeMfaDeviceFailure;
    /// <summary>
    /// Every property setter uses the dispatcher, which is assigned in the constructor before any
    /// property can be set.
    /// </summary>
    public IUIDispatcher UiDispatcher { get; }

    #endregion

    #region Commands
    public ICommand CloseCommand
    {
        // A new RelayCommand is built each time this getter is read.
        get => new RelayCommand(CloseDialog);
    }

    #endregion

    #region Public Variables
    public ObservableCollection<MyMfaDevice> MyMfaDevices
    {
        get => myMfaDevices;
        set
        {
            UiDispatcher.SafeAction(() =>
            {
                SetProperty(ref myMfaDevices, value);
            });
        }
    }

    public MyMfaDevice SelectedMfaDevice
    {
        get => selectedMfaDevice;
        set
        {
            UiDispatcher.SafeAction(() =>
            {
                SetProperty(ref selectedMfaDevice, value);
            });
        }
    }

    /// <summary>
    /// After a confirm this flag and IsChangeMfaDeviceFailure are always set as opposites. Both
    /// stay false until the first confirm.
    /// </summary>
    public bool IsChangeMfaDeviceSuccess
    {
        get => isChangeMfaDeviceSuccess;
        set
        {
            UiDispatcher.SafeAction(() =>
            {
                SetProperty(ref isChangeMfaDeviceSuccess, value);
            });
        }
    }

    public bool IsChangeMfaDeviceFailure
    {
        get => isChangeMfaDeviceFailure;
        set
        {
            UiDispatcher.SafeAction(() =>
            {
                SetProperty(ref isChangeMfaDeviceFailure, value);
            });
        }
    }

    #endregion

    #region Delegate Commands
    public AsyncRelayCommand ConfirmMyMfaDeviceCommand { get; set; }
    #endregion

    #region Events
    public event EventHandler OnCloseDialog;

    #endregion

    public ChangeMfaDeviceContentDialogViewModel(
        ILogger<ChangeMfaDeviceContentDialogViewModel> logger,
        IUIDispatcher uiDispatcher,
        IDeviceSupportService deviceSupportService)
    {
        this.logger = logger;
        UiDispatcher = uiDispatcher;
        this.deviceSupportService = deviceSupportService;

        // The async command runs ConfirmMyMfaDeviceClickedAsync.
        ConfirmMyMfaDeviceCommand = new AsyncRelayCommand(ConfirmMyMfaDeviceClickedAsync);
    }

    private void CloseDialog()
    {
        // Raised with empty arguments, and only when a handler is subscribed.
        OnCloseDialog?.Invoke(this, EventArgs.Empty);
        OnCloseDialog -= OnCloseDialog;
    }

    #region commands implementations
    private async Task ConfirmMyMfaDeviceClickedAsync()
    {
        try
        {
            // With no device selected, confirming does nothing and leaves both flags unchanged.
            if (SelectedMfaDevice != null)
            {
                var deviceUdid = SelectedMfaDevice.DeviceUdid;
                // Because of ConfigureAwait(false), the flag assignments below may run off the UI
                // thread, and their setters dispatch back.
                var result = await deviceSupportService.ChangePreferredMfaDeviceDataAsync(deviceUdid).ConfigureAwait(false);

                // For example, a true result gives success true and failure false, while false
                // gives the reverse.
                IsChangeMfaDeviceSuccess = result;
                IsChangeMfaDeviceFailure = !result;
            }
        }
        catch (Exception ex)
        {
            // When the call throws, the error is logged and the failure outcome is shown.
            logger.LogError(ex, nameof(ConfirmMyMfaDeviceClickedAsync));
            IsChangeMfaDeviceSuccess = false;
            IsChangeMfaDeviceFailure = true;
        }
    }
    #endregion

    public void SetData(IEnumerable<MyMfaDevice> myMfaDevices)
    {
        // Replaces the whole list. The current selection is left as it is.
        MyMfaDevices = myMfaDevices.ToObservableCollection();
    }
}
