/*
 * Configures the device for UEM access and keeps its tokens current, then enables or disables
 * Greenbox based on whether authentication succeeds. ConfigureDevice first clears tokens left from
 * a Ws1Access session and switches the stored source to UemAccess. It then runs either
 * post-enrollment onboarding or the normal flow. Both flows try to renew an existing token first.
 * If that fails, they fall back to a one-time token (OTA) obtained from the companion app, with up
 * to three attempts. RenewTokens follows the same renewal-then-OTA sequence, guarded by a
 * semaphore so only one renewal runs at a time.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.Enums;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;


namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services
{
    public class UemAccessService : IDeviceAccessService
    {       
        private ILogger<UemAccessService> logger { get; }       
        private IAppSettings AppSettings { get; }  
        private ITokenService TokenService { get; }       
        private IHubClientPlatformCommunicationOperations HubClientPlatformCommunication { get; }  
        private IErrorMessageDialogService ErrorMessageDialogService { get; }  
        private IHubServicesAuthService HubServicesAuthService { get; }  
        private IGreenboxEnablementService GreenboxEnablementService { get; } 
        /// <summary>
        /// Initial and maximum count of 1, so only one RenewTokens call at a time runs renewal; a
        /// caller that cannot enter within 100 ms skips the work entirely.
        /// </summary>
        private SemaphoreSlim RefreshTokensSemaphore { get; } = new SemaphoreSlim(1, 1);


        public UemAccessService(ILogger<UemAccessService> logger, IAppSettings appSettings, ITokenService tokenService, IHubClientPlatformCommunicationOperations hubClientPlatformCommunication, IErrorMessageDialogService errorMessageDialogService, IHubServicesAuthService hubServicesAuthService, IGreenboxEnablementService greenboxEnablementService)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(tokenService, nameof(tokenService));
            Validator.ValidateObject(hubClientPlatformCommunication, nameof(hubClientPlatformCommunication));
            Validator.ValidateObject(errorMessageDialogService, nameof(errorMessageDialogService));
            Validator.ValidateObject(hubServicesAuthService, nameof(hubServicesAuthService));
            Validator.ValidateObject(greenboxEnablementService, nameof(greenboxEnablementService));

            this.logger = logger;
            AppSettings = appSettings;
            TokenService = tokenService;
            HubClientPlatformCommunication = hubClientPlatformCommunication;
            ErrorMessageDialogService = errorMessageDialogService;
            HubServicesAuthService = hubServicesAuthService;
            GreenboxEnablementService = greenboxEnablementService;

        }

        /// <summary>
        /// Invalidation and the source switch always happen first, then exactly one flow runs.
        /// Onboarding is chosen only for a non-staging user with a non-blank UserSid and
        /// PostEnrollmentOnboardingFlow set; for example, a staging user with that flag still takes
        /// the normal flow, which disables Greenbox.
        /// </summary>
        public async Task ConfigureDevice(DeviceStatus deviceStatus)
        {
            logger.LogDebug("In ConfigureDevice.");

            // Must run before the source is set to UemAccess, because InvalidateTokens reads the
            // previous source to decide whether Ws1Access tokens must be cleared.
            await InvalidateTokens().ConfigureAwait(false);
            AppSettings.AuthenticationSource = AuthenticationSource.UemAccess;

            logger.LogDebug("IsStagingUser: {IsStagingUser}, PostEnrollmentOnboardingFlow: {PostEnrollmentOnboardingFlow}, UserSid: {UserSid}.", deviceStatus.IsStagingUser, AppSettings.PostEnrollmentOnboardingFlow, AppSettings.UserSid);

            //	If the user is not staged and on the post enrollment flag, start the post enrollment onboarding.
            //  Otherwise fall back to the normal app flow.
            if (!deviceStatus.IsStagingUser && !String.IsNullOrWhiteSpace(AppSettings.UserSid) && AppSettings.PostEnrollmentOnboardingFlow)
            {
                await this.HandlePostEnrollmentOnboarding(deviceStatus).ConfigureAwait(false);
                return;
            }

            //    /**********************   Normal Greenbox App Flow   *************************/
            await HandleNormalAppFlow(deviceStatus).ConfigureAwait(false);
        }

        /// <summary>
        /// Every path ends in either DisableGreenbox or DetermineGreenboxEnablement(true): staging,
        /// a missing tenant URL and a failed renewal plus failed OTA all disable, while renewal or
        /// OTA success enables.
        /// </summary>
        private async Task HandleNormalAppFlow(DeviceStatus deviceStatus)
        {
            if (deviceStatus.IsStagingUser)
            {
                await StageDevice().ConfigureAwait(false);
                return;
            }

            //Post Enrollment Checks
            GreenboxEnablementService.CompletedPostEnrollmentOnboarding();

            if (String.IsNullOrEmpty(deviceStatus.TenantUrl))
            {
                logger.LogCritical("Missing Tenant Url");
                await GreenboxEnablementService.DisableGreenbox().ConfigureAwait(false);
                return;
            }

            bool success = false;

            // A stored token is renewed first, and OTA runs only if none is stored or renewal
            // returned false, so at most one OTA sequence of up to three companion requests
            // happens here.
            if (await IsTokenAvailable().ConfigureAwait(false))
            {
                //	Token is available, try to renew it
                success = await TryRenewTokens().ConfigureAwait(false);
            }
            if (!success)
            {   //	Token is not available or renewal failed, try ota
                success = await TryGetHubConfigurationAndConfigure().ConfigureAwait(false);
            }
            if (success)
            {
                await GreenboxEnablementService.DetermineGreenboxEnablement(true).ConfigureAwait(false);
                return;
            }

            //	If Token is not available or renewing token is failed and do not have new Ota, disable greenbox.
            await GreenboxEnablementService.DisableGreenbox().ConfigureAwait(false);
        }

        /// <summary>
        /// Token results are ignored, so failure never disables Greenbox; with an empty tenant URL
        /// no token work runs at all, and ShowPostEnrollmentOnboarding is reached on every path.
        /// </summary>
        private async Task HandlePostEnrollmentOnboarding(DeviceStatus deviceStatus)
        {
            if (!string.IsNullOrEmpty(deviceStatus.TenantUrl))
            {
                //  Try to renew the token and ucc but do not disable greenbox
                if (await IsTokenAvailable().ConfigureAwait(false))
                {
                    if (!await TryRenewTokens().ConfigureAwait(false))
                    {
                        await TryGetHubConfigurationAndConfigure().ConfigureAwait(false);
                    }
                }
                else
                {
                    await TryGetHubConfigurationAndConfigure().ConfigureAwait(false);
                } 
            }

            // Start the post enrollment onboarding
            GreenboxEnablementService.ShowPostEnrollmentOnboarding();
        }

        /// <summary>
        /// Returns false only when an exception escapes; it also returns true when the 100 ms wait
        /// fails and no work ran, or when renewal and OTA both failed and Greenbox was disabled.
        /// isForceRefresh skips plain renewal and goes straight to OTA, and forceReload is passed
        /// on to DetermineGreenboxEnablement.
        /// </summary>
        public async Task<bool> RenewTokens(bool isForceRefresh, bool forceReload)
        {
            bool tokenRefreshSuccess = false;

            if (await RefreshTokensSemaphore.WaitAsync(100))
            {
                try
                {
                    //Try to renew token only when not force refresh
                    //On force refresh go back to the one time token flow
                    if (!isForceRefresh) 
                    {   
                        tokenRefreshSuccess = await RenewAccessTokenAndUcc().ConfigureAwait(false);
                    }

                    if (!tokenRefreshSuccess)
                    {
                        if (await TryGetHubConfigurationAndConfigure().ConfigureAwait(false))
                        {   // Success with new token Enabling greenbox
                            await GreenboxEnablementService.DetermineGreenboxEnablement(forceReload).ConfigureAwait(false);
                        }
                        else
                        {   // Fail with new token disabling
                            await GreenboxEnablementService.DisableGreenbox().ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        logger.LogDebug("UEM Service Token renewal successful");
                        //	Token renewal is successful. Determine greenbox enablement.
                        await GreenboxEnablementService.DetermineGreenboxEnablement(forceReload).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    logger.LogError(e, nameof(RenewTokens));
                    return false;
                }
                finally
                {
                    // Released in finally, so the exception path with its early return cannot
                    // leave the gate held.
                    RefreshTokensSemaphore.Release();
                }
            }
            return true;
        }

        private async Task StageDevice()
        {
            logger.LogInformation("Staging - Disable Greenbox");
            await GreenboxEnablementService.DisableGreenbox().ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the source still stored from the previous run, which is why ConfigureDevice calls
        /// this before overwriting it; both token values are then set to null.
        /// </summary>
        internal async Task InvalidateTokens()
        {
            AuthenticationSource authSource = AppSettings.AuthenticationSource;

            // Only tokens issued under Ws1Access are cleared; tokens from an earlier UemAccess session are
            // kept for renewal.
            if (authSource == AuthenticationSource.Ws1Access)
            {
                logger.LogInformation("Access source change detected {old} to UemAccess - Invalidating Tokens", authSource.ToString());
                await TokenService.SetIdmTokenAsync(null).ConfigureAwait(false);
                await TokenService.SetUserCatalogContextAsync(null).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// True only when a token object exists with a non-empty AccessToken. Expiry is not checked
        /// here, and a failure while reading counts as no token.
        /// </summary>
        internal async Task<bool> IsTokenAvailable()
        {
            try
            {
                var idmToken = await TokenService.GetIdmTokenAsync().ConfigureAwait(false);
                return idmToken != null && !string.IsNullOrEmpty(idmToken.AccessToken);
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(IsTokenAvailable));
                return false;
            }
        }

        /// <summary>
        /// The post-decrement condition gives three passes with retryCount at 2, 1 and 0 inside the
        /// body, so showError is true only on the third. A null configuration or a missing
        /// GbConfig/Ota just moves on to the next pass.
        /// </summary>
        internal async Task<bool> TryGetHubConfigurationAndConfigure()
        {
            //	Try 3 times with expired ota before giving it up
            for (int retryCount = 3; (retryCount-- > 0);)
            {
                //	Send message to companion app. Receiving hub configuration
                HubConfiguration hubConfig = await HubClientPlatformCommunication.SendMessageAsync<HubConfiguration>().ConfigureAwait(false);
                if (hubConfig != null && await GetAccessAndRefreshTokenWithOTAAsync(hubConfig.GbConfig?.Ota, retryCount == 0).ConfigureAwait(false))
                {
                    return true;
                }

                logger.LogInformation("Ota Trial Failed... {retryCount}", retryCount);
            }

            return false;
        }

        /// <summary>
        /// A missing or empty OTA returns false before any service call and shows no dialog, even
        /// on the last attempt; any code other than None is logged and, when showError is set,
        /// shown.
        /// </summary>
        internal async Task<bool> GetAccessAndRefreshTokenWithOTAAsync(string ota, bool showError = false)
        {
            if (string.IsNullOrEmpty(ota))
            {
                return false;
            }

            logger.LogInformation("Ota received.");
            var result = await HubServicesAuthService.GetAccessTokenWithOneTimeToken(ota).ConfigureAwait(false);

            if (result == AuthenticationRegistrationErrorCodes.None)
            {
                return true;
            }

            logger.LogInformation("AuthenticationRegistrationErrorCode : {result}", result);

            if (showError)
            {
                await ErrorMessageDialogService.ShowError(result).ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// A valid token that has a catalog context needs no network call and returns true. An
        /// expired token triggers a full renewal, while a valid token with an empty catalog context
        /// only renews the user context cookie. Exceptions become false, so callers fall back to
        /// OTA.
        /// </summary>
        internal async Task<bool> TryRenewTokens()
        {
            try
            {
                if (await TokenService.IsTokenExpiredAsync().ConfigureAwait(false))
                {
                    return await RenewAccessTokenAndUcc().ConfigureAwait(false);
                }
                else if (string.IsNullOrEmpty(await TokenService.GetUserCatalogContextAsync().ConfigureAwait(false)))
                {
                    logger.LogInformation("Ucc is not available due to revoke");
                    return await HubServicesAuthService.RenewUserContextCookie().ConfigureAwait(false);
                }
                return true;
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(TryRenewTokens));
                return false;
            }
        }

        /// <summary>
        /// Renews the access token.
        /// </summary>
        internal async Task<bool> RenewAccessTokenAndUcc()
        {
            // Renew access token.
            try
            {
                // Exceptions become false, so RenewTokens treats them like a failed renewal and
                // falls through to the OTA path.
                return await HubServicesAuthService.RenewTokensAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(RenewAccessTokenAndUcc));
                return false;
            }
        }

    }
}
