/*
 * Decides, when a device is configured under the Ws1Access source, whether the user can continue
 * with stored tokens or must sign in again. ConfigureDevice clears tokens left over from
 * UemAccess, sets the source, and then picks staging, post-enrollment onboarding or the normal
 * flow. Each non-staging path needs an available token, a renewal if that token has expired, and a
 * user context cookie; if any of these fails, it loads account details and sends a VidmLoginEvent.
 * RenewTokens lets only one renewal run at a time through a semaphore. The handler registered in
 * the constructor runs DoAfterLoginCompleted after each login-completed event until Dispose
 * removes it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Events;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services
{
    /// <summary>
    /// Service with common tasks that are related to the <see cref="EvviNo.IntelligentHub"/> service.
    /// </summary>
    public class Ws1AccessService : IDeviceAccessService, IDisposable
    {
        /// <summary>
        /// Set on the first Dispose call, so the messenger unregistration runs only once.
        /// </summary>
        private bool disposedValue;

        public Ws1AccessService(
            ILogger<Ws1AccessService> logger,
            IAppSettings appSettings,
            IVidmAuthenticationService vidmAuthService,
            IGreenboxEnablementService greenboxEnablementService,
            ITokenService tokenService,
            IMessenger messenger,
            IErrorMessageDialogService errorMessageDialogService,
            IAccountDetailService accountDetailService)
        {
            this.logger = logger;
            this.AppSettings = appSettings;
            this.VidmAuthenticationService = vidmAuthService;
            this.GreenboxEnablementService = greenboxEnablementService;
            this.TokenService = tokenService;
            this.Messenger = messenger;
            this.ErrorMessageDialogService = errorMessageDialogService;
            this.AccountDetailService = accountDetailService;

            // Each Ws1AccessLoginCompletedEvent triggers DoAfterLoginCompleted; the registration
            // stays in place until Dispose unregisters this instance.
            this.Messenger.Register<Ws1AccessService, Ws1AccessLoginCompletedEvent>(
                 this,
                 async (_, _) => await this.DoAfterLoginCompleted());
        }

        /// <summary>
        /// A single permit, so at most one renewal runs at a time.
        /// </summary>
        private SemaphoreSlim RefreshTokensSemaphore { get; } = new (1, 1);

        private ILogger<Ws1AccessService> logger { get; }

        private IAppSettings AppSettings { get; }

        private IVidmAuthenticationService VidmAuthenticationService { get; }

        private IGreenboxEnablementService GreenboxEnablementService { get; }

        private ITokenService TokenService { get; }

        private IMessenger Messenger { get; }

        private IErrorMessageDialogService ErrorMessageDialogService { get; }

        private IAccountDetailService AccountDetailService { get; }

        /// <inheritdoc/>
        public async Task ConfigureDevice(DeviceStatus deviceStatus)
        {
            this.logger.LogDebug("In ConfigureDevice.");

            // Invalidation has to run before the source is set to Ws1Access, because it reads the
            // previous source to decide.
            await this.InvalidateTokens().ConfigureAwait(false);

            this.AppSettings.AuthenticationSource = AuthenticationSource.Ws1Access;

            this.logger.LogDebug("IsStagingUser: {IsStagingUser}, PostEnrollmentOnboardingFlow: {PostEnrollmentOnboardingFlow}, UserSid: {UserSid}.", deviceStatus.IsStagingUser, this.AppSettings.PostEnrollmentOnboardingFlow, this.AppSettings.UserSid);

            // Onboarding needs all three conditions: not a staging user, a non-blank UserSid and
            // the PostEnrollmentOnboardingFlow setting. A staging user with the setting on still
            // takes the normal flow, which stages the device.
            if (!deviceStatus.IsStagingUser && !string.IsNullOrWhiteSpace(AppSettings.UserSid) && this.AppSettings.PostEnrollmentOnboardingFlow)
            {
                await this.HandlePostEnrollmentOnboarding().ConfigureAwait(false);
            }
            else
            {
                // Handle normal flow where post enrollment flow is false
                await this.HandleNormalAppFlow(deviceStatus).ConfigureAwait(false);
            }
        }

        /// <inheritdoc/>
        public async Task<bool> RenewTokens(bool isForceRefresh, bool forceReload)
        {
            var renewSuccess = false;

            // Waits at most 100 ms. If another renewal holds the semaphore, this returns false
            // without renewing or requesting a login.
            if (await this.RefreshTokensSemaphore.WaitAsync(100))
            {
                try
                {
                    // A forced refresh skips TryRenewTokens and goes straight to
                    // re-authentication. In that case the method returns false even though a login
                    // is requested.
                    if (isForceRefresh || !await this.TryRenewTokens().ConfigureAwait(false))
                    {
                        this.logger.LogDebug("Lordadex service Token renewal failed, reauthenticate.");
                        await this.AccountDetailService.GetAccountDetailsData().ConfigureAwait(false);
                        this.Messenger.Send(new VidmLoginEvent(true));
                        return renewSuccess;
                    }

                    this.logger.LogDebug("Lordadex service Token renewal successful");

                    // Greenbox enablement is checked only after a successful renewal, while the
                    // semaphore is still held.
                    await this.GreenboxEnablementService.DetermineGreenboxEnablement(forceReload).ConfigureAwait(false);
                    renewSuccess = true;
                }
                finally
                {
                    // Releasing in finally means an exception from account details or Greenbox
                    // cannot leave the semaphore held and block every later renewal.
                    this.RefreshTokensSemaphore.Release();
                }
            }

            return renewSuccess;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        internal async Task<bool> TryRenewTokens()
        {
            try
            {
                // Any exception counts as a failed renewal and gives false.
                return await this.VidmAuthenticationService.RenewTokensAsync().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, nameof(this.TryRenewTokens));
            }

            return false;
        }

        internal async Task StageDevice()
        {
            // A Greenbox logout is tried only when a non-empty access token is stored; Greenbox is
            // disabled either way.
            var tokensAvailable = await this.TokenService.GetIdmTokenAsync().ConfigureAwait(false);

            if (tokensAvailable != null && !string.IsNullOrEmpty(tokensAvailable.AccessToken))
            {
                var isLogout = await this.VidmAuthenticationService.LogoutFromGreenbox().ConfigureAwait(false);
                this.logger.LogInformation("Tried to logout after staging - {logoutStatus}.", isLogout);
            }

            await this.GreenboxEnablementService.DisableGreenbox().ConfigureAwait(false);
        }

        internal async Task InvalidateTokens()
        {
            // Only a change from UemAccess clears the tokens; any other previous source, Ws1Access
            // included, keeps them.
            var authenticationSource = this.AppSettings.AuthenticationSource;
            /*Handle tokens when there is an authentication source change*/
            if (authenticationSource == AuthenticationSource.UemAccess)
            {
                this.logger.LogInformation("Authentication Source change detected {old} to Ws1Access - Invalidating Tokens", authenticationSource);
                await this.TokenService.SetIdmTokenAsync(null).ConfigureAwait(false);
                await this.TokenService.SetUserCatalogContextAsync(null).ConfigureAwait(false);
            }
        }

        internal async Task<bool> IsTokenAvailable()
        {
            try
            {
                var tokensAvailable = await this.TokenService.GetIdmTokenAsync().ConfigureAwait(false);
                return tokensAvailable != null && !string.IsNullOrEmpty(tokensAvailable.AccessToken);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, nameof(this.IsTokenAvailable));
            }

            return false;
        }

        internal async Task DoAfterLoginCompleted()
        {
            // Login-completed events on a device that is not enrolled are ignored.
            if (!this.AppSettings.IsDeviceEnrolled)
            {
                return;
            }

            if (this.AppSettings.PostEnrollmentOnboardingFlow)
            {
                this.GreenboxEnablementService.ShowPostEnrollmentOnboarding();
            }
            else
            {
                // Outside onboarding, the enablement check is forced to reload after each login.
                await this.GreenboxEnablementService.DetermineGreenboxEnablement(true).ConfigureAwait(false);
            }
        }

        internal async Task<bool> TryGetUserContextCookie()
        {
            // A non-empty stored cookie is enough, and the service is not called.
            var ucc = await this.TokenService.GetUserCatalogContextAsync().ConfigureAwait(false);
            if (!string.IsNullOrEmpty(ucc))
            {
                return true;
            }

            this.logger.LogInformation("Ucc is not available due to revoke/ newly enrolled device");
            var uccResult = await this.VidmAuthenticationService.GetUserContextCookie().ConfigureAwait(false);

            // UserMismatch and every other error code take the same steps: show the error, clear
            // the idm token and the user catalog context, and return false. The cleared token then
            // fails IsTokenAvailable on the next configuration.
            switch (uccResult)
            {
                case AuthenticationRegistrationErrorCodes.None:
                    return true;
                case AuthenticationRegistrationErrorCodes.UserMismatch:
                    await this.ErrorMessageDialogService.ShowError(uccResult).ConfigureAwait(false);
                    await this.TokenService.SetIdmTokenAsync(null).ConfigureAwait(false);
                    await this.TokenService.SetUserCatalogContextAsync(null).ConfigureAwait(false);
                    return false;
                default:
                {
                    await this.ErrorMessageDialogService.ShowError(uccResult).ConfigureAwait(false);
                    await this.TokenService.SetIdmTokenAsync(null).ConfigureAwait(false);
                    await this.TokenService.SetUserCatalogContextAsync(null).ConfigureAwait(false);
                    return false;
                }
            }
        }

        /// <summary>
        /// Unregisters from the messenger only when disposing is true and only on the first call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.Messenger.Unregister<Ws1AccessLoginCompletedEvent>(this);
                }

                this.disposedValue = true;
            }
        }

        private async Task HandlePostEnrollmentOnboarding()
        {
            // The checks short-circuit from left to right. Renewal is tried only when a token
            // exists and has expired, and the cookie is checked only after that; an expired token
            // that fails renewal requests a login without fetching the cookie.
            if (!await this.IsTokenAvailable().ConfigureAwait(false) || (await this.TokenService.IsTokenExpiredAsync().ConfigureAwait(false) && !await this.TryRenewTokens().ConfigureAwait(false)) || !await this.TryGetUserContextCookie().ConfigureAwait(false))
            {
                await this.AccountDetailService.GetAccountDetailsData().ConfigureAwait(false);
                this.Messenger.Send(new VidmLoginEvent(true));
            }
            else
            {
                this.GreenboxEnablementService.ShowPostEnrollmentOnboarding();
            }
        }

        private async Task HandleNormalAppFlow(DeviceStatus deviceStatus)
        {
            if (deviceStatus.IsStagingUser)
            {
                await this.StageDevice().ConfigureAwait(false);
                return;
            }

            // Onboarding is marked completed before the token checks, so it stays marked even if
            // those checks send the user back to login.
            this.GreenboxEnablementService.CompletedPostEnrollmentOnboarding();

            if (!await this.IsTokenAvailable().ConfigureAwait(false) || (await this.TokenService.IsTokenExpiredAsync().ConfigureAwait(false) && !await this.TryRenewTokens().ConfigureAwait(false)) || !await this.TryGetUserContextCookie().ConfigureAwait(false))
            {
                await this.AccountDetailService.GetAccountDetailsData().ConfigureAwait(false);
                this.Messenger.Send(new VidmLoginEvent(true));
            }
            else
            {
                // All checks passed, so the Greenbox enablement check runs with a forced reload.
                await this.GreenboxEnablementService.DetermineGreenboxEnablement(true).ConfigureAwait(false);
            }
        }

    }
}
