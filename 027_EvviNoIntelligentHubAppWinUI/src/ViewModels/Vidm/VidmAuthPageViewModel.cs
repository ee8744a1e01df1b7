/*
 * Runs a sign-in page that can pause for organization group selection. After the base token flow
 * succeeds, SendLoginResponseAsync asks for the domain-to-group mapping and either answers the hub
 * at once or shows the groups as a list. With more than one group the page hides its loading state
 * and waits for NextCommand, whose handler sends the same IdmLoginNoOgInformation response built
 * from the chosen group. SelectedGroupId and IsEnabled together gate Next through EnableNext, and
 * both setters raise its change notice.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.FeatureFlag;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using Ws1Events = EvviNo.IntelligentHub.Modules.Infra.Contract.Events;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.Vidm
{
    public class VidmAuthPageViewModel : VidmLoginPageViewModel
    {
        protected ObservableCollection<string> groupIdCollection;
        protected string selectedGroupIdValue;
        /// <summary>
        /// Set when a group list is shown and cleared when Next is pressed, so EnableNext stays
        /// false while the response is being built.
        /// </summary>
        private bool isEnabled;
        private bool isMultiOgProgressRingVisible;

        public VidmAuthPageViewModel(
            ILogger<VidmAuthPageViewModel> logger,
            IUIDispatcher dispatcher,
            IHubMessageQueue hubMessageQueue,
            IMessenger messenger,
            IFeatureFlagHelper featureFlagHelper,
            IErrorMessageDialogService errorDialogService,
            IVidmAuthenticationService vidmAuthenticationService,
            ITokenService tokenService,
            IAppSettings appSettings,
            IGreenBoxEndpoints greenBoxEndpoints,
            IGreenBoxRedirectsHandlerService greenBoxRedirectsHandler,
            IResourceLoader resourceLoader)
            : base(
                logger,
                dispatcher,
                hubMessageQueue,
                messenger,
                featureFlagHelper,
                errorDialogService,
                vidmAuthenticationService,
                tokenService,
                appSettings,
                greenBoxEndpoints,
                greenBoxRedirectsHandler,
                resourceLoader)
        {
            NextCommand = new RelayCommand(this.OnClickOfNext);
        }

        public bool EnableNext
        {
            get
            {
                // Derived with no backing field; for example, a selected "GroupA" with IsEnabled
                // false still gives false.
                return !string.IsNullOrEmpty(SelectedGroupId) && IsEnabled;
            }
        }

        public ObservableCollection<string> GroupIdCollection
        {
            get
            {
                return groupIdCollection;
            }

            set
            {
                // Setters run inside UiDispatcher.SafeAction because they are called after
                // ConfigureAwait(false) awaits, which may resume off the UI thread.
                UiDispatcher.SafeAction(() => SetProperty(ref groupIdCollection, value));
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref isEnabled, value);
                    // EnableNext depends on this value, so its change notice is raised in the same
                    // dispatched action.
                    OnPropertyChanged(nameof(EnableNext));
                });
            }
        }

        public bool IsMultiOgProgressRingVisible
        {
            get
            {
                return isMultiOgProgressRingVisible;
            }

            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref isMultiOgProgressRingVisible, value));
            }
        }

        public RelayCommand NextCommand { get; set; }

        public string SelectedGroupId
        {
            get
            {
                return selectedGroupIdValue;
            }

            set
            {
                UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref selectedGroupIdValue, value);
                    OnPropertyChanged(nameof(EnableNext));
                });
            }
        }

        public override async Task<Uri> CreateAuthenticationUriAsync()
        {
            // Passes true to CreateAuthenticationWithExistingUser, where the base passes no
            // argument. The base also uses this URI to delete web view cookies on an invalid
            // activation code.
            return await AuthenticationService.CreateAuthenticationWithExistingUser(true).ConfigureAwait(false);
        }

        public override void SetCancelButtonVisibility(bool isCancelButtonVisible)
        {
            IsCancelButtonVisible = isCancelButtonVisible;
        }

        protected override void Cancel()
        {
            SendResponse(new EnrollmentResponse()
            {
                Step = EnrollmentStep.Authentication,
                Action = StepAction.Canceled,
            });
        }

        protected override Task DoNextAsync()
        {
            // Returns at once, so the base Ws1AccessLoginCompletedEvent is never sent from this
            // page.
            return Task.CompletedTask;
        }

        protected override async Task<AuthenticationRegistrationErrorCodes> GetRequiredTokensAsync(string code, string activationCode)
        {
            // Fetches only the access token instead of the base token and user catalog context
            // pair.
            return await AuthenticationService.GetAccessToken(code, activationCode).ConfigureAwait(false);
        }

        protected override async Task SendLoginResponseAsync()
        {
            // A null mapping makes childOg?.Count null and the comparison false, so the else
            // branch runs with a null group id. Examples: ["A","B"] goes to selection, ["A"] sends
            // "A", and an empty list sends no group field.
            var childOg = await AuthenticationService.GetDomainOgMapping().ConfigureAwait(false);

            if (childOg?.Count > 1)
            {
                // Loading flags are turned off and the selection is shown, so HideMainView stays
                // true through OgSelectionVisible. Setting IsEnabled leaves EnableNext waiting
                // only for a selection.
                GroupIdCollection = new ObservableCollection<string>(childOg);
                LoadingMessageVisible = false;
                IsProgressRingVisible = false;
                OgSelectionVisible = true;
                IsEnabled = true;
            }
            else
            {
                var externalIdentifier = await AuthenticationService.GetExternalId().ConfigureAwait(false);
                var accessToken = (await TokenService.GetIdmTokenAsync().ConfigureAwait(false))?.AccessToken;
                SendResponse(CreateVidmAuthenticationLoginResponse(accessToken, externalIdentifier, childOg?.FirstOrDefault()));
            }
        }

        protected override void SendErrorResponse()
        {
            // Uses the IdmLoginNoOgInformation step with an Error action, the same step this page
            // uses for a successful login.
            var errorLoginResponse = new EnrollmentResponse
            {
                Step = EnrollmentStep.IdmLoginNoOgInformation,
                Action = StepAction.Error,
            };

            this.SendResponse(errorLoginResponse);
        }

        protected override void SetError()
        {
            base.SetError();

            // The cancel button follows the error text's visibility once the base has set the
            // error state.
            IsCancelButtonVisible = this.ErrorTextVisible;
        }

        protected override void SetLoadingMessage()
        {
            LoadingMessageText = ResourceLoader.GetString("EnrollingInProgress/Text");
        }

        protected override void SetRequestData()
        {
            // Each field is optional; an absent field leaves the matching setting untouched.
            if (TryGetFieldValue(EnrollmentField.GbmUrl, out string greenBoxUrl))
            {
                GreenBoxEndpoints.GreenBoxUrl = greenBoxUrl;
            }

            if (TryGetFieldValue(EnrollmentField.GbmUdid, out string deviceId))
            {
                AppSettings.DeviceUdid = deviceId;
            }

            // The first generic text input parameter is stored as the user domain.
            if (TryGetFieldValue(EnrollmentField.GbmTextInputParam1, out string userDomain))
            {
                AppSettings.LBUSUserDomain = userDomain;
            }

            // save username if customers passed in username provider
            if (TryGetFieldValue(EnrollmentField.AgentName, out string userName))
            {
                AppSettings.LBUSUserName = userName;
            }
        }

        private EnrollmentResponse CreateVidmAuthenticationLoginResponse(string accessToken, string externalId, string groupId)
        {
            var loginResponse = new EnrollmentResponse
            {
                Step = EnrollmentStep.IdmLoginNoOgInformation,
                Action = StepAction.Next,
            };

            // Null or empty values are omitted, so with no group the hub receives only the token
            // and external id.
            if (!string.IsNullOrEmpty(accessToken))
            {
                loginResponse.DataField.Add(
                    new EnrollmentDataField()
                    {
                        Field = EnrollmentField.EvviNoAccessToken,
                        FieldValue = accessToken,
                    });
            }

            if (!string.IsNullOrEmpty(externalId))
            {
                loginResponse.DataField.Add(
                    new EnrollmentDataField()
                    {
                        Field = EnrollmentField.EvviNoExternalIdentifier,
                        FieldValue = externalId,
                    });
            }

            if (!string.IsNullOrEmpty(groupId))
            {
                loginResponse.DataField.Add(
                    new EnrollmentDataField()
                    {
                        Field = EnrollmentField.GbmLocationGroupId,
                        FieldValue = groupId,
                    });
            }

            return loginResponse;
        }

        private async void OnClickOfNext()
        {
            // EnableNext turns false before the identifiers are fetched, and the multi-group
            // progress ring is shown meanwhile.
            this.IsEnabled = false;
            this.IsMultiOgProgressRingVisible = true;

            var externalIdentifier = await this.AuthenticationService.GetExternalId().ConfigureAwait(false);
            var accessToken = (await this.TokenService.GetIdmTokenAsync().ConfigureAwait(false))?.AccessToken;

            // The group comes from the user's selection, which EnableNext required to be
            // non-empty.
            this.SendResponse(this.CreateVidmAuthenticationLoginResponse(accessToken, externalIdentifier, this.SelectedGroupId));
        }
    }
}
