/*
 * Talks to the console for two jobs: a beacon check-in carrying the device's WNS channel URL, and
 * a check that a device services URL answers with success. A feature flag, read on each call,
 * chooses one of two transports for the check-in. Both methods catch and log every exception and
 * return a fallback value instead of throwing.
 */
using Microsoft.Extensions.Logging;
using System.Net.Http;
using EvviNo.Hub.Sdk.Console.Apis;
using EvviNo.Hub.Sdk.Console.DataContracts;
using EvviNo.IntelligentHub.Modules.Infra.Contract.FeatureFlag;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Provides methods to interact with the console beacon.
    /// </summary>
    public class BeaconService : IBeaconService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BeaconService"/> class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>
        /// <param name="beaconApi">Represents the beacon API.</param>
        /// <param name="appSettings">App Settings instance.</param>
        public BeaconService(
            ILogger<BeaconService> logger,
            IBeaconApi beaconApi,
            IAppSettings appSettings,
            IHubClientPlatformCommunicationOperations hubClientPlatformCommunication,
            IFeatureFlagHelper featureFlagHelper)
        {
            this.logger = logger;
            BeaconApi = beaconApi;
            AppSettings = appSettings;
            HubClientPlatformCommunication = hubClientPlatformCommunication;
            FeatureFlagHelper = featureFlagHelper;
        }

        private IAppSettings AppSettings { get; }

        private IBeaconApi BeaconApi { get; }

        private ILogger<BeaconService> logger { get; }

        private IHubClientPlatformCommunicationOperations HubClientPlatformCommunication { get; }

        private IFeatureFlagHelper FeatureFlagHelper { get; }

        /// <summary>
        /// Send an empty beacon (no gps or client information available).
        /// </summary>
        public async Task<BeaconAgentSettingPayload> SendBeaconAsync()
        {
            // The channel URL is logged before the try block, so it appears in the log even when
            // the send fails.
            logger.LogInformation("WNS: {Url}", AppSettings.WnsChannelUrl);

            try
            {
                // The flag is read on every call with false passed as the default, so toggling it
                // switches transports without a restart.
                bool isSecuredBeaconEndpointFeatureFlag = FeatureFlagHelper.GetFeatureFlag("SecuredBeaconEndpointFeatureFlag", false);
                logger.LogInformation("SecuredBeaconEndpointFeatureFlag= {SecuredBeaconEndpointFeatureFlag} ", isSecuredBeaconEndpointFeatureFlag);
                BeaconAgentSettingPayload beaconAgentSettingPayload;
                if (isSecuredBeaconEndpointFeatureFlag)
                {
                    // A null channel URL is sent as an empty string on either path, so a missing
                    // channel still produces a check-in.
                    beaconAgentSettingPayload = await HubClientPlatformCommunication.SendMessageAsync<string, BeaconAgentSettingPayload>("LORDADEX.Hub.BeaconCheckin", AppSettings.WnsChannelUrl ?? string.Empty).ConfigureAwait(false);
                }
                else
                {
                    beaconAgentSettingPayload = await BeaconApi.SendBeaconAsync(AppSettings.WnsChannelUrl ?? string.Empty, null).ConfigureAwait(false);
                }

                logger.LogInformation("BeaconCheckin event {Event} triggered. Result : {Result}", "LORDADEX.Hub.BeaconCheckin", beaconAgentSettingPayload);
                return beaconAgentSettingPayload;
            }
            catch (Exception e)
            {
                // Any exception is swallowed here and the method falls through to return null, so
                // callers must handle a null payload.
                logger.LogError(e, nameof(SendBeaconAsync));
            }

            return null;
        }

        /// <summary>
        /// Validates the given device services URL.
        /// </summary>
        public async Task<(bool, string)> ValidateDeviceServiceUrl(string deviceServiceUrl)
        {
            try
            {
                using HttpResponseMessage responseMessage = await BeaconApi.ValidateDeviceServiceUrl(deviceServiceUrl).ConfigureAwait(false);
                // A null response or a non-success status code leads to the fallback result below.
                if (responseMessage != null && responseMessage.IsSuccessStatusCode)
                {
                    // On success the second item is the authority of the request URI: the host,
                    // plus the port when it is not the scheme's default. It is null when the
                    // request or its URI is missing.
                    return (true, responseMessage.RequestMessage?.RequestUri?.Authority);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(ValidateDeviceServiceUrl));
            }

            // Failures and exceptions both return false with the URL exactly as passed in, so the
            // second item is not always an authority.
            return (false, deviceServiceUrl);
        }
    }
}
