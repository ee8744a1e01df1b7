/*
 * Fetches an offline domain-join configuration from the management server for one configuration
 * identifier. It builds the device's domain URL from device settings, obtains an access token, and
 * posts the token in the request body under a retry policy for transient and too-many-requests
 * failures. The outcome is returned as a Result: Ok with the deserialized configuration, or Fail
 * with an empty DomainJoinConfig for any error status or exception. Callers must check the Result
 * status rather than the configuration's contents.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using EvviNo.Hub.DeviceManagementResources.OfflineDomainJoin.Entities;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common;
using Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Polly;
using VELVEREN.Win32.Unified.Rest;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using Core.Provider;
using Core.Model;
using System.Net.Http;

namespace EvviNo.Hub.DeviceManagementResources.OfflineDomainJoin
{
    /// <summary>
    /// DomainJoinConfigRequest
    /// </summary>
    public class OfflineDomainJoinConfigRequest : IOfflineDomainJoinConfigRequest
    {
        /// <summary>
        /// The client used for the POST to the domain configuration endpoint.
        /// </summary>
        private readonly IUemSecureRestClient restClient;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly ILogger<OfflineDomainJoinConfigRequest> logger;
        /// <summary>
        /// Supplies the token placed in the request body.
        /// </summary>
        private readonly IAccessTokenProvider accessTokenProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineDomainJoinConfigRequest"/> class.
        /// </summary>
        /// <param name="restClient">restClient</param>
        /// <param name="deviceSettingsProvider">deviceSettingsProvider</param>
        /// <param name="logger">Logger</param>
        /// <param name="accessTokenProvider">Access Token Provider</param>
        public OfflineDomainJoinConfigRequest(IUemSecureRestClient restClient, IDeviceSettingsProvider deviceSettingsProvider, ILogger<OfflineDomainJoinConfigRequest> logger, IAccessTokenProvider accessTokenProvider)
        {
            this.restClient = restClient;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.logger = logger;
            this.accessTokenProvider = accessTokenProvider;
        }

        /// <summary>
        /// Make a server call to retreive domain join configurations
        /// </summary>
        /// <param name="domainConfigIdentifier">Config Identifier</param>
        /// <returns>Domain Join Configurations</returns>
        public async Task<Result<DomainJoinConfig>> RequestDomainJoinConfig(Guid domainConfigIdentifier)
        {
            // Only device details are requested here; the host name and device ID are all the URL
            // needs.
            var deviceSettings = await this.deviceSettingsProvider
                .ProvideDeviceSettingsWithOnlyDeviceDetailsAsync()
                .ConfigureAwait(false);
            string url = "https://" + deviceSettings.HostName +
               string.Format("/devicesgateway/devices/{0}/domains/{1}",
               deviceSettings.DeviceId, domainConfigIdentifier);

            // Both this call and the settings call run before the try block, so their exceptions
            // reach the caller instead of becoming a failed Result.
            var accessToken = await accessTokenProvider.GetTokenAsync().ConfigureAwait(false);

            try
            {
                // A null token result leaves AccessToken null, and the request is still sent.
                var request = new DomainJoinRequestModel {AccessToken = accessToken?.Token};

                // The callback only logs each retry's status, URL, delay in seconds and attempt
                // number; it does not change the retry behavior.
                var policy = HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap((result, timespan, retryAttempt, context) =>
                {
                    this.logger.LogWarning("Request domain join configuration:{domainConfigIdentifier} call failed with '{StatusCode}' for url '{url}'.Delaying for {TotalSeconds}s, then making retry {retryAttempt}.",domainConfigIdentifier,result?.Result?.StatusCode, url, timespan.TotalSeconds, retryAttempt);
                    return Task.CompletedTask;
                });

                HttpResponseMessage response = await policy.ExecuteAsync(
                    () => this.restClient.PostAsJsonAsync(url, request)).ConfigureAwait(false);

                // Any status outside the 2xx range returns a failed Result at once, without
                // reading the body as configuration.
                if (!response.IsSuccessStatusCode)
                {
                    this.logger.LogDebug("Domain join config request failure Status Code:{StatusCode} Reason:{StatusReason}", response.StatusCode, response.ReasonPhrase);
                    return Result.Fail<DomainJoinConfig>(new DomainJoinConfig());
                }

                // A success status whose body cannot be deserialized throws here and is turned
                // into a failed Result by the catch below.
                var result = await response.ReadAsJsonAsync<DomainJoinConfig>();
                this.logger.LogDebug("Successfully retreived domain join config:{DomainConfigIdentifier}", domainConfigIdentifier);
                return Result.Ok<DomainJoinConfig>(result);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception occurred while requesting domain join config:{DomainConfigIdentifier}", domainConfigIdentifier);
            }

            // Reached only after an exception; it returns the same failed Result with an empty
            // configuration as the error-status path.
            return Result.Fail<DomainJoinConfig>(new DomainJoinConfig());
        }
    }
}
