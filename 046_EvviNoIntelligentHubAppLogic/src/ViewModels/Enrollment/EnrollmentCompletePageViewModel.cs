/*
 * Finishes manual enrollment. The Done command answers StepManualComplete with Next, then asks for
 * a device status refresh. If app settings hold advanced proxy settings, the response also carries
 * them, as data fields built by CreateAdvanceSettingsResponse. The Settings command instead
 * navigates to the advanced settings page and passes the current request id along. AppSettings and
 * DeviceStatusService are validated in the constructor and read only when Done runs.
 */
namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    using Microsoft.Toolkit.Mvvm.Input;
    using Microsoft.Extensions.Logging;
    using System.Threading.Tasks;
    using EvviNo.Hub.HubApi.Enrollment;
    using EvviNo.Hub.Sdk.Validation;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Extensions;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

    public class EnrollmentCompletePageViewModel : EnrollmentViewModelBase
    {
        /// <summary>
        /// Constructor
        /// </summary> 
        public EnrollmentCompletePageViewModel(ILogger<EnrollmentCompletePageViewModel> logger, IUIDispatcher uiDispatcher, IHubMessageQueue hubMessageQueue, IAppSettings appSettings, IDeviceStatusService deviceStatusService, IResourceLoader resourceLoader) : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
        {
            // Both extra dependencies are checked here, so later uses in OnClickOfDone need no
            // null checks of their own.
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(deviceStatusService, nameof(deviceStatusService));
            this.AppSettings = appSettings;
            this.DeviceStatusService = deviceStatusService;
            // Done is asynchronous because it awaits the device status call after sending the
            // response.
            this.DoneCommand = new AsyncRelayCommand(this.OnClickOfDone);
            this.SettingsClickedCommand = new RelayCommand(this.OnClickOfSettings);
        }

        /// <summary>
        /// Done Button Command
        /// </summary>
        public AsyncRelayCommand DoneCommand { get; }

        /// <summary>
        /// Settings Button Command
        /// </summary>
        public RelayCommand SettingsClickedCommand { get; }

        private IAppSettings AppSettings { get; }

        private IDeviceStatusService DeviceStatusService { get; }

        /// <summary>
        /// On Click of settings button
        /// </summary>

        private void OnClickOfSettings()
        {
            var properties = new NavigationParameters();
            // The current request id goes to the advanced settings page under the "REQUEST_ID"
            // key.
            properties.Add("REQUEST_ID", this.Request_Id);
            HubExperiences.AdvancedSettingsPage.Navigate(properties, false);
        }

        /// <summary>
        /// Adds proxy fields to the given response and returns that same instance. The caller's
        /// reassignment therefore points at the object it already held.
        /// </summary>
        private EnrollmentResponse CreateAdvanceSettingsResponse(EnrollmentResponse enrollmentResponse, AdvanceSettings advanceSettings)
        {
            // An "auto" setting short-circuits. Only the ProxySetting field is added, and type,
            // URL, port, auth flag and credentials are all skipped, even if they are filled in.
            if (advanceSettings.ProxySettingField == "auto")
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.ProxySetting,
                    FieldValue = advanceSettings.ProxySettingField
                });

                return enrollmentResponse;
            }
            // In the non-auto path, each optional value is added only when non-empty. For example,
            // a setting with a type, an address and port 8080 but no credentials yields
            // ProxySetting, ProxyType, ProxyUrl, ProxyPort and ProxyServerAuth, in that order.
            if (!string.IsNullOrEmpty(advanceSettings.ProxySettingField))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.ProxySetting,
                    FieldValue = advanceSettings.ProxySettingField
                });
            }
            if (!string.IsNullOrEmpty(advanceSettings.ProxyType))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.ProxyType,
                    FieldValue = advanceSettings.ProxyType
                });
            }
            if (!string.IsNullOrEmpty(advanceSettings.ProxyServerAddress))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.ProxyUrl,
                    FieldValue = advanceSettings.ProxyServerAddress
                });
            }
            if (!string.IsNullOrEmpty(advanceSettings.ProxyServerPort))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.ProxyPort,
                    FieldValue = advanceSettings.ProxyServerPort
                });
            }
            // ProxyServerAuth is the one field added unconditionally in the non-auto path. It
            // carries the ToString text of IsProxyPasswordRequired.
            enrollmentResponse.DataField.Add(new EnrollmentDataField()
            {
                Field = EnrollmentField.ProxyServerAuth,
                FieldValue = advanceSettings.IsProxyPasswordRequired.ToString()
            });
            // The user name and password are each added independently when non-empty. They are not
            // tied to the ProxyServerAuth flag.
            if (!string.IsNullOrEmpty(advanceSettings.ProxyUsername))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.ProxyAuthUserName,
                    FieldValue = advanceSettings.ProxyUsername
                });
            }
            if (!string.IsNullOrEmpty(advanceSettings.ProxyPassword))
            {
                enrollmentResponse.DataField.Add(new EnrollmentDataField()
                {
                    Field = EnrollmentField.ProxyAuthPassword,
                    FieldValue = advanceSettings.ProxyPassword
                });
            }

            return enrollmentResponse;
        }

        /// <summary>
        /// Done(Quit) Button Click Command.
        /// </summary>
        private async Task OnClickOfDone()
        {
            // The ring is shown first and is not hidden again in this method.
            this.IsProgressRingVisible = true;
            EnrollmentResponse enrollmentResponse = new()
            {
                Step = EnrollmentStep.StepManualComplete,
                Action = StepAction.Next
            };
            // Without advanced settings, the response carries only the step and the Next action.
            if (AppSettings.AdvanceSettings != null)
            {
                enrollmentResponse = CreateAdvanceSettingsResponse(enrollmentResponse, AppSettings.AdvanceSettings);
            }

            // The response is sent before the status request is awaited, so any delay in the
            // status call does not hold back the enrollment answer.
            this.SendResponse(enrollmentResponse);
            // ConfigureAwait(false) means anything after this await would not resume on the UI
            // context; nothing follows it here.
            await this.DeviceStatusService.GetDeviceStatus(false).ConfigureAwait(false);
        }
    }
}
