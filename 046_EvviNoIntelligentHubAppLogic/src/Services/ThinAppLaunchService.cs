using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// The thin client package launch service.
    /// </summary>
    public class ThinAppLaunchService : ILaunchService
    {
        private readonly ILogger<ThinAppLaunchService> logger;
        private readonly IAppActionApi appActionApi;
        private readonly IEntitlementService entitlementService;
        private readonly IAppDetailsService appDetailsService;
        private readonly ILauncherService launcherService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThinAppLaunchService"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="appActionApi">The app action rest api.</param>
        /// <param name="entitlementService">The entitlement service.</param>
        /// <param name="appDetailsService">The app details service.</param>
        /// <param name="launcherService">The launcher service.</param>
        public ThinAppLaunchService(
            ILogger<ThinAppLaunchService> logger,
            IAppActionApi appActionApi,
            IEntitlementService entitlementService,
            IAppDetailsService appDetailsService,
            ILauncherService launcherService)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(appActionApi, nameof(appActionApi));
            Validator.ValidateObject(entitlementService, nameof(entitlementService));
            Validator.ValidateObject(appDetailsService, nameof(appDetailsService));
            Validator.ValidateObject(launcherService, nameof(launcherService));

            this.logger = logger;
            this.appActionApi = appActionApi;
            this.entitlementService = entitlementService;
            this.appDetailsService = appDetailsService;
            this.launcherService = launcherService;
        }

        /// <summary>
        /// Launches an entitlement asynchronously.
        /// </summary>
        /// <param name="appId">The unique app id of the Entitlement which must be launched.</param>
        /// <returns>Returns a <see cref="Task"/> which represents an asynchronous operation.</returns>
        public async Task LaunchEntitlementAsync(string appId)
        {
            // The entitlement is tried first; app details are consulted only when no entitlement
            // exists for this id.
            var entitlement = await this.entitlementService.GetEntitlementAsync(appId).ConfigureAwait(false);
            if (entitlement != null)
            {
                await this.LaunchAsync(entitlement.LaunchUrl).ConfigureAwait(false);
            }
            else
            {
                var appDetails = await this.appDetailsService.GetAppDetailsAsync(appId).ConfigureAwait(false);
                // When neither source knows the id, the call returns without launching or
                // reporting anything.
                if (appDetails != null)
                {
                    await this.LaunchAsync(appDetails.LaunchUrl).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Builds the final address as ConfigPath + "?ota=" + token + ConsolidatedUrl, so
        /// ConsolidatedUrl is appended after the token query parameter as returned by SplitUrl.
        /// </summary>
        private async Task LaunchAsync(string launchUrl)
        {
            var splitUrls = launchUrl.SplitUrl();
            // When the launch address yields no config path, nothing is launched and nothing is
            // logged; the call simply completes.
            if (!string.IsNullOrEmpty(splitUrls.ConfigPath))
            {
                // The one-time token is requested for the config path only, not for the full
                // launch address.
                var otaToken = await this.appActionApi.GetOtaTokenAsync(splitUrls.ConfigPath, CancellationToken.None).ConfigureAwait(false);
                var finalLaunchUrl = splitUrls.ConfigPath + "?ota=" + otaToken + splitUrls.ConsolidatedUrl;
                // Logs the address as given, not the final one, so the one-time token never
                // reaches the log.
                this.logger.LogInformation("{launchUrl}", launchUrl);
                // new Uri throws UriFormatException if the assembled string is not an absolute
                // address.
                await this.launcherService.LaunchUriAsync(new Uri(finalLaunchUrl)).ConfigureAwait(false);
            }
        }
    }
}
