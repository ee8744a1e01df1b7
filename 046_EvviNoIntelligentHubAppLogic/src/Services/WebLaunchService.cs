using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// The web launch service.
    /// </summary>
    public class WebLaunchService : ILaunchService
    {
        private readonly ILogger<WebLaunchService> logger;
        private readonly IAppActionApi appActionApi;
        private readonly IEntitlementService entitlementService;
        private readonly ILauncherService launcherService;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebLaunchService"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="appActionApi">The app action rest api.</param>
        /// <param name="entitlementService">The entitlement service.</param>
        /// <param name="launcherService">The launcher service.</param>
        public WebLaunchService(
            ILogger<WebLaunchService> logger,
            IAppActionApi appActionApi,
            IEntitlementService entitlementService,
            ILauncherService launcherService)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(appActionApi, nameof(appActionApi));
            Validator.ValidateObject(entitlementService, nameof(entitlementService));
            Validator.ValidateObject(launcherService, nameof(launcherService));

            this.logger = logger;
            this.appActionApi = appActionApi;
            this.entitlementService = entitlementService;
            this.launcherService = launcherService;
        }

        /// <summary>
        /// Launches an entitlement asynchronously.
        /// </summary>
        /// <param name="appId">The unique app id of the Entitlement which must be launched.</param>
        /// <returns>Returns a <see cref="Task"/> which represents an asynchronous operation.</returns>
        public async Task LaunchEntitlementAsync(string appId)
        {
            var entitlement = await this.entitlementService.GetEntitlementAsync(appId).ConfigureAwait(false);

            // A missing entitlement is only logged at warning level; callers get a completed task
            // either way.
            if (entitlement == null)
            {
                // Entitlement not found with the given APP ID
                this.logger.LogWarning("Entitlement not found for appId: {appId}", appId);
                return;
            }

            // MDM web links open their launch address as is, with no activation and no one-time
            // token.
            if (entitlement.Type == "WEB" && entitlement.SubType == "MDMWEB")
            {
                // MDM Weblink Web App.
                this.logger.LogInformation("Launching MDM Weblink: {LaunchUrl}", entitlement.LaunchUrl);
                await this.launcherService.LaunchUriAsync(new Uri(entitlement.LaunchUrl)).ConfigureAwait(false);
            }
            else
            {
                // Other web apps must be activated before launch; if activation fails, nothing is
                // launched.
                var isActivated = await this.ActivateEntitlementAsync(entitlement).ConfigureAwait(false);
                if (isActivated)
                {
                    // The token is fetched after activation because activation may replace
                    // LaunchUrl.
                    var otaToken = await this.appActionApi.GetOtaTokenAsync(entitlement.LaunchUrl, CancellationToken.None).ConfigureAwait(false);
                    // Assumes LaunchUrl has no query string of its own, since the token is added
                    // with "?".
                    var finalLaunchUrl = entitlement.LaunchUrl + "?ota=" + otaToken;
                    this.logger.LogInformation("Launching URL with OTA Token: {launchUrl}", entitlement.LaunchUrl);

                    await this.launcherService.LaunchUriAsync(new Uri(finalLaunchUrl)).ConfigureAwait(false);
                }
            }
        }

        private async Task<bool> ActivateEntitlementAsync(Storage.Contract.Models.Entitlement entitlement)
        {
            // Already activated entitlements skip the activation call.
            if (entitlement.SubType == "MDMWEB" || entitlement.InstallStatus == "ACTIVATED")
            {
                return true;
            }

            var activated = await this.appActionApi.ActivateAccessAppAsync(entitlement.InstallUrl).ConfigureAwait(false);
            if (activated != null && activated.status == "ACTIVATED")
            {
                // Update the status to Activated and the launch URL to the one returned by the activation
                entitlement.InstallStatus = "ACTIVATED";
                // The launch address returned by activation replaces the stored one, and the
                // change is persisted so later launches reuse it.
                entitlement.LaunchUrl = activated.launchUrl;

                var entitlementList = new List<Storage.Contract.Models.Entitlement>() { entitlement };
                await this.entitlementService.UpdateEntitlementsAsync(entitlementList, true).ConfigureAwait(false);
                return true;
            }

            // Both a null response and any status other than "ACTIVATED" end here.
            this.logger.LogInformation("Unable to activate app {appId}", entitlement.AppId);
            return false;
        }
    }
}
