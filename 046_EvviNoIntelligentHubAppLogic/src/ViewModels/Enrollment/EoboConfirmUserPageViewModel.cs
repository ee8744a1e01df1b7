/*
 * Drives the screen that confirms a username for an enrollment step and can also collect an email
 * username and an email address. SetRequestData copies each of the three fields that the host sent
 * into its bound property, and every setter routes its assignment through UiDispatcher.SafeAction.
 * Next checks the email address when one is present, then builds an Ok response for
 * ConfirmUserStep with the username and any non-empty email fields. It sends that response and
 * then clears the IDM token and the user catalog context through ITokenService. Cancel sends a
 * Cancel response for the same step with no data fields.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Utils;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment
{
    /// <summary>
    ///  View Model for EoboConfirmUserPage screen
    /// </summary>
    public class EoboConfirmUserPageViewModel : EnrollmentViewModelBase
    {
        #region Private Fields
        /// <summary>
        /// Backing store for EmailUsername; the getter reads an empty string here back as null.
        /// </summary>
        internal string EmailUsernameValue;
        internal string EmailAddressValue;
        /// <summary>
        /// Backing store for Username; its getter returns the value unchanged, so an empty string
        /// stays empty, unlike the two email fields.
        /// </summary>
        internal string _username;
        #endregion Private Fields

        public EoboConfirmUserPageViewModel(
            ILogger<EoboConfirmUserPageViewModel> logger,
            IUIDispatcher uiDispatcher,
            IHubMessageQueue hubMessageQueue,
            IResourceLoader resourceLoader,
            ITokenService tokenService)
            : base(logger, uiDispatcher, hubMessageQueue, resourceLoader)
        {
            // OnNextClickedAsync later calls ResourceLoader.GetLocalizedString to get the
            // invalid-email message.
            Validator.ValidateObject(resourceLoader, nameof(resourceLoader));
            ResourceLoader = resourceLoader;
            TokenService = tokenService;
            // RelayCommand wraps the async void handler as a plain Action, so the command returns
            // when the handler reaches its first await, and the token resets finish afterwards.
            NextCommand = new RelayCommand(OnNextClickedAsync);
            CancelCommand = new RelayCommand(OnCancelClicked);
        }

        #region Properties
        /// <summary>
        /// Username Field
        /// </summary>
        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref _username, value);
                });
            }
        }

        public string EmailUsername
        {
            // Both null and empty read as null, so the checks in OnNextClickedAsync treat an empty
            // string as no value.
            get => !string.IsNullOrEmpty(EmailUsernameValue) ? EmailUsernameValue : null;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref EmailUsernameValue, value);
                });
            }
        }

        public string EmailAddress
        {
            get => !string.IsNullOrEmpty(EmailAddressValue) ? EmailAddressValue : null;
            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref EmailAddressValue, value);
                });
            }
        }

        /// <summary>
        /// RelayCommand for Next(click)
        /// </summary>
        public RelayCommand NextCommand { get; set; }

        /// <summary>
        /// RelayCommand for Cancel(Click)
        /// </summary>
        public RelayCommand CancelCommand { get; set; }

        /// <summary>
        /// Resource Loader
        /// </summary>
        public IResourceLoader ResourceLoader { get; private set; }

        private ITokenService TokenService { get; }
        #endregion Properties

        #region Functions
        /// <summary>
        /// Function for Cancel Clicked
        /// </summary>
        private void OnCancelClicked()
        {
            IsProgressRingVisible = true;
            var response = new EnrollmentResponse
            {
                Step = EnrollmentStep.ConfirmUserStep,
                Action = StepAction.Cancel
            };

            SendResponse(response);
        }

        /// <summary>
        /// Function for Next Clicked
        /// </summary>

        private async void OnNextClickedAsync()
        {
            // A blank address skips validation and is later left out of the response. Only a
            // non-empty address that fails Helper.IsValidEmailAddress shows the localized
            // "InvalidEmail" text, and it returns before the progress ring is shown or any
            // response is sent.
            if (!string.IsNullOrEmpty(EmailAddress) && !Helper.IsValidEmailAddress(EmailAddress))
            {
                ErrorText = ResourceLoader.GetLocalizedString("InvalidEmail");
                ErrorTextVisible = true;
                return;
            }

            IsProgressRingVisible = true;
            var response = new EnrollmentResponse
            {
                Step = EnrollmentStep.ConfirmUserStep,
                Action = StepAction.Ok
            };

            // The username is always added, even when it is null or empty.
            response.DataField.Add(new EnrollmentDataField
            {
                Field = EnrollmentField.EoboUsername,
                FieldValue = Username
            });

            // Each email field is added only when it is non-empty, so the host gets one to three
            // data fields. For example, if only an address was entered, the response holds the
            // username and the address.
            if (!string.IsNullOrEmpty(EmailUsername))
            {
                response.DataField.Add(new EnrollmentDataField
                {
                    Field = EnrollmentField.EmailUsername,
                    FieldValue = EmailUsername
                });
            }

            if (!string.IsNullOrEmpty(EmailAddress))
            {
                response.DataField.Add(new EnrollmentDataField
                {
                    Field = EnrollmentField.EmailAddress,
                    FieldValue = EmailAddress
                });
            }

            SendResponse(response);

            // The tokens are cleared only after the Ok response has gone to SendResponse; the
            // Cancel path leaves them as they are.
            Logger.LogInformation($"Invalidating token for Advanced staging");
            await TokenService.SetIdmTokenAsync(null).ConfigureAwait(false);
            await TokenService.SetUserCatalogContextAsync(null);
        }

        /// <summary>
        ///   Reads up the host data sent to populate app properties.
        /// </summary>
        protected override void SetRequestData()
        {
            // Each field is copied only if the host sent it, so a field missing from the request
            // keeps its current value.
            if (TryGetFieldValue(EnrollmentField.EoboUsername, out string username))
            {
                Username = username;
            }

            if (TryGetFieldValue(EnrollmentField.EmailUsername, out string emailUsername))
            {
                EmailUsername = emailUsername;
            }

            if (TryGetFieldValue(EnrollmentField.EmailAddress, out string emailAddress))
            {
                EmailAddress = emailAddress;
            }
        }
        #endregion Functions
    }
}
