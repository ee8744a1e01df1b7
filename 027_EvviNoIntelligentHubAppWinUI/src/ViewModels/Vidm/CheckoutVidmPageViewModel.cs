/*
 * Runs the checkout sign-in page on the shared VidmLoginPageViewModel flow. It fetches only the
 * access token and answers the hub with an Idmlogin step instead of sending the base completion
 * event. A ResponseValidatedEvent subscription sends the page back once a validated response
 * arrives. The exitTasksCompleted flag links the navigation hooks: leaving the page unregisters
 * that subscription once, and returning re-registers it only if it was dropped, so the recipient
 * never holds two registrations for the message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.FeatureFlag;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.Vidm
{
    public class CheckoutVidmPageViewModel : VidmLoginPageViewModel
    {
        /// <summary>
        /// Set by CompleteExitTasks and cleared on arrival. It makes the exit tasks run once per
        /// departure and tells HandleNavigatedTo whether the subscription must be restored.
        /// </summary>
        private bool exitTasksCompleted;

        public CheckoutVidmPageViewModel(
            ILogger<CheckoutVidmPageViewModel> logger,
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
            IResourceLoader resourceLoader) : base(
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
            // Registered in the constructor, and again on arrival if the exit tasks have
            // unregistered it since.
            Messenger.Register<CheckoutVidmPageViewModel, ResponseValidatedEvent>(
                this,
                (obj, _) =>
                {
                    // Any validated response, whatever its content, leaves the page by going back.
                    HideAndNavigateOut();
                });
            this.RegisterForPageNavigationAwareExperience(HubExperiences.CheckoutVidmPage);
        }

        protected override void SetLoadingMessage()
        {
            LoadingMessageText = this.ResourceLoader.GetString("CheckoutLoadingMessage/Text");
        }

        protected override async Task<AuthenticationRegistrationErrorCodes> GetRequiredTokensAsync(string code, string activationCode)
        {
            // Uses GetAccessToken rather than the base GetAccessTokenAndUcc; the returned code
            // still drives the base error branches.
            return await this.AuthenticationService.GetAccessToken(code, activationCode);
        }

        protected override Task DoNextAsync()
        {
            // Returns at once, so the base Ws1AccessLoginCompletedEvent is not sent; leaving the
            // page waits for ResponseValidatedEvent instead.
            return Task.CompletedTask;
        }

        protected override async Task SendLoginResponseAsync()
        {
            var externalIdentifier = await this.AuthenticationService.GetExternalId().ConfigureAwait(false);
            // A missing IDM token object gives a null token, which CreateCheckoutVidmResponse then
            // leaves out of the response.
            var accessToken = (await this.TokenService.GetIdmTokenAsync().ConfigureAwait(false))?.AccessToken;
            this.SendResponse(this.CreateCheckoutVidmResponse(accessToken, externalIdentifier));
            this.Logger.LogInformation("Send Response EID={externalIdentifier}", externalIdentifier);
        }

        protected override void SendErrorResponse()
        {
            // Reached for error codes other than None and InvalidActivationCode, after the base
            // has shown the error and cleared the stored tokens.
            var errorLoginResponse = new EnrollmentResponse
            {
                Step = EnrollmentStep.Idmlogin,
                Action = StepAction.Error,
            };

            this.SendResponse(errorLoginResponse);
        }

        private void HideAndNavigateOut()
        {
            Experience.GoBack();
        }

        public override void HandleNavigatingFrom([NotNull] Hub.Sdk.Navigation.NavigatingFromEventArgs e)
        {
            // Whichever of this and PreviewNavigationFrom runs first does the unregistering; the
            // flag makes the other a no-op.
            if (!exitTasksCompleted)
            {
                this.CompleteExitTasks();
            }

            base.HandleNavigatingFrom(e);
        }

        public override void HandleNavigatedTo([NotNull] Hub.Sdk.Navigation.NavigatedToEventArgs e)
        {
            base.HandleNavigatedTo(e);
            // The constructor's registration is still live on the first arrival. Registering again
            // only after the exit tasks have run keeps the MVVM Toolkit messenger from rejecting a
            // duplicate registration.
            if (exitTasksCompleted)
            {
                Messenger.Register<CheckoutVidmPageViewModel, ResponseValidatedEvent>(
                    this,
                    (obj, _) =>
                    {
                        HideAndNavigateOut();
                    });
            }

            exitTasksCompleted = false;
        }

        public override void SetCancelButtonVisibility(bool isCancelButtonVisible)
        {
            // Applies the caller's value, where the base override always sets false.
            this.IsCancelButtonVisible = isCancelButtonVisible;
        }

        private EnrollmentResponse CreateCheckoutVidmResponse(string accessToken, string externalId)
        {
            var checkoutVidmResponse = new EnrollmentResponse
            {
                Step = EnrollmentStep.Idmlogin,
                Action = StepAction.Next,
            };

            // Null or empty values are left out, so the response carries zero, one or two fields;
            // a token with no external id gives only EvviNoAccessToken.
            if (!string.IsNullOrEmpty(accessToken))
            {
                checkoutVidmResponse.DataField.Add(
                    new EnrollmentDataField()
                    {
                        Field = EnrollmentField.EvviNoAccessToken,
                        FieldValue = accessToken,
                    });
            }

            if (!string.IsNullOrEmpty(externalId))
            {
                checkoutVidmResponse.DataField.Add(
                    new EnrollmentDataField()
                    {
                        Field = EnrollmentField.EvviNoExternalIdentifier,
                        FieldValue = externalId,
                    });
            }

            return checkoutVidmResponse;
        }

        protected override void SetRequestData()
        {
            // Fields absent from the request leave the current endpoint and device id unchanged.
            if (this.TryGetFieldValue(EnrollmentField.GbmUrl, out string greenBoxUrl))
            {
                this.GreenBoxEndpoints.GreenBoxUrl = greenBoxUrl;
            }

            if (this.TryGetFieldValue(EnrollmentField.GbmUdid, out string deviceId))
            {
                this.AppSettings.DeviceUdid = deviceId;
            }
        }

        protected override void Cancel()
        {
            // Cancel reports the Authentication step, not Idmlogin.
            this.SendResponse(new EnrollmentResponse()
            {
                Step = EnrollmentStep.Authentication,
                Action = StepAction.Canceled,
            });
        }

        protected override void SetError()
        {
            base.SetError();

            // The cancel button is shown exactly while the error text is, read after the base has
            // set the error state.
            this.IsCancelButtonVisible = this.ErrorTextVisible;
        }

        public override async Task<Uri> CreateAuthenticationUriAsync()
        {
            return await this.AuthenticationService.CreateAuthenticationUri().ConfigureAwait(false);
        }
        public override Task PreviewNavigationFrom()
        {
            if (!exitTasksCompleted)
            {
                this.CompleteExitTasks();
            }

            return Task.CompletedTask;
        }

        private void CompleteExitTasks()
        {
            // Removes this recipient's ResponseValidatedEvent handler so that a response validated
            // after leaving cannot trigger GoBack.
            this.Messenger.Unregister<ResponseValidatedEvent>(this);
            exitTasksCompleted = true;
        }
    }
}
