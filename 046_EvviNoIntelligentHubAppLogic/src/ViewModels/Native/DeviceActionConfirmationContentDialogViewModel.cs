/*
 * A confirmation dialog for one device action, chosen by the action name on the DeviceActionTile
 * passed to SetData. The Is…Visible properties compare that name with fixed strings to decide
 * which input panels show, and the user's inputs feed the confirm command: six PIN digits for
 * locking a Mac, a message with repeat count and gap for Find Device, and a passcode typed twice
 * for a passcode change. OnConfirmDeviceActionClickedAsync maps the action name to one
 * IDeviceDetailsService call, then turns the boolean result into a localized status message.
 * SetData must run before any visibility property is read, since each one dereferences
 * DeviceActionInfo.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    /// <summary>
    /// ViewModel for Device Action Confirmation Dialog.
    /// </summary>
    public class DeviceActionConfirmationContentDialogViewModel : ObservableObject
    {
        private readonly ILogger<DeviceActionConfirmationContentDialogViewModel> logger;
        private DeviceActionTile deviceActionInfo;
        private bool isPasscodeNotMatchErrorVisible;
        private string newPasscode;
        private string confirmPasscode;
        /// <summary>
        /// Six slots for the Mac unlock PIN, one digit or null each, written only through
        /// UpdateDigit.
        /// </summary>
        private readonly int?[] digits = new int?[6];
        private string findDeviceMessage;
        private string findDeviceSoundNumber;
        private string findDeviceSoundGap;
        private bool hasActionExecutedStatusMessage;
        private string actionExecutedStatusMessage;
        private string placeholderTextFindDevice;
        private string placeholderTextNewPasscode;
        private string placeholderTextConfirmPasscode;

        /// <summary>
        /// The placeholder texts load once, here, from fixed resource keys, so they follow the
        /// resource language in use when the dialog is built.
        /// </summary>
        public DeviceActionConfirmationContentDialogViewModel(ILogger<DeviceActionConfirmationContentDialogViewModel> logger, IUIDispatcher uiDispatcher, IResourceLoader resourceLoader, IDeviceDetailsService deviceDetailsService)
        {
            this.logger = logger;
            this.UiDispatcher = uiDispatcher;
            this.ResourceLoader = resourceLoader;
            this.deviceDetailsService = deviceDetailsService;

            // The lambda forwards to the private handler, so the command runs the whole confirm
            // flow, including its own error handling.
            this.ConfirmDeviceActionCommand = new AsyncRelayCommand(async () => await this.OnConfirmDeviceActionClickedAsync().ConfigureAwait(false));

            this.PlaceholderTextFindDevice = this.ResourceLoader.GetString("PlaceholderTextFindDevice/Text");
            this.PlaceholderTextNewPasscode = this.ResourceLoader.GetString("PlaceholderTextNewPasscode/Text");
            this.PlaceholderTextConfirmPasscode = this.ResourceLoader.GetString("PlaceholderTextConfirmPasscode/Text");
        }

        /// <summary>
        /// Raised by CloseDialog, both from CloseCommand and when the confirm flow throws.
        /// </summary>
        public event EventHandler OnCloseDialog;

        public IUIDispatcher UiDispatcher { get; }

        public IResourceLoader ResourceLoader { get; }

        public IDeviceDetailsService deviceDetailsService { get; }

        public ICommand CloseCommand => new RelayCommand(this.CloseDialog);

        /// <summary>
        /// Unlike the other dispatched setters, this one assigns the field without SetProperty, so
        /// no change notification is raised for it or for the Is…Visible properties that depend on
        /// it.
        /// </summary>
        public DeviceActionTile DeviceActionInfo { get => this.deviceActionInfo; set => this.UiDispatcher.SafeAction(() => this.deviceActionInfo = value); }

        /// <summary>
        /// The description shows for four of the six action names the confirm switch handles; "Lock
        /// Device" and "Find Device" get their own panels instead.
        /// </summary>
        public bool IsDeviceActionDescriptionVisible => this.DeviceActionInfo.ActionName == "Enterprise Wipe" ||
                                                        this.DeviceActionInfo.ActionName == "Delete Device" ||
                                                        this.DeviceActionInfo.ActionName == "Clear Device Passcode" ||
                                                        this.DeviceActionInfo.ActionName == "Change Device Passcode";

        public bool IsLockDeviceContentVisible => this.DeviceActionInfo.ActionName == "Lock Device";

        public bool IsChangeDevicePasscodeContentVisible => this.DeviceActionInfo.ActionName == "Change Device Passcode";

        public bool IsPasscodeNotMatchErrorVisible
        {
            get => this.isPasscodeNotMatchErrorVisible;

            set => this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.isPasscodeNotMatchErrorVisible, value));
        }

        public string NewPasscode
        {
            get => this.newPasscode;

            set => this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.newPasscode, value));
        }

        public string ConfirmPasscode
        {
            get => this.confirmPasscode;

            set => this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.confirmPasscode, value));
        }

        public int?[] Digits => this.digits;

        /// <summary>
        /// Empty slots are skipped rather than padded, so digits 1, 2, null, 4, null, 6 give
        /// "1246".
        /// </summary>
        public string FullUnlockPin => string.Concat(this.digits.Select(d => d == null ? string.Empty : d.Value.ToString()));

        public bool IsFindDeviceContentVisible => this.DeviceActionInfo.ActionName == "Find Device";

        /// <summary>
        /// Both conditions must hold: a "Lock Device" action on any other platform shows only the
        /// general lock content.
        /// </summary>
        public bool IsLockDeviceMacContentVisible => this.DeviceActionInfo.ActionName == "Lock Device" && this.DeviceActionInfo.DevicePlatform == "AppleOsX";

        public string FindDeviceMessage
        {
            get => this.findDeviceMessage;

            set => this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.findDeviceMessage, value));
        }

        public string FindDeviceSoundNumber
        {
            get => this.findDeviceSoundNumber;

            set
            {
                this.UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.findDeviceSoundNumber, value);
                    // The error flag is computed from the text, so it is notified together with
                    // each change of the text.
                    this.OnPropertyChanged(nameof(this.IsSoundNumberErrorVisible));
                });
            }
        }

        /// <summary>
        /// Valid only when the text parses as an integer from 1 to 20: "abc", "0" and "21" show the
        /// error, while "1" and "20" do not.
        /// </summary>
        public bool IsSoundNumberErrorVisible => !int.TryParse(this.findDeviceSoundNumber, out var result) || result < 1 || result > 20;

        public string FindDeviceSoundGap
        {
            get => this.findDeviceSoundGap;

            set
            {
                this.UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.findDeviceSoundGap, value);
                    this.OnPropertyChanged(nameof(this.IsSoundGapErrorVisible));
                });
            }
        }

        /// <summary>
        /// Same rule as the sound count, with a range of 1 to 43200, so "43200" passes and "43201"
        /// shows the error.
        /// </summary>
        public bool IsSoundGapErrorVisible => !int.TryParse(this.findDeviceSoundGap, out var result) || result < 1 || result > 43200;

        public bool HasActionExecutedStatusMessage { get => this.hasActionExecutedStatusMessage; set => this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.hasActionExecutedStatusMessage, value)); }

        public string ActionExecutedStatusMessage { get => this.actionExecutedStatusMessage; set => this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.actionExecutedStatusMessage, value)); }

        /// <summary>
        /// These three placeholder setters call SetProperty directly rather than through the
        /// dispatcher; the constructor is their only caller shown here.
        /// </summary>
        public string PlaceholderTextFindDevice { get => this.placeholderTextFindDevice; set => this.SetProperty(ref this.placeholderTextFindDevice, value); }

        public string PlaceholderTextNewPasscode { get => this.placeholderTextNewPasscode; set => this.SetProperty(ref this.placeholderTextNewPasscode, value); }

        public string PlaceholderTextConfirmPasscode { get => this.placeholderTextConfirmPasscode; set => this.SetProperty(ref this.placeholderTextConfirmPasscode, value); }

        public AsyncRelayCommand ConfirmDeviceActionCommand { get; set; }

        public void SetData(DeviceActionTile deviceActionInfo)
        {
            this.DeviceActionInfo = deviceActionInfo;
        }

        /// <summary>
        /// Each supported branch awaits one service call with the tile's InstallUrl, then records
        /// success or failure through UpdateActionExecutedStatusMessage. An exception from any
        /// branch is logged and closes the dialog, and no status message is set for it.
        /// </summary>
        private async Task OnConfirmDeviceActionClickedAsync()
        {
            bool actionResult = false;
            // The null-conditional read yields null when no tile was set, which falls through to
            // the default branch.
            string deviceActionName = this.DeviceActionInfo?.ActionName;

            try
            {
                switch (deviceActionName)
                {
                    case "Enterprise Wipe":
                        actionResult = await this.deviceDetailsService.WipeDeviceActionDataAsync(this.DeviceActionInfo.InstallUrl).ConfigureAwait(false);
                        this.UpdateActionExecutedStatusMessage(actionResult, deviceActionName, this.DeviceActionInfo.DeviceName);
                        break;

                    case "Lock Device":
                        // Any platform other than "AppleOsX" sends an empty PIN, so the digits
                        // typed in the panel reach the service only for Mac locks.
                        string unlockPin = string.Empty;

                        if (this.DeviceActionInfo.DevicePlatform == "AppleOsX")
                        {
                            unlockPin = this.FullUnlockPin;
                        }

                        actionResult = await this.deviceDetailsService.LockDeviceActionDataAsync(this.DeviceActionInfo.InstallUrl, unlockPin).ConfigureAwait(false);
                        this.UpdateActionExecutedStatusMessage(actionResult, deviceActionName, this.DeviceActionInfo.DeviceName);
                        break;

                    case "Clear Device Passcode":
                    // Both action names share this branch and the same service call.
                    case "Delete Device":
                        actionResult = await this.deviceDetailsService.DeleteDeviceActionDataAsync(this.DeviceActionInfo.InstallUrl).ConfigureAwait(false);
                        this.UpdateActionExecutedStatusMessage(actionResult, deviceActionName, this.DeviceActionInfo.DeviceName);
                        break;

                    case "Find Device":
                        // The sound fields are parsed here without a check; if either text is not
                        // an integer, int.Parse throws and the catch logs and closes the dialog.
                        var findDevice = new FindDevice
                        {
                            Message = this.FindDeviceMessage,
                            NumberOfRepetitions = int.Parse(this.FindDeviceSoundNumber),
                            GapBetweenRepetitions = int.Parse(this.FindDeviceSoundGap),
                        };

                        actionResult = await this.deviceDetailsService.FindDeviceActionDataAsync(this.DeviceActionInfo.InstallUrl, findDevice).ConfigureAwait(false);
                        this.UpdateActionExecutedStatusMessage(actionResult, deviceActionName, this.DeviceActionInfo.DeviceName);
                        break;

                    case "Change Device Passcode":
                        // Both entries must be non-empty and equal by ordinal comparison;
                        // otherwise no service call is made and no status message is set.
                        if (!string.IsNullOrEmpty(this.NewPasscode) && !string.IsNullOrEmpty(this.ConfirmPasscode) && this.NewPasscode == this.ConfirmPasscode)
                        {
                            actionResult = await this.deviceDetailsService.ChangeDevicePasscodeDataAsync(this.DeviceActionInfo.InstallUrl, this.NewPasscode).ConfigureAwait(false);
                            this.UpdateActionExecutedStatusMessage(actionResult, deviceActionName, this.DeviceActionInfo.DeviceName);
                        }
                        else
                        {
                            // Nothing in this class sets the flag back to false, so it stays
                            // visible after a later edit until something else resets it.
                            this.IsPasscodeNotMatchErrorVisible = true;
                        }

                        break;

                    default:
                        // For a null tile this line reads ActionName through a null reference, so
                        // the exception is caught below and the dialog closes.
                        this.logger.LogWarning("Unsupported action: {ActionName}", this.DeviceActionInfo.ActionName);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The method name serves as the log message text.
                this.logger.LogError(ex, nameof(this.OnConfirmDeviceActionClickedAsync));
                this.CloseDialog();
            }
        }

        /// <summary>
        /// The resource key is built from the action name with its spaces removed, so the resources
        /// need a Success and a Failure entry for each action.
        /// </summary>
        private void UpdateActionExecutedStatusMessage(bool actionResult, string deviceActionName, string deviceName)
        {
            this.HasActionExecutedStatusMessage = true;

            // For example, "Enterprise Wipe" becomes "EnterpriseWipe", giving the keys
            // "ActionStatusMessage_EnterpriseWipeSuccess/Text" and
            // "ActionStatusMessage_EnterpriseWipeFailure/Text".
            string deviceActionNameToken = deviceActionName.Replace(" ", string.Empty);

            string actionStatusMessageSuccess = $"ActionStatusMessage_{deviceActionNameToken}Success/Text";
            string actionStatusMessageFailure = $"ActionStatusMessage_{deviceActionNameToken}Failure/Text";

            // The device name is the single format argument and fills any {0} placeholder in the
            // loaded string.
            this.ActionExecutedStatusMessage = actionResult ? string.Format(this.ResourceLoader.GetString(actionStatusMessageSuccess), deviceName) : string.Format(this.ResourceLoader.GetString(actionStatusMessageFailure), deviceName);
        }

        /// <summary>
        /// Values are checked inside the dispatched action, so bad input is dropped silently: an
        /// index outside 0 to 5 or a value outside 0 to 9 changes nothing.
        /// </summary>
        public void UpdateDigit(int index, int? value)
        {
            this.UiDispatcher.SafeAction(() =>
            {
                if (index >= 0 && index < this.digits.Length)
                {
                    // A null value is accepted and clears the slot, which shortens FullUnlockPin
                    // by one character.
                    if (value == null || (value >= 0 && value <= 9))
                    {
                        this.digits[index] = value;
                        this.OnPropertyChanged(nameof(this.FullUnlockPin));
                    }
                }
            });
        }

        private void CloseDialog()
        {
            this.OnCloseDialog?.Invoke(this, EventArgs.Empty);
            // Subtracting the event's delegate list from itself leaves it null, so every handler
            // is detached after the first close and a later close notifies no one.
            this.OnCloseDialog -= this.OnCloseDialog;
        }
    }
}
