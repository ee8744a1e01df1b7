using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EnrollmentField = EvviNo.Hub.HubApi.Enrollment.EnrollmentField;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    /// <summary>
    /// View model for advance settings dialog.
    /// </summary>
    public class AdvanceSettingsContentDialogViewModel : EnrollmentViewModelBase
    {
        internal bool IsAutoDetectProxyValue;
        internal bool IsImageModeValue;
        internal bool IsProxyPasswordRequired;
        internal string PasswordValue;
        internal ObservableCollection<string> ProxyTypeCollectionValue;
        internal string SelectedProxyTypeValue;
        internal string ServerAddressValue;
        internal string ServerPortValue;
        internal string SuccessTextValue;
        internal bool SuccessTextVisibleValue;
        internal string UsernameValue;
        internal bool HideDialogValue;
        internal bool IsImageModeTabEnabledValue;
        private bool isImageModeProgressRingVisible;

        /// <summary>
        /// Gets or sets a value indicating whether dialog needs to be hidden.
        /// </summary>
        public bool HideDialog
        {
            get { return this.HideDialogValue; }
            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.HideDialogValue, value); });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the image mode tab is enabled.
        /// </summary>
        public bool IsImageModeTabEnabled
        {
            get { return this.IsImageModeTabEnabledValue; }
            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.IsImageModeTabEnabledValue, value));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvanceSettingsContentDialogViewModel"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="dispatcher">The UI dispatcher.</param>
        /// <param name="hubMessageQueue">The hub message queue instance.</param>
        /// <param name="appSettings">The application settings instance.</param>
        /// <param name="resourceLoader">The resource loader instance.</param>
        public AdvanceSettingsContentDialogViewModel(ILogger<AdvanceSettingsContentDialogViewModel> logger, IUIDispatcher dispatcher, IHubMessageQueue hubMessageQueue, IAppSettings appSettings, IResourceLoader resourceLoader)
            : base(logger, dispatcher, hubMessageQueue, resourceLoader)
        {
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(resourceLoader, nameof(resourceLoader));

            this.AppSettings = appSettings;
            this.ResourceLoader = resourceLoader;
            // Fills the proxy type list before saved settings are loaded, so HTTP is always the
            // selected type even when saved settings exist; the saved proxy type is never read
            // back into the dialog.
            this.SetComboBoxValue();

            // With no saved settings the dialog opens with image mode off and auto detect on,
            // leaving address, port and credentials null.
            if (this.AppSettings.AdvanceSettings != null)
            {
                var advanceSettings = this.AppSettings.AdvanceSettings;
                this.IsImageMode = advanceSettings.IsImageMode;
                // Assigning this property runs its setter side effects, which clear credentials on
                // the edited settings only when that object is not null; during construction it is
                // still null, so nothing is cleared here.
                this.IsProxyPasswordRequiredCheckBox = advanceSettings.IsProxyPasswordRequired;
                // Only the exact string "auto" turns auto detect on; any other value, including
                // null or "manual", opens the dialog in manual mode.
                this.IsAutoDetectProxy = advanceSettings.ProxySettingField == "auto";
                this.ServerAddress = advanceSettings.ProxyServerAddress;
                this.ServerPort = advanceSettings.ProxyServerPort;
                this.Username = advanceSettings.ProxyUsername;
                this.Password = advanceSettings.ProxyPassword;
            }
            else
            {
                this.IsImageMode = false;
                this.IsAutoDetectProxy = true;
            }

            this.TestSettingsCommand = new AsyncRelayCommand(this.TestSettings);
            this.SaveCommand = new RelayCommand(this.OnSaveClicked);
            this.CancelCommand = new RelayCommand(this.OnCancelClicked);
        }

        /// <summary>
        /// Gets cancel command.
        /// </summary>
        public RelayCommand CancelCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether auto detect proxy is enabled.
        /// </summary>
        public bool IsAutoDetectProxy
        {
            get => this.IsAutoDetectProxyValue;
            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.IsAutoDetectProxyValue, value); this.OnPropertyChanged(nameof(this.IsUsernameAndPasswordBoxEnabled)); });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether image mode is enabled.
        /// </summary>
        public bool IsImageMode
        {
            get => this.IsImageModeValue;
            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.IsImageModeValue, value); });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether username and password checkbox is chcked or not.
        /// </summary>
        public bool IsProxyPasswordRequiredCheckBox
        {
            get => this.IsProxyPasswordRequired;
            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() =>
                {
                    this.SetProperty(ref this.IsProxyPasswordRequired, value);

                    // Credentials are cleared on the settings object being edited, not on the text
                    // boxes, so unticking and re-ticking the box keeps the typed username and
                    // password on screen.
                    if (!value && this.AdvanceSettings is not null)
                    {
                        this.AdvanceSettings.ProxyUsername = null;
                        this.AdvanceSettings.ProxyPassword = null;
                    }

                    // The enabled state is computed from two flags, so it must be raised by hand
                    // whenever either flag changes; it is raised here and from the auto detect
                    // setter.
                    this.OnPropertyChanged(nameof(this.IsUsernameAndPasswordBoxEnabled));
                });
            }
        }

        /// <summary>
        /// Gets a value indicating whether username and password textbox is enabled.
        /// </summary>
        /// <remarks>
        /// In case of auto detect ( ie) it is not required we need to enter username and password.
        /// </remarks>
        public bool IsUsernameAndPasswordBoxEnabled
        {
            get
            {
                // Credentials are only editable in manual proxy mode with the password box ticked;
                // auto detect always disables them.
                if (this.IsAutoDetectProxyValue == false && this.IsProxyPasswordRequiredCheckBox)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets or sets password value for dialog.
        /// </summary>
        public string Password
        {
            get
            {
                // Empty text is reported as null, so callers see one "no value" state whether the
                // box was cleared or never filled.
                return !string.IsNullOrEmpty(this.PasswordValue) ? this.PasswordValue : null;
            }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.PasswordValue, value); });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating proxy type for dialog.
        /// </summary>
        public ObservableCollection<string> ProxyTypeCollection
        {
            get
            {
                return this.ProxyTypeCollectionValue;
            }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.ProxyTypeCollectionValue, value); });
            }
        }

        /// <summary>
        /// Gets dialog save command.
        /// </summary>
        public RelayCommand SaveCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating proxy type selected.
        /// </summary>
        public string SelectedProxyType
        {
            get
            {
                return this.SelectedProxyTypeValue;
            }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.SelectedProxyTypeValue, value); });
            }
        }

        /// <summary>
        /// Gets or sets a server address value for dialog.
        /// </summary>
        public string ServerAddress
        {
            get
            {
                // Empty text is reported as null, so the empty checks in IsTextBoxEmpty treat a
                // cleared box the same as an unset one.
                return !string.IsNullOrEmpty(this.ServerAddressValue) ? this.ServerAddressValue : null;
            }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.ServerAddressValue, value); });
            }
        }

        /// <summary>
        /// Gets or sets a server port value for dialog.
        /// </summary>
        public string ServerPort
        {
            get
            {
                // The port is kept as text; it is only converted to a number when the connection
                // is tested.
                return !string.IsNullOrEmpty(this.ServerPortValue) ? this.ServerPortValue : null;
            }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.ServerPortValue, value); });
            }
        }

        /// <summary>
        /// Gets or sets the success text of dialog.
        /// </summary>
        public string SuccessText
        {
            get
            {
                return this.SuccessTextValue;
            }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.SuccessTextValue, value); });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether success text is visible.
        /// </summary>
        public bool SuccessTextVisible
        {
            get
            {
                return this.SuccessTextVisibleValue;
            }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.SuccessTextVisibleValue, value); });
            }
        }

        /// <summary>
        /// Gets the test settings command.
        /// </summary>
        public AsyncRelayCommand TestSettingsCommand { get; }

        /// <summary>
        /// Gets or sets username value for dialog.
        /// </summary>
        public string Username
        {
            get
            {
                return !string.IsNullOrEmpty(this.UsernameValue) ? this.UsernameValue : null;
            }

            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.UsernameValue, value); });
            }
        }

        /// <summary>
        /// Gets or sets the advance settings being edited.
        /// </summary>
        private AdvanceSettings AdvanceSettings { get; set; }

        private IAppSettings AppSettings { get; }

        private IResourceLoader ResourceLoader { get; }

        /// <summary>
        /// Gets or sets a value indicating whether progress ring in page is visible or not.
        /// </summary>
        public bool IsImageModeProgressRingVisible
        {
            get => this.isImageModeProgressRingVisible;
            set
            {
                /// SetProperty is done on UI thread as it updates the properties. Property changed event set from outside UI thread is blocked.
                this.UiDispatcher.SafeAction(() => { this.SetProperty(ref this.isImageModeProgressRingVisible, value); });
            }
        }

        /// <summary>
        /// On clicked of save button.
        /// </summary>
        internal void OnSaveClicked()
        {
            // Resets any earlier success or error message before validating, so the dialog never
            // shows a stale result alongside a new one.
            this.IsProgressRingVisible = true;
            this.ErrorTextVisible = false;
            this.SuccessTextVisible = false;
            this.ErrorText = string.Empty;
            this.SuccessText = string.Empty;
            // A fresh settings object is built on every save, so fields from an earlier save, such
            // as credentials no longer required, do not carry over.
            this.AdvanceSettings = new AdvanceSettings();

            // In image mode the settings are also sent to the agent as an enrollment response;
            // otherwise they are only stored locally and the dialog closes straight away.
            if (this.IsImageMode)
            {
                // When validation fails the error is already shown and the progress ring is hidden
                // by ShowError, so returning here leaves the dialog open for correction.
                if (!this.SaveAdvanceSettings())
                {
                    return;
                }

                // The dialog is not hidden on this path; it stays open with its own progress ring
                // while the response is handled.
                this.IsImageModeProgressRingVisible = true;
                var response = this.CreateAdvanceSettingsResponse();
                this.SendResponse(response);
            }
            else
            {
                if (!this.SaveAdvanceSettings())
                {
                    return;
                }

                this.HideAndNavigateOut();
            }
        }

        private void HideAndNavigateOut()
        {
            /// Perform InterceptIn
            this.HandleNavigatingFrom(null);
            this.HideDialog = true;
        }

        /// <summary>
        /// This function validate input credentials on server.
        /// </summary>
        /// <returns>The <see cref="Task"/>Returns valid credential or not.</returns>
        internal async Task TestSettings()
        {
            this.IsProgressRingVisible = true;
            this.ErrorTextVisible = false;
            this.SuccessTextVisible = false;
            this.ErrorText = string.Empty;
            this.SuccessText = string.Empty;

            // Auto detect is reported as successful without any network check, because there is no
            // server address to try.
            if (this.IsAutoDetectProxy)
            {
                this.SuccessText = this.ResourceLoader.GetLocalizedString("TestSuccessful");
                this.SuccessTextVisible = true;
                this.IsProgressRingVisible = false;
            }
            else
            {
                // Address, port and credentials are validated before connecting; on failure
                // ShowError has already set the message and hidden the progress ring.
                if (this.IsTextBoxEmpty())
                {
                    return;
                }

                // The port text has already passed the digits-only check; values too large for an
                // int are reported as an invalid port. A port above 65535 gets past
                // validation and makes the TcpClient constructor fail, which is reported as a
                // failed connection.
                if (!int.TryParse(this.ServerPort, out var portNumber))
                {
                    this.ShowError(this.ResourceLoader.GetLocalizedString("InvalidPortUri"));
                    return;
                }

                if (await this.PingHost(this.ServerAddress, portNumber))
                {
                    this.SuccessText = this.ResourceLoader.GetLocalizedString("TestSuccessful");
                    this.SuccessTextVisible = true;
                    this.IsProgressRingVisible = false;
                }
                else
                {
                    this.ShowError(this.ResourceLoader.GetLocalizedString("ConnectionFailed"));
                }
            }
        }

        /// <summary>
        /// Builds the agent response with a completion flag and then only the proxy fields that are
        /// not empty.
        /// </summary>
        private EnrollmentResponse CreateAdvanceSettingsResponse()
        {
            var enrollmentResponse = new EnrollmentResponse()
            {
                Step = EnrollmentStep.AdvanceSettingsCompleted,
                Action = StepAction.Next,
            };
            enrollmentResponse.DataField.Add(new EnrollmentDataField()
            {
                Field = EnrollmentField.AdvanceSettingsCompleted,
                FieldValue = "true",
            });

            // Auto detect sends only the proxy mode field; address, port, type and credentials are
            // left out even if they were set.
            if (this.AdvanceSettings.ProxySettingField == "auto")
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.ProxyField,
                    FieldValue = this.AdvanceSettings.ProxySettingField,
                });
                return enrollmentResponse;
            }

            if (!string.IsNullOrEmpty(this.AdvanceSettings.ProxySettingField))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.ProxyField,
                    FieldValue = this.AdvanceSettings.ProxySettingField,
                });
            }

            if (!string.IsNullOrEmpty(this.AdvanceSettings.ProxyType))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.ProxyType,
                    FieldValue = this.AdvanceSettings.ProxyType,
                });
            }

            if (!string.IsNullOrEmpty(this.AdvanceSettings.ProxyServerAddress))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.ProxyServerAddress,
                    FieldValue = this.AdvanceSettings.ProxyServerAddress,
                });
            }

            if (!string.IsNullOrEmpty(this.AdvanceSettings.ProxyServerPort))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.ProxyServerPort,
                    FieldValue = this.AdvanceSettings.ProxyServerPort,
                });
            }

            // Credentials are sent only when the password-required flag was saved as true;
            // SaveAdvanceSettings sets that flag only in manual mode with the box ticked.
            if (this.AdvanceSettings.IsProxyPasswordRequired)
            {
                if (!string.IsNullOrEmpty(this.AdvanceSettings.ProxyUsername))
                {
                    enrollmentResponse.DataField.Add(new EnrollmentDataField()
                    {
                        Field = EnrollmentField.ProxyUserName,
                        FieldValue = this.AdvanceSettings.ProxyUsername,
                    });
                }

                if (!string.IsNullOrEmpty(this.AdvanceSettings.ProxyPassword))
                {
                    enrollmentResponse.DataField.Add(new EnrollmentDataField()
                    {
                        Field = EnrollmentField.ProxyPassword,
                        FieldValue = this.AdvanceSettings.ProxyPassword,
                    });
                }
            }

            return enrollmentResponse;
        }

        /// <summary>
        /// Returns true when the input is invalid and shows the matching error; the checks run in
        /// order and only the first failure is shown.
        /// </summary>
        private bool IsTextBoxEmpty()
        {
            if (string.IsNullOrEmpty(this.ServerAddress) || string.IsNullOrEmpty(this.ServerPort))
            {
                this.ShowError(this.ResourceLoader.GetLocalizedString("EnterServerAddressAndPort"));
                return true;
            }
            else if (Regex.IsMatch(this.ServerPort, @"[^0-9]", RegexOptions.None, Timeout.InfiniteTimeSpan))
            {
                this.ShowError(this.ResourceLoader.GetLocalizedString("InvalidPortUri"));
                return true;
            }

            // Credentials are checked only when the box is ticked; the username is checked before
            // the password.
            if (this.IsProxyPasswordRequiredCheckBox)
            {
                if (string.IsNullOrEmpty(this.Username))
                {
                    this.ShowError(this.ResourceLoader.GetLocalizedString("EnterUsername"));
                    return true;
                }
                else if (string.IsNullOrEmpty(this.Password))
                {
                    this.ShowError(this.ResourceLoader.GetLocalizedString("EnterPassword"));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hides without saving; the app settings keep whatever was stored before the dialog
        /// opened.
        /// </summary>
        private void OnCancelClicked()
        {
            /// Exit without modifying any settings
            this.HideAndNavigateOut();
        }

        /// <summary>
        /// Runs the blocking TCP connect on a worker thread so the UI thread stays responsive; the
        /// connection is closed at once and only whether it opened is returned.
        /// </summary>
        private Task<bool> PingHost(string hostUri, int portNumber)
        {
            return Task.Run(() =>
            {
                try
                {
                    using var client = new TcpClient(hostUri, portNumber);
                    return true;
                }
                catch (Exception ex)
                {
                    // Any failure, including an unknown host or a refused connection, is logged
                    // and reported as false rather than thrown.
                    this.Logger.LogError(ex, nameof(this.PingHost));
                    return false;
                }
            });
        }

        /// <summary>
        /// Function validate user credentials and save the entered dialog in app setting to AdvanceSettings object property.
        /// </summary>
        private bool SaveAdvanceSettings()
        {
            // In auto detect mode validation is skipped entirely, so this path always saves and
            // returns true.
            if (this.IsAutoDetectProxy)
            {
                this.AdvanceSettings.IsImageMode = this.IsImageMode;
                this.AdvanceSettings.ProxySettingField = "auto";
            }
            else
            {
                if (this.IsTextBoxEmpty())
                {
                    return false;
                }

                this.AdvanceSettings.IsImageMode = this.IsImageMode;
                this.AdvanceSettings.ProxySettingField = "manual";
                this.AdvanceSettings.ProxyType = this.SelectedProxyType;
                this.AdvanceSettings.ProxyServerAddress = this.ServerAddress;
                this.AdvanceSettings.ProxyServerPort = this.ServerPort;

                // When the box is not ticked, the fresh settings object keeps its default flag and
                // null credentials, so earlier credentials are dropped on save.
                if (this.IsProxyPasswordRequiredCheckBox)
                {
                    this.AdvanceSettings.IsProxyPasswordRequired = true;
                    this.AdvanceSettings.ProxyUsername = this.Username;
                    this.AdvanceSettings.ProxyPassword = this.Password;
                }
            }

            /// Updating appsettings with the newly input advancesettings
            this.AppSettings.AdvanceSettings = this.AdvanceSettings;
            return true;
        }

        private void SetComboBoxValue()
        {
            this.ProxyTypeCollection = new ObservableCollection<string>(new List<string>() { "HTTP" });
            this.SelectedProxyType = "HTTP";
        }

        private void ShowError(string errortext)
        {
            this.ErrorText = errortext;
            this.ErrorTextVisible = true;
            this.IsProgressRingVisible = false;
        }

        /// <summary>
        /// Handles navigation into the dialog.
        /// </summary>
        /// <param name="navParams">The navigation parameters.</param>
        public void HandleNavigation(NavigationParameters navParams)
        {
            this.navigationParameters = navParams;
            // Reads the image mode tab flag from the navigation parameters, so navParams must be
            // stored before this call.
            this.IsImageModeTabEnabled = this.GetNavParameterValue<bool>("IMAGE_MODE");
            this.HandleNavigatedTo(null);
        }
    }
}
