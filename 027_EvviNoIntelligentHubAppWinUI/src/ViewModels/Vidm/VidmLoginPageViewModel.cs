/*
 * Holds the sign-in flow shared by the identity login pages. The view asks it for an
 * authentication URI and passes redirect URIs to HandleUnsupportedUriAsync; a URI carrying code
 * and activation_code starts FetchAndSaveAccessTokenAsync. That method fetches tokens through a
 * virtual hook and, on success, calls SendLoginResponseAsync and then DoNextAsync. On failure it
 * shows the error, clears the stored IDM token and user catalog context, and either reloads the
 * login page or sends an error response. Derived pages replace the hooks for tokens, responses,
 * cancel and loading text; here those hooks send a completion event or do nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.WinUI.Utils;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.FeatureFlag;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.Vidm
{
    public class VidmLoginPageViewModel : EnrollmentViewModelBase
    {
        private bool isCancelButtonVisible;
        private string loadingMessageText;
        private bool loadingMessageVisible;
        private bool ogSelectionVisible;

        /// <summary>
        /// Used only by EnableCertificatePrompt.
        /// </summary>
        private readonly IFeatureFlagHelper featureFlagHelper;

        public VidmLoginPageViewModel(
            ILogger<VidmLoginPageViewModel> logger,
            IUIDispatcher dispatcher,
            IHubMessageQueue hubMessageQueue,
            IMessenger messenger,
            IFeatureFlagHelper featureFlagHelper,
            IErrorMessageDialogService errorDialogService,
            IVidmAuthenticationService authenticationService,
            ITokenService tokenService,
            IAppSettings appSettings,
            IGreenBoxEndpoints greenBoxEndpoints,
            IGreenBoxRedirectsHandlerService greenBoxRedirectsHandler,
            IResourceLoader resourceLoader)
            : base(logger, dispatcher, hubMessageQueue, resourceLoader)
        {
            // The required services are checked before any of them is stored.
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(errorDialogService, nameof(errorDialogService));
            Validator.ValidateObject(authenticationService, nameof(authenticationService));
            Validator.ValidateObject(tokenService, nameof(tokenService));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(greenBoxEndpoints, nameof(greenBoxEndpoints));
            Validator.ValidateObject(greenBoxRedirectsHandler, nameof(greenBoxRedirectsHandler));
            Messenger = messenger;
            this.featureFlagHelper = featureFlagHelper;
            ErrorMessageDialogService = errorDialogService;
            AuthenticationService = authenticationService;
            TokenService = tokenService;
            AppSettings = appSettings;
            GreenBoxEndpoints = greenBoxEndpoints;
            GreenBoxRedirectsHandler = greenBoxRedirectsHandler;
            // Cancel is virtual and empty here, so the command does nothing unless a derived page
            // overrides it.
            CancelClicked = new RelayCommand(() =>
            {
                this.Cancel();
            });
        }

        /// <summary>
        /// Starts with an empty delegate so that RaiseReloadLoginPage can invoke the event even
        /// when nobody has subscribed.
        /// </summary>
        public event ReloadLoginPageHandler ReloadLoginPage = delegate { };

        public RelayCommand CancelClicked { get; set; }

        public IErrorMessageDialogService ErrorMessageDialogService { get; }

        /// <summary>
        /// True while either the group selection or the loading message is shown. It has no backing
        /// field, so both of those setters raise its change notice.
        /// </summary>
        public bool HideMainView { get => this.OgSelectionVisible || this.LoadingMessageVisible; }

        public bool IsCancelButtonVisible
        {
            get => isCancelButtonVisible;

            set => UiDispatcher.SafeAction(() => SetProperty(ref isCancelButtonVisible, value));
        }

        public string LoadingMessageText
        {
            get => loadingMessageText;

            set => UiDispatcher.SafeAction(() => SetProperty(ref loadingMessageText, value));
        }

        public bool LoadingMessageVisible
        {
            get => loadingMessageVisible;

            set => UiDispatcher.SafeAction(() =>
            {
                SetProperty(ref loadingMessageVisible, value);
                OnPropertyChanged(nameof(HideMainView));
            });
        }

        public bool OgSelectionVisible
        {
            get => ogSelectionVisible;

            set => UiDispatcher.SafeAction(() =>
            {
                SetProperty(ref ogSelectionVisible, value);
                OnPropertyChanged(nameof(HideMainView));
            });
        }

        protected IAppSettings AppSettings { get; }

        protected IVidmAuthenticationService AuthenticationService { get; }

        protected IGreenBoxEndpoints GreenBoxEndpoints { get; }

        private IGreenBoxRedirectsHandlerService GreenBoxRedirectsHandler { get; }

        protected IMessenger Messenger { get; }

        protected ITokenService TokenService { get; }

        public virtual async Task<Uri> CreateAuthenticationUriAsync()
        {
            return await AuthenticationService.CreateAuthenticationWithExistingUser().ConfigureAwait(false);
        }

        public async Task FetchAndSaveAccessTokenAsync(string code, string activationCode)
        {
            try
            {
                // The loading message replaces the progress ring while the tokens are fetched.
                LoadingMessageVisible = true;
                SetLoadingMessage();
                IsProgressRingVisible = false;

                Validator.ValidateString(code, nameof(code));
                Validator.ValidateString(activationCode, nameof(activationCode));

                // Derived pages choose which tokens are fetched. The result picks one of three
                // paths: InvalidActivationCode, any other non-None code, or None.
                var accessTokenErrorCodes = await GetRequiredTokensAsync(code, activationCode).ConfigureAwait(false);

                if (accessTokenErrorCodes == AuthenticationRegistrationErrorCodes.InvalidActivationCode)
                {
                    // For an invalid activation code, cookies for the authentication URI are
                    // deleted and both stored values are cleared before the view is asked to
                    // reload. The reloaded page therefore starts without that URI's earlier
                    // cookies.
                    WebViewCookieManager.DeleteCookies(await this.CreateAuthenticationUriAsync().ConfigureAwait(false));
                    await ErrorMessageDialogService.ShowError(accessTokenErrorCodes).ConfigureAwait(false);
                    await TokenService.SetIdmTokenAsync(null).ConfigureAwait(false);
                    await this.TokenService.SetUserCatalogContextAsync(null).ConfigureAwait(false);
                    RaiseReloadLoginPage();
                    // Hidden after the reload request so that the reloaded login page is visible
                    // again.
                    LoadingMessageVisible = false;
                    return;
                }

                if (accessTokenErrorCodes != AuthenticationRegistrationErrorCodes.None)
                {
                    await ErrorMessageDialogService.ShowError(accessTokenErrorCodes).ConfigureAwait(false);
                    await TokenService.SetIdmTokenAsync(null).ConfigureAwait(false);
                    await this.TokenService.SetUserCatalogContextAsync(null).ConfigureAwait(false);
                    // Unlike the invalid-code case, the page is not reloaded; the derived page
                    // reports the failure through its own error response.
                    SendErrorResponse();
                    return;
                }

                // Runs only when the result is None; the response is sent before the completion
                // hook.
                await SendLoginResponseAsync();
                await DoNextAsync();
            }
            catch (Exception ex)
            {
                // Any exception thrown in the flow is logged here and not rethrown, so
                // HandleUnsupportedUriAsync still reports the URI as handled.
                this.Logger.LogError(ex, nameof(FetchAndSaveAccessTokenAsync));
            }
        }

        public void HideError()
        {
            this.ErrorTextVisible = false;
        }

        public virtual void SetCancelButtonVisibility(bool isCancelButtonVisible)
        {
            IsCancelButtonVisible = false;
        }

        public void ShowErrorMessage(string errorStatus)
        {
            this.ErrorText = errorStatus;
            this.ErrorTextVisible = true;
        }

        public bool HandleCustomUrl(string uri)
        {
            return GreenBoxRedirectsHandler.HandleGbRedirects(uri);
        }

        public async Task<bool> HandleUnsupportedUriAsync(Uri uri)
        {
            // A URI containing the fixed logout string counts as handled, with no query parsing.
            if (uri.AbsoluteUri.Contains("awjade://logout?code=1"))
            {
                return true;
            }

            // A null parameter set means the URI is not handled. For example,
            // "?code=x&activation_code=y" starts the token fetch and returns true, "?error=denied"
            // shows the overall failure dialog and returns true, and "?code=x" alone returns
            // false.
            var parameters = uri.DecodeQueryParameters();
            if (parameters is null)
            {
                return false;
            }

            // Both keys must be present; a code with no activation code falls through to the error
            // check.
            if (parameters.TryGetValue("code", out string code)
                && parameters.TryGetValue("activation_code", out string activationCode))
            {
                await FetchAndSaveAccessTokenAsync(code, activationCode);
                return true;
            }

            if (parameters.ContainsKey("error"))
            {
                await ErrorMessageDialogService.ShowError(AuthenticationRegistrationErrorCodes.OverallFailure);
                return true;
            }

            return false;
        }

        public bool EnableCertificatePrompt()
        {
            // Passes false as the default value for the flag lookup.
            return featureFlagHelper.GetFeatureFlag("EnableCertificatePrompt", false);
        }

        protected virtual void Cancel()
        {
        }

        protected virtual Task DoNextAsync()
        {
            // The default completion step announces the login through the messenger; both derived
            // pages replace it with a no-op.
            Messenger.Send(new Ws1AccessLoginCompletedEvent());
            return Task.CompletedTask;
        }

        protected virtual async Task<AuthenticationRegistrationErrorCodes> GetRequiredTokensAsync(string code, string activationCode)
        {
            // The default hook fetches the access token together with the user catalog context,
            // which is why both are cleared on failure.
            return await AuthenticationService.GetAccessTokenAndUcc(code, activationCode).ConfigureAwait(false);
        }

        protected virtual void RaiseReloadLoginPage()
        {
            this.ReloadLoginPage(this, new EventArgs());
        }

        protected virtual Task SendLoginResponseAsync()
        {
            return Task.CompletedTask;
        }

        protected virtual void SendErrorResponse()
        {
        }

        protected virtual void SetLoadingMessage()
        {
            // Default loading text; derived pages supply their own resource key.
            LoadingMessageText = this.ResourceLoader.GetString("HubLogging/Text");
        }

        public delegate void ReloadLoginPageHandler(object sender, EventArgs e);
    }
}
