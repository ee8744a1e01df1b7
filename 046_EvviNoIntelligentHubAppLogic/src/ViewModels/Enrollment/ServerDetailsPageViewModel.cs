/*
 * Drives the server-details page, where the user types either an email address or a server URL.
 * Connect runs in two stages. In the first stage the group id box is hidden: validation runs on
 * the thread pool, rejects a change of environment once a token exists, and then starts either
 * email autodiscovery or the server URL flow. The URL flow tries to load endpoints for the URL and
 * to validate it as a device-services URL, both at once. If the endpoints load, a host response
 * built from adapter details is sent; if only the device-services check passes, the group id box
 * is revealed. A second Connect with the box showing sends the typed URL and group id. Every
 * response can carry the stored advanced proxy settings. SetRequestData fills the input box before
 * the user types.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.Console.Settings;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Utils;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;
using EnrollmentField = EvviNo.Hub.HubApi.Enrollment.EnrollmentField;
using EnrollmentStep = EvviNo.Hub.HubApi.Enrollment.EnrollmentStep;
using EvviNo.IntelligentHub.App.Logic.Constants;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    public class ServerDetailsPageViewModel : EnrollmentViewModelBase
    {
        internal bool AfterAnimationVisibleValue = false;
        internal string GroupIdTextBoxInputValue;
        internal bool IsCanceledValue;
        internal bool GroupIdVisibleValue;
        internal string TextBoxInputValue;

        public event EventHandler<NavigatedToEventArgs> OnPageNavigatedTo;
        private IAppSettings AppSettings { get; }
        private IResourceLoader ResourceLoader { get; }
        private IServiceConfigurationService ServiceConfigService { get; }
        private ITokenService TokenService { get; }
        private IWsEndpoints WorkspaceEndpoints { get; }
        private IBrandingService BrandingService { get; }
        private IBeaconService BeaconService { get; }

        /// <summary>
        /// Set by PerformServerUrlFlow before TrySaveGreenboxUrls and IsValidDeviceServer start;
        /// both read it, so it must hold the prepared URL first.
        /// </summary>
        private string serverUrl;

        public ServerDetailsPageViewModel(
            ILogger<ServerDetailsPageViewModel> logger,
            IServiceConfigurationService serviceConfigService,
            IResourceLoader resourceLoader,
            IWsEndpoints wsEndpoints,
            ITokenService tokenService,
            IAppSettings appSettings,
            IUIDispatcher uiDispatcher,
            IBeaconService beaconService,
            IHubMessageQueue hubMessageQueue,
            IBrandingService brandingService
            )
            : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
        {
            Validator.ValidateObject(serviceConfigService, nameof(serviceConfigService));
            Validator.ValidateObject(resourceLoader, nameof(resourceLoader));
            Validator.ValidateObject(wsEndpoints, nameof(wsEndpoints));
            Validator.ValidateObject(tokenService, nameof(tokenService));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(beaconService, nameof(beaconService));
            Validator.ValidateObject(brandingService, nameof(brandingService));

            ServiceConfigService = serviceConfigService;
            ResourceLoader = resourceLoader;
            WorkspaceEndpoints = wsEndpoints;
            TokenService = tokenService;
            AppSettings = appSettings;
            BeaconService = beaconService;
            BrandingService = brandingService;
            BeaconService = beaconService;

            // The constructor does not wait for this check; IsBrandingLogoAvailable is set later,
            // whenever the branding service answers.
            HandleApplyBrandingEvent();

            ConnectClicked = new AsyncRelayCommand(OnConnectClicked);
            CancelClicked = new RelayCommand(OnCancelClicked);
            SettingsClicked = new RelayCommand(OnSettingsClicked);
        }
        
        private async Task HandleApplyBrandingEvent()
        {
            var isBrandingLogoAvailable =
                await BrandingService.IsBrandingLogoAvailable().ConfigureAwait(false);
            IsBrandingLogoAvailable = isBrandingLogoAvailable;
        }

        /// <summary>
        /// Navigating to set image mode for seamless
        /// sign out/double hop case.
        /// </summary>
        private void OnSettingsClicked()
        {
            // The advanced settings page gets this page's request id and is opened in image mode.
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("REQUEST_ID", this.Request_Id);
            navigationParameters.Add("IMAGE_MODE", true);
            HubExperiences.AdvancedSettingsPage.Navigate(navigationParameters);
        }

        public RelayCommand CancelClicked { get; set; }
        public AsyncRelayCommand ConnectClicked { get; set; }
        public RelayCommand SettingsClicked { get; set; }

        public bool AfterAnimationVisible
        {
            get => AfterAnimationVisibleValue;
            set => UiDispatcher.SafeAction(() => SetProperty(ref AfterAnimationVisibleValue, value,
                nameof(AfterAnimationVisible)));
        }

        /// <summary>
        /// Computed on each read with no backing field; the setters of TextBoxInput, GroupIdVisible
        /// and GroupIdTextBoxInput raise its change notice. For example, input "  " trims to "" and
        /// gives false.
        /// </summary>
        public bool EnableNext
        {
            get
            {
                if (string.IsNullOrEmpty(TextBoxInput))
                {
                    return false;
                }
                
                if (GroupIdVisible && string.IsNullOrEmpty(GroupIdTextBoxInput))
                {
                    return false;
                }

                return true;
            }
        }

        public string GroupIdTextBoxInput
        {
            // Only non-empty text is trimmed; a null value is returned as null.
            get => !string.IsNullOrEmpty(GroupIdTextBoxInputValue) ? GroupIdTextBoxInputValue.Trim() : GroupIdTextBoxInputValue;
            set => UiDispatcher.SafeAction(() =>
            {
                SetProperty(ref GroupIdTextBoxInputValue, value, nameof(GroupIdTextBoxInput));
                OnPropertyChanged(nameof(EnableNext));
            });
        }

        public bool GroupIdVisible
        {
            get => GroupIdVisibleValue;
            set => UiDispatcher.SafeAction(() =>
            {
                SetProperty(ref GroupIdVisibleValue, value, nameof(GroupIdVisible));
                OnPropertyChanged(nameof(EnableNext));
            });
        }

        public bool IsCanceled
        {
            get => IsCanceledValue;
            set => UiDispatcher.SafeAction(() =>
                SetProperty(ref IsCanceledValue, value, nameof(IsCanceled)));
        }

        
        private bool isBrandingLogoAvailable = false;

        public bool IsBrandingLogoAvailable
        {
            // Reads the raw untrimmed text, so whitespace-only input such as "  " still lets the
            // logo show when the service reported one.
            get => isBrandingLogoAvailable && !string.IsNullOrEmpty(TextBoxInputValue);
            set => UiDispatcher.SafeAction(() =>
                SetProperty(ref isBrandingLogoAvailable, value, nameof(IsBrandingLogoAvailable)));
        }


        public string TextBoxInput
        {
            // Reads return a trimmed copy, while the stored value keeps any whitespace the user
            // typed.
            get => !string.IsNullOrEmpty(TextBoxInputValue) ? TextBoxInputValue.TrimEnd().TrimStart() : TextBoxInputValue;
            set => UiDispatcher.SafeAction(() =>
            {
                SetProperty(ref TextBoxInputValue, value, nameof(TextBoxInput));
                OnPropertyChanged(nameof(EnableNext));
                // The logo result depends on whether the box is empty, so the notice is raised on
                // every change.
                OnPropertyChanged(nameof(IsBrandingLogoAvailable));
            });
        }

        public override void HandleNavigatedTo(NavigatedToEventArgs e)
        {
            // Both flags are reset before the base handler and the OnPageNavigatedTo subscribers
            // run, so each visit starts with the group id box hidden; only a BeforeEnrollRestart
            // navigation turns the animation flag back on afterward.
            AfterAnimationVisible = false;
            GroupIdVisible = false;
            base.HandleNavigatedTo(e);
            OnPageNavigatedTo?.Invoke(this, e);

            if (e.NavigationType == NavigationType.BeforeEnrollRestart)
            {
                AfterAnimationVisible = true;
            }
            
        }

        internal async Task OnConnectClicked()
        {
            // Clears any earlier error and shows the progress ring before either stage runs.
            ErrorTextVisible = false;
            ErrorText = string.Empty;
            IsProgressRingVisible = true;

            // DS and Email detection flow
            if (!GroupIdVisible)
            {
                // First stage: the input is sorted into email or URL and checked. Second stage:
                // the group id box is already showing and the entered values are sent.
                try
                {
                    // Task.Run moves the awaited validation off the UI thread; the property
                    // setters marshal their changes back through SafeAction.
                    await Task.Run(() => ValidateInputAndPerformNextAction());
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, nameof(OnConnectClicked));
                    // An unexpected exception only hides the ring; it sets no error text.
                    IsProgressRingVisible = false;
                }
            }
            else
            {
                // Second stage: no validation runs here; the response is built from the current
                // box texts on the calling thread.
                SendResponse(CreateValidServerUrlResponse());
            }
        }

        public override void SendMessageToView(string requestId)
        {
            base.SendMessageToView(requestId);
            // The base send runs first; after a cancel, the group id box is then hidden.
            // IsCanceled is never reset in this class.
            if (IsCanceled)
            {
                GroupIdVisible = false;
            }
        }

        internal async Task<bool> CheckIfEnvIsChangingAsync()
        {
            // With no stored HMAC, nothing counts as a change of environment.
            if (string.IsNullOrEmpty(await TokenService.GetHmacAsync()))
            {
                return false;
            }

            string currentValue;
            // Email input is compared with the stored email. Other input gets AppendHttps and is
            // compared with GreenBoxUrl. An empty stored value never counts as a change, and the
            // comparison is exact string equality.
            if (Helper.IsValidEmailAddress(TextBoxInput))
            {
                currentValue = AppSettings.Email;
                return !string.IsNullOrEmpty(currentValue) && TextBoxInput != currentValue;
            }
            else
            {
                currentValue = WorkspaceEndpoints.GreenBoxUrl;
                // Writes the adjusted text back into the box, so the URL flow that follows starts
                // from it.
                TextBoxInput = TextBoxInput.AppendHttps();
                return !string.IsNullOrEmpty(currentValue) && TextBoxInput != currentValue;
            }
        }

        internal void PerformEmailFlow()
        {
            var email = AppSettings.Email;
            // A stored email takes precedence over the typed text.
            // ValidateInputAndPerformNextAction clears the stored email first, so on that path the
            // typed text is used.
            var autodiscoveryEmailToCheck = string.IsNullOrEmpty(email) ? TextBoxInput : email;
            AppSettings.Email = autodiscoveryEmailToCheck;
            // If the text is not a valid email address, no response is sent and no error is shown.
            if (Helper.IsValidEmailAddress(autodiscoveryEmailToCheck))
            {
                SendResponse(CreateEmailAutodiscoveryResponse(autodiscoveryEmailToCheck));
            }
        }

        internal async Task PerformServerUrlFlow()
        {
            try
            {
                // The chained assignment puts the prepared URL both in serverUrl and in the box.
                TextBoxInput = serverUrl = TextBoxInput.AppendHttps();

                if (!IsValidServerUrl(serverUrl))
                {
                    ShowError(LocalizedResourceKeys.InvalidGBUrl);
                    return;
                }
                
                // Both checks start before either is awaited, so they run at the same time. The
                // endpoint result wins: the group id box appears only when the endpoint load fails
                // and the device-services check passes.
                var getEndpointTask = TrySaveGreenboxUrls();
                var dsConfigTask = IsValidDeviceServer();
                // TrySaveGreenboxUrls catches its own exceptions and returns false. An exception
                // from the device-services check reaches the catch below and shows the invalid-URL
                // error.
                if (await getEndpointTask)
                {
                    SendResponse(CreateValidServerUrlResponse_AdapterDetails());
                    return;
                }
                if (await dsConfigTask)
                {
                    ShowGroupId();
                    return;
                }
                ShowError(LocalizedResourceKeys.InvalidGBUrl);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, nameof(PerformServerUrlFlow));
                ShowError(LocalizedResourceKeys.InvalidGBUrl);
            }
        }
        internal async Task ValidateInputAndPerformNextAction()
        {
            // Email detection runs before the environment check, because that check may rewrite
            // the box text with AppendHttps.
            var isEmail = Helper.IsValidEmailAddress(TextBoxInput);
            var isEnvChanging = await CheckIfEnvIsChangingAsync();
            if (isEnvChanging)
            {
                IsProgressRingVisible = false;
                // The two localized messages are joined with a newline into one error text.
                ErrorText = $"{ResourceLoader.GetString("WrongUser/Text")}" + "\n" +
                            $"{ResourceLoader.GetString("UserMismatchError/Text")}"; 
                ErrorTextVisible = true;
                return;
            }

            // Clearing the stored email makes the email flow use the typed address instead of an
            // older one.
            AppSettings.Email = string.Empty;
            if (isEmail)
            {
                Logger.LogInformation("Email detected, Email Flow starting..");
                PerformEmailFlow();
            }
            else
            {
                Logger.LogInformation("Server URL detected, URL Flow starting..");
                await PerformServerUrlFlow();
            }
        }

        /// <summary>
        /// Adds fields to the given response and returns that same object. IsImageMode is always
        /// added. A ProxySettingField of "auto" adds only that field and stops, so an auto proxy
        /// gives exactly two fields. Otherwise each non-empty proxy value is added, and
        /// ProxyAuthenticationField is always added as the boolean's text.
        /// </summary>
        private EnrollmentResponse CreateAdvanceSettingsResponse(EnrollmentResponse enrollmentResponse, AdvanceSettings advanceSettings)
        {
            enrollmentResponse.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.IsImageMode, FieldValue = advanceSettings.IsImageMode.ToString() });
            if (advanceSettings.ProxySettingField == "auto")
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.ProxySettingsField, FieldValue = advanceSettings.ProxySettingField });
                return enrollmentResponse;
            }

            if (!string.IsNullOrEmpty(advanceSettings.ProxySettingField))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.ProxySettingsField, FieldValue = advanceSettings.ProxySettingField });
            }

            if (!string.IsNullOrEmpty(advanceSettings.ProxyType))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.ProxyTypeField, FieldValue = advanceSettings.ProxyType });
            }
            if (!string.IsNullOrEmpty(advanceSettings.ProxyServerAddress))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.ProxyServerAddressField, FieldValue = advanceSettings.ProxyServerAddress });
            }
            if (!string.IsNullOrEmpty(advanceSettings.ProxyServerPort))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.ProxyServerPortField, FieldValue = advanceSettings.ProxyServerPort });
            }
            enrollmentResponse.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.ProxyAuthenticationField, FieldValue = advanceSettings.IsProxyPasswordRequired.ToString() });
            if (!string.IsNullOrEmpty(advanceSettings.ProxyUsername))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.ProxyUsernameField, FieldValue = advanceSettings.ProxyUsername });
            }

            if (!string.IsNullOrEmpty(advanceSettings.ProxyPassword))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.ProxyPasswordField, FieldValue = advanceSettings.ProxyPassword });
            }
            return enrollmentResponse;
        }

        private EnrollmentResponse CreateEmailAutodiscoveryResponse(string email)
        {
            var getAutodiscoveryEmailField =
                new EnrollmentDataField { Field = EnrollmentField.EmailField, FieldValue = email };

            var enrollmentResponse = new EnrollmentResponse();
            enrollmentResponse.DataField.Add(new List<EnrollmentDataField> { getAutodiscoveryEmailField });
            // Email autodiscovery answers the EnrollmentState step, and no Action is set.
            enrollmentResponse.Step = EnrollmentStep.EnrollmentState;

            if (AppSettings.AdvanceSettings != null)
            {
                enrollmentResponse = CreateAdvanceSettingsResponse(enrollmentResponse, AppSettings.AdvanceSettings);
            }

            return enrollmentResponse;
        }

        private EnrollmentResponse CreateValidServerUrlResponse()
        {
            // Writes MdmHostUrl and GroupId into settings before they are read back into the
            // response fields. EnableNext requires a non-empty group id while the box is visible.
            WorkspaceEndpoints.MdmHostUrl = TextBoxInput.AppendHttps();
            AppSettings.GroupId = GroupIdTextBoxInput.Trim();

            var enrollmentResponse = new EnrollmentResponse
            {
                Step = EnrollmentStep.HostState,
                Action = StepAction.Next
            };

            enrollmentResponse.DataField.Add(new List<EnrollmentDataField>
            {
                new EnrollmentDataField {Field =  EnrollmentField.DevServicesUrlField , FieldValue = WorkspaceEndpoints.MdmHostUrl},
                new EnrollmentDataField {Field =  EnrollmentField.UserGroupField  , FieldValue = AppSettings.GroupId}
            });

            if (AppSettings.AdvanceSettings != null)
            {
                enrollmentResponse =
                    CreateAdvanceSettingsResponse(enrollmentResponse, AppSettings.AdvanceSettings);
            }
            return enrollmentResponse;
        }

        private EnrollmentResponse CreateValidServerUrlResponse_AdapterDetails()
        {
            var adapterDetails = AppSettings.GreenBoxAdapter;

            // Null-conditional reads: when the adapter or its Mdm part is missing, null is stored
            // in settings and sent in both fields.
            WorkspaceEndpoints.MdmHostUrl = adapterDetails?.Mdm?.DeviceServicesUrl;
            AppSettings.GroupId = adapterDetails?.Mdm?.OrganizationGroupId;

            var enrollmentResponse = new EnrollmentResponse
            {
                Step = EnrollmentStep.HostState,
                Action = StepAction.Next
            };

            enrollmentResponse.DataField.Add(new List<EnrollmentDataField>
            {
                new EnrollmentDataField {Field =  EnrollmentField.DevServicesUrlField , FieldValue = adapterDetails?.Mdm?.DeviceServicesUrl},
                new EnrollmentDataField {Field =  EnrollmentField.UserGroupField  , FieldValue = adapterDetails?.Mdm?.OrganizationGroupId}
            });

            if (AppSettings.AdvanceSettings != null)
            {
                enrollmentResponse =
                    CreateAdvanceSettingsResponse(enrollmentResponse, AppSettings.AdvanceSettings);
            }

            return enrollmentResponse;
        }

        private bool IsValidServerUrl(string url)
        {
            // Accepts any absolute URI whatever its scheme; relative text fails.
            return Uri.TryCreate(url, UriKind.Absolute, out var _);
        }

        private void OnCancelClicked()
        {
            // IsCanceled is set before the cancel response, so SendMessageToView can later hide
            // the group id box.
            IsCanceled = true;
            SendResponse(new EnrollmentResponse
            {
                Step = EnrollmentStep.HostState,
                Action = StepAction.BackOrCancel
            });
        }

        private void ShowError(string errorKey)
        {
            ErrorTextVisible = true;
            // errorKey is a resource key; the text shown is the localized string for that key.
            ErrorText = ResourceLoader.GetString(errorKey);
            IsProgressRingVisible = false;
        }

        private void ShowGroupId()
        {
            // Shows the group id box without error text; OnConnectClicked already cleared the
            // error.
            GroupIdVisible = true;
            IsProgressRingVisible = false;
        }

        private async Task<bool> IsValidDeviceServer()
        {
            var (isValidDsUrl, dsUrl) = await BeaconService.ValidateDeviceServiceUrl(serverUrl);
            // The URL returned by the service replaces the box text whether or not it passed.
            // Because this task always runs to completion, the rewrite also happens when the
            // endpoint path wins.
            TextBoxInput = dsUrl.AppendHttps();
            return isValidDsUrl;
        }

        private async Task<bool> TrySaveGreenboxUrls()
        {
            try
            {
                // GreenBoxUrl is stored before the endpoint fetch and stays stored even when the
                // fetch fails or throws.
                WorkspaceEndpoints.GreenBoxUrl = serverUrl;
                if (await ServiceConfigService.GetAndSetAllEndpoints(
                    WorkspaceEndpoints.ApiUrl))
                {
                    Logger.LogInformation("Success to get all the URLS or endpoints..");
                    // Branding is fetched only after the endpoints load.
                    await BrandingService.GetBrandingAsync().ConfigureAwait(false);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, nameof(TrySaveGreenboxUrls));
            }

            return false;
        }
        protected override void SetRequestData()
        {
            // Fills the box with the request's email field, or with the stored email. A URL source
            // found below then overwrites it, so a request with an email and a stored GreenBoxUrl
            // ends with the URL in the box.
            if (TryGetFieldValue(EnrollmentField.EmailField, out string emailField) || !string.IsNullOrEmpty(AppSettings.Email))
            {
                TextBoxInput = !string.IsNullOrEmpty(emailField) ? emailField : AppSettings.Email;
            }
            // TryGetFieldValue is evaluated first here, so urlField is always assigned before the
            // checks below. The method returns early only when the request field, GreenBoxUrl and
            // MdmHostUrl are all missing.
            if (!TryGetFieldValue(EnrollmentField.DevServicesUrlField, out string urlField) && string.IsNullOrEmpty(WorkspaceEndpoints.GreenBoxUrl)
                && string.IsNullOrEmpty(WorkspaceEndpoints.MdmHostUrl))
            {
                return;
            }
            // The URL sources are used in this order: the request's device-services field, then
            // GreenBoxUrl, then MdmHostUrl.
            if (!string.IsNullOrEmpty(urlField))
            {
                TextBoxInput = urlField.AppendHttps();
            }
            else if (!string.IsNullOrEmpty(WorkspaceEndpoints.GreenBoxUrl))
            {
                TextBoxInput = WorkspaceEndpoints.GreenBoxUrl.AppendHttps();
            }
            else 
            {
                TextBoxInput = WorkspaceEndpoints.MdmHostUrl.AppendHttps();
            }
        }
    }
}
