/*
 * Resets the signed-in user's state after a checkout completes, then reloads it from the services.
 * It sets the user catalog context to null and empties the cached user data and the LBUS domain
 * and name. Only after that does it fetch the account details and then the device status. Each
 * step is awaited in turn, so each one starts only after the previous one has finished.
 */
using Microsoft.Extensions.Logging;
using System;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers
{
    /// <summary>
    /// This handler reads nothing from the incoming message; every call runs the same reset and
    /// refresh.
    /// </summary>
    public class CheckoutCompleteHandler : IHubMessageHandler
    {
        private readonly ITokenService tokenService;
        private readonly IDeviceStatusService deviceStatusService;
        private readonly IAppSettings appSettings;
        private readonly IAccountDetailService accountDetailService;
        private readonly ILogger<CheckoutCompleteHandler> logger;

        public CheckoutCompleteHandler(ITokenService tokenService, IDeviceStatusService deviceStatusService, IAppSettings appSettings, IAccountDetailService accountDetailService, ILogger<CheckoutCompleteHandler> logger)
        {
            // Every dependency is checked before any field is assigned, so a missing service stops
            // construction at once.
            Validator.ValidateObject(tokenService, nameof(tokenService));
            Validator.ValidateObject(deviceStatusService, nameof(deviceStatusService));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(accountDetailService, nameof(accountDetailService));
            Validator.ValidateObject(logger, nameof(logger));

            this.tokenService = tokenService;
            this.deviceStatusService = deviceStatusService;
            this.appSettings = appSettings;
            this.accountDetailService = accountDetailService;
            this.logger = logger;
        }

        /// <summary>
        /// This is a handle message method used to handle HubMessage
        /// </summary>
        /// <param name="hubMessage">HubMessage object</param>
        public async void HandleMessage(HubMessage hubMessage)
        {
            // HandleMessage is async void, so the caller gets control back at the first await and
            // never sees the outcome. Any exception from these steps is caught and logged below.
            try
            {
                await tokenService.SetUserCatalogContextAsync(null).ConfigureAwait(false);
                // The cached user values are cleared before the account details are fetched again,
                // so they stay empty if that fetch throws.
                appSettings.UserData = null;
                appSettings.LBUSUserDomain = string.Empty;
                appSettings.LBUSUserName = string.Empty;
                await accountDetailService.GetAccountDetailsData().ConfigureAwait(false);
                // This call is reached only if the account details call did not throw.
                await deviceStatusService.GetDeviceStatus(false).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "HandleMessage");
            }
        }
    }
}
