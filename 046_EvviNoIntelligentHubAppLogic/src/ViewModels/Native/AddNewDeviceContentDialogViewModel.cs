/*
 * Backs a dialog for enrolling a device in three ways: as a QR code, or by sending an enrolment
 * message to an email address or a phone number. LoadAllowedOwnershipTypesDataAsync fills the
 * ownership choices. The chosen SelectedOwnershipType then goes, as its enum name, into every
 * RegisterDevice request that deviceSupportService posts. Inputs are checked with regular
 * expressions that drive the send buttons' enabled state. Results come back through bound
 * properties, and most setters route their change notification through UiDispatcher.SafeAction
 * because the async handlers resume after ConfigureAwait(false). Closing raises OnCloseDialog once
 * and then detaches every handler.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.IntelligentHub.App.Logic.Enums;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Enums;
    using Interfaces;
    using Microsoft.Extensions.Logging;
    using Microsoft.Toolkit.Mvvm.ComponentModel;
    using Microsoft.Toolkit.Mvvm.Input;
    using Modules.Infra.Contract.DataContract;
    using Modules.Infra.Contract.Resources;
    using Modules.Infra.Contract.Services;
    using Services;
    using System.Text.RegularExpressions;

    public class AddNewDeviceContentDialogViewModel : ObservableObject
    {
        private readonly ILogger<AddNewDeviceContentDialogViewModel> logger;

        private readonly IDeviceSupportService deviceSupportService;

        private bool isOwnershipTypesPreviewScreenVisible;

        private bool isQRCodeImageVisible;

        private string qrCodeBase64ImageString;

        private ObservableCollection<OwnershipTypes> ownershipTypesList;

        private OwnershipTypes selectedOwnershipType;

        private string getWSONE_URL;
        private string getWSONE_TEXT;

        private bool isEmailRegisterDeviceSelected;

        private bool isTextMessageRegisterDeviceSelected;

        private string registerDeviceEmailAddress;
        private string emailAddressError;

        private string registerDevicePhoneNumber;
        private string phoneNumberError;

        private string placeholderTextEmail;
        private string placeholderTextPhone;

        private bool showRegistrationStatus;
        private bool isRegistrationSuccess;
        private string deviceRegistrationSuccessMessage;

        /// <summary>
        /// Raised by CloseDialog; every handler attached at that moment is removed right after it
        /// runs.
        /// </summary>
        public event EventHandler OnCloseDialog;

        public AddNewDeviceContentDialogViewModel(ILogger<AddNewDeviceContentDialogViewModel> logger, IUIDispatcher uiDispatcher, IDeviceSupportService deviceSupportService, IResourceLoader resourceLoader)
        {
            this.logger = logger;
            UiDispatcher = uiDispatcher;
            this.deviceSupportService = deviceSupportService;
            ResourceLoader = resourceLoader;

            // Must run after ResourceLoader is assigned on the line above, since it reads
            // localized strings through it.
            InitializeLocalizationMessage();

            QRCodeRegisterDeviceCommand = new AsyncRelayCommand(async () => await OnQRCodeRegisterDeviceClickedAsync().ConfigureAwait(false));
            // The setter only acts when the value differs from the current field, so this raises a
            // change only if the field did not already hold NONE.
            SelectedOwnershipType = OwnershipTypes.NONE;

            EmailOrTextMessageRegisterDeviceCommand = new AsyncRelayCommand<string>(OnEmailOrTextMessageRegisterDeviceClickedAsync);
        }

        public readonly IResourceLoader ResourceLoader;

        public IUIDispatcher UiDispatcher { get; }

        /// <summary>
        /// Each read builds a new RelayCommand, so a binding gets a fresh instance every time it
        /// reads the property.
        /// </summary>
        public ICommand CloseCommand => new RelayCommand(CloseDialog);

        public bool IsOwnershipTypesPreviewScreenVisible
        {
            get
            {
                return isOwnershipTypesPreviewScreenVisible;
            }

            set
            {
                // The async handlers set this after ConfigureAwait(false), possibly off the
                // captured context, so the change goes through UiDispatcher.SafeAction; the other
                // dispatched setters follow the same pattern.
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref isOwnershipTypesPreviewScreenVisible, value);
                });
            }
        }

        public AsyncRelayCommand QRCodeRegisterDeviceCommand { get; set; }

        public bool IsQRCodeImageVisible
        {
            get
            {
                return isQRCodeImageVisible;
            }

            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref isQRCodeImageVisible, value);
                });
            }
        }

        public string QRCodeBase64ImageString
        {
            get
            {
                return qrCodeBase64ImageString;
            }

            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref qrCodeBase64ImageString, value);
                });
            }
        }

        public ObservableCollection<OwnershipTypes> OwnershipTypesList
        {
            get
            {
                return ownershipTypesList;
            }

            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref ownershipTypesList, value);
                });
            }
        }

        public OwnershipTypes SelectedOwnershipType
        {
            get
            {
                return selectedOwnershipType;
            }

            set
            {
                // The comparison runs before dispatching, so assigning the current value neither
                // dispatches nor notifies.
                if (selectedOwnershipType != value)
                {
                    UiDispatcher.SafeAction(() =>
                    {
                        SetProperty(ref selectedOwnershipType, value);
                    });
                }
            }
        }

        /// <summary>
        /// The localized first instruction step, split around the link text; see
        /// InitializeLocalizationMessage for how the pieces are made.
        /// </summary>
        public string[] LocalizationGetWsOneMessageParts { get; set; }

        public string GetWSONE_URL
        {
            get => getWSONE_URL ??= "https://www.device-enroll.example";
        }

        public string GetWSONE_TEXT
        {
            get => getWSONE_TEXT ??= "Device-Enroll.example";
        }

        public bool IsEmailRegisterDeviceSelected
        {
            get
            {
                return isEmailRegisterDeviceSelected;
            }

            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref isEmailRegisterDeviceSelected, value);

                    // Picking a channel clears the previous send result. Clearing the flag leaves
                    // any shown result as it is.
                    if (value)
                    {
                        DeviceRegistrationSuccessMessage = string.Empty;
                        ShowRegistrationStatus = false;
                    }
                });
            }
        }

        public bool IsTextMessageRegisterDeviceSelected
        {
            get
            {
                return isTextMessageRegisterDeviceSelected;
            }

            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref isTextMessageRegisterDeviceSelected, value);

                    if (value)
                    {
                        DeviceRegistrationSuccessMessage = string.Empty;
                        ShowRegistrationStatus = false;
                    }
                });
            }
        }

        public string RegisterDeviceEmailAddress
        {
            get
            {
                return registerDeviceEmailAddress;
            }

            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    // SetProperty returns false when the value is unchanged, so the button state
                    // is re-evaluated only on a real edit.
                    if (SetProperty(ref registerDeviceEmailAddress, value))
                    {
                        OnPropertyChanged(nameof(IsEmailRegisterDeviceButtonEnabled));
                    }
                });
            }
        }

        public string EmailAddressError
        {
            get { return emailAddressError; }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref emailAddressError, value);
                    // This raises a change for the button state even when the error text itself
                    // did not change.
                    OnPropertyChanged(nameof(IsEmailRegisterDeviceButtonEnabled));
                });
            }
        }

        public string RegisterDevicePhoneNumber
        {
            get
            {
                return registerDevicePhoneNumber;
            }

            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    if (SetProperty(ref registerDevicePhoneNumber, value))
                    {
                        OnPropertyChanged(nameof(IsPhoneRegisterDeviceButtonEnabled));
                    }
                });
            }
        }

        public string PhoneNumberError
        {
            get { return phoneNumberError; }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref phoneNumberError, value);
                    OnPropertyChanged(nameof(IsPhoneRegisterDeviceButtonEnabled));
                });
            }
        }

        public string PlaceholderTextEmail
        {
            get
            {
                return placeholderTextEmail;
            }

            set
            {
                // These two setters are not dispatched; they are set from the constructor.
                SetProperty(ref placeholderTextEmail, value);
            }
        }

        public string PlaceholderTextPhone
        {
            get
            {
                return placeholderTextPhone;
            }

            set
            {
                SetProperty(ref placeholderTextPhone, value);
            }
        }

        public bool IsEmailRegisterDeviceButtonEnabled
        {
            get
            {
                // A null or empty address disables the button before the regex runs.
                if (string.IsNullOrEmpty(RegisterDeviceEmailAddress))
                {
                    return false;
                }

                return Regex.Match(
                    RegisterDeviceEmailAddress,
                    "^[^@\\s]+@[^@\\s]+\\.[^@\\s]+$",
                    RegexOptions.None, Timeout.InfiniteTimeSpan).Success;
            }
        }

        public bool IsPhoneRegisterDeviceButtonEnabled
        {
            get
            {
                if (string.IsNullOrEmpty(RegisterDevicePhoneNumber))
                {
                    return false;
                }

                // The pattern needs a leading +, then two digit runs of 1–3 and 4–14 digits, so 5
                // to 17 digits in all, then an optional "x" followed by any text. For example
                // "+15551234567" and "+15551234567x89" pass, "+1234" fails with only four digits,
                // and "15551234567" fails without the +.
                return Regex.Match(
                    RegisterDevicePhoneNumber,
                    "^\\+[0-9]{1,3}[0-9]{4,14}(?:x.+)?$",
                    RegexOptions.None, Timeout.InfiniteTimeSpan).Success;
            }
        }

        public bool ShowRegistrationStatus
        {
            get
            {
                return showRegistrationStatus;
            }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref showRegistrationStatus, value);
                });
            }
        }

        public bool IsRegistrationSuccess
        {
            get
            {
                return isRegistrationSuccess;
            }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref isRegistrationSuccess, value);
                });
            }
        }

        public string DeviceRegistrationSuccessMessage
        {
            get
            {
                return deviceRegistrationSuccessMessage;
            }

            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref deviceRegistrationSuccessMessage, value);
                });
            }
        }

        public AsyncRelayCommand<string> EmailOrTextMessageRegisterDeviceCommand { get; set; }

        private void InitializeLocalizationMessage()
        {
            PlaceholderTextEmail = ResourceLoader.GetString("PlaceholderTextEmail/Text");
            PlaceholderTextPhone = ResourceLoader.GetString("PlaceholderTextPhone/Text");

            // Formatting the replaceable key in the localization string
            var getWsOneMessage = string.Format(ResourceLoader.GetString("AddDeviceInstructionStep1/Text"), GetWSONE_TEXT);

            // Splitting the string with the explicit delimiter based on the replaceable key text format
            LocalizationGetWsOneMessageParts = getWsOneMessage.Split(new[] { GetWSONE_TEXT }, StringSplitOptions.None);
        }

        public async Task LoadAllowedOwnershipTypesDataAsync()
        {
            try
            {
                // Shown for the whole load; the finally block hides it on every path, including
                // failure.
                IsOwnershipTypesPreviewScreenVisible = true;
                var response = await deviceSupportService.GetAllowedOwnershipTypesDataAsync().ConfigureAwait(false);

                if (response != null)
                {
                    var ownershipTypes = response?.OwnershipTypes;

                    if (ownershipTypes != null)
                    {
                        // Each name the service returns is parsed into the enum. Names that fail
                        // to parse become NONE and are then dropped together with a literal NONE,
                        // so the list holds only real choices. Enum.TryParse is case-sensitive
                        // here and also accepts numeric strings.
                        var ownershipTypesList = ownershipTypes
                            .Select(type => Enum.TryParse(type, out OwnershipTypes ownershipType) ? ownershipType : OwnershipTypes.NONE)
                            .Where(type => type != OwnershipTypes.NONE)
                            .ToList();

                        // When the response or its list is null, the previous OwnershipTypesList
                        // stays in place.
                        OwnershipTypesList = new ObservableCollection<OwnershipTypes>(ownershipTypesList);
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are logged and not rethrown, so the caller's await completes normally.
                logger.LogError(exception, nameof(LoadAllowedOwnershipTypesDataAsync));
            }
            finally
            {
                IsOwnershipTypesPreviewScreenVisible = false;
            }
        }

        private async Task OnQRCodeRegisterDeviceClickedAsync()
        {
            try
            {
                // Hidden first so an earlier code is not left showing while a new one is
                // requested; it stays hidden if the call returns null or throws.
                IsQRCodeImageVisible = false;
                var ownershipType = new RegisterDevice
                {
                    MessageType = "qrCode",
                    OwnershipType = SelectedOwnershipType.ToString()
                };

                var data = await deviceSupportService.PostQRCodeRegisterDeviceDataAsync(ownershipType).ConfigureAwait(false);

                if (data != null)
                {
                    // Keeps the text after the first comma of a data URI such as
                    // "data:image/png;base64,AAAA", giving "AAAA". A value without a comma makes
                    // the index throw, which the catch below logs.
                    QRCodeBase64ImageString = data.QRCodeImageUri.Split(',')[1];
                    IsQRCodeImageVisible = true;
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(OnQRCodeRegisterDeviceClickedAsync));
            }
        }

        private async Task OnEmailOrTextMessageRegisterDeviceClickedAsync(string messageType)
        {
            try
            {
                // Hidden while sending, so a failed call that throws leaves no status shown.
                ShowRegistrationStatus = false;
                var ownershipType = new RegisterDevice
                {
                    MessageType = messageType == "email" ? "email" : "textMessage",
                    ToPhoneNumber = RegisterDevicePhoneNumber,
                    ToEmailAddress = RegisterDeviceEmailAddress,
                    OwnershipType = SelectedOwnershipType.ToString()
                };

                var result = await deviceSupportService.PostEmailOrTextMessageRegisterDeviceDataAsync(ownershipType).ConfigureAwait(false);

                // The status is shown for both outcomes; IsRegistrationSuccess tells the two
                // apart.
                IsRegistrationSuccess = result;
                ShowRegistrationStatus = true;

                // The recipient placed in the message matches the channel, and the message is
                // built whether or not the service reported success.
                var registrationTo = messageType == "email" ? RegisterDeviceEmailAddress : RegisterDevicePhoneNumber;
                DeviceRegistrationSuccessMessage = string.Format(ResourceLoader.GetString("DeviceRegistrationSuccessMessage/Text"), registrationTo);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(OnEmailOrTextMessageRegisterDeviceClickedAsync));
            }
        }

        /// <summary>
        /// Returns an empty string for blank input as well as for a match, so an empty field never
        /// shows an error. Only a failed match yields the localized text stored under errorTextKey.
        /// </summary>
        public string ValidateInput(string input, string regexPattern, string errorTextKey)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            if (!Regex.Match(input, regexPattern, RegexOptions.None, Timeout.InfiniteTimeSpan).Success)
            {
                return ResourceLoader.GetString(errorTextKey);
            }

            return string.Empty;
        }

        private void CloseDialog()
        {
            OnCloseDialog?.Invoke(this, EventArgs.Empty);
            // Subtracting the delegate from itself leaves the invocation list empty, so a later
            // close raises nothing unless a handler subscribes again.
            OnCloseDialog -= OnCloseDialog;
        }
    }
}
