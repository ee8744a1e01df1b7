/*
 * Fetches this device's resource-signing configuration from the server and stores it as agent
 * settings, then uses the stored JWKS URLs to download signing keys and cache them in the
 * root-of-trust helper. FetchAndSaveJwksConfigAsync writes the "JwksUrls" and
 * "JwksCacheTtlSeconds" settings that FetchAndCacheSigningKeysAsync later reads, so keys can only
 * be found after a configuration has been saved. The configuration call goes through a retry
 * policy for transient and too-many-requests failures, while each key URL is tried once. Errors
 * are logged and end the operation instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;

namespace EvviNo.Hub.Win32Agent.Business.RootOfTrust
{
    public class JwksConfigHandler : IJwksConfigHandler
    {
        /// <summary>
        /// HTTP 422 is treated as an acceptable answer alongside success codes, and its body is
        /// parsed as a configuration.
        /// </summary>
        private const HttpStatusCode UnprocessableEntity = (HttpStatusCode)422;

        private readonly ILogger<JwksConfigHandler> logger;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IUemSecureRestClient uemSecureRestClient;
        private readonly IRestClient restClient;
        private readonly IRootOfTrustHelper rootOfTrustHelper;
        private readonly IHelper helper;
        /// <summary>
        /// Per-instance lock that makes key fetches run one at a time, so callers that wait can
        /// pick up keys cached by the call ahead of them.
        /// </summary>
        private readonly SemaphoreSlim fetchKeysSemaphore = new SemaphoreSlim(1, 1);

        public JwksConfigHandler(
            IAgentSettingBusiness agentSettingBusiness,
            IUnifiedHandler unifiedHandler,
            ILogger<JwksConfigHandler> logger,
            IUemSecureRestClient uemSecureRestClient,
            IRestClient restClient,
            IRootOfTrustHelper rootOfTrustHelper,
            IHelper helper)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.unifiedHandler = unifiedHandler;
            this.logger = logger;
            this.uemSecureRestClient = uemSecureRestClient;
            this.restClient = restClient;
            this.rootOfTrustHelper = rootOfTrustHelper;
            this.helper = helper;
        }

        public async Task FetchAndSaveJwksConfigAsync()
        {
            try
            {
                // Nothing is fetched unless both root-of-trust feature flags are on; see
                // RootOfTrustHelper.IsRootOfTrustEnabledAsync.
                if (!await rootOfTrustHelper.IsRootOfTrustEnabledAsync().ConfigureAwait(false))
                {
                    logger.LogDebug("Root of Trust is not enabled. Skipping JWKS config fetch.");
                    return;
                }

                string deviceUuid = await unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);
                // The endpoint is built from the device UUID, so without one there is nothing to
                // request and the method returns without logging.
                if (string.IsNullOrEmpty(deviceUuid))
                {
                    return;
                }

                logger.LogDebug("Fetching JWKS Config");
                var jwksEndpoint = $"https://{helper.GetServerName()}" + $"/devicesgateway/devices/{deviceUuid}/resource-signing/configuration";

                using (var response = await HubRetryPolicy
                           .GetTransientAndTooManyRequestsRetryPolicyWrap((result, timespan, retryAttempt, context) =>
                           {
                               // Runs before each retry delay. result?.Result can be null when the
                               // attempt threw instead of returning a response, hence the
                               // null-conditional access.
                               logger.LogWarning("Fetching JWKS config failed with '{StatusCode}'. Delaying for {TotalSeconds}s, then making retry {RetryAttempt}.", result?.Result?.StatusCode, timespan.TotalSeconds, retryAttempt);
                               return Task.CompletedTask;
                           })
                           .ExecuteAsync(() => uemSecureRestClient.GetAsync(jwksEndpoint))
                           .ConfigureAwait(false))
                {
                    if (response == null)
                    {
                        logger.LogError("Fetching JWKS config failed - received null response");
                        return;
                    }

                    // Any non-success code other than 422 stops here; a 422 falls through and is
                    // deserialized like a success.
                    if (!response.IsSuccessStatusCode && response.StatusCode != UnprocessableEntity)
                    {
                        logger.LogError("Failed to fetch JWKS Config. Status code: {StatusCode}", response.StatusCode);
                        return;
                    }

                    var contentString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // An empty or "null" body deserializes to null. The property reads that follow
                    // would then throw, and the outer catch logs that exception.
                    var jwksConfig = JsonConvert.DeserializeObject<ResourceSigningDeviceConfigurationV1Model>(contentString);
                    // Enum values are joined with their default ToString, which gives member names
                    // such as "Application,Script". A missing list gives an empty string.
                    var supportedResourceTypes = string.Join(",", jwksConfig.SignedResourceTypes ?? Enumerable.Empty<ResourceSigningSignedResourceType>());
                    List<AgentSettingModel> agentSettings = new List<AgentSettingModel>
                    {
                        new AgentSettingModel
                        {
                            // bool.ToString stores "True" or "False".
                            Key = "ResourceSigningEnabled",
                            Value = jwksConfig.ResourceSigningEnabled.ToString()
                        },
                        new AgentSettingModel
                        {
                            Key = "SignedResourceTypes",
                            Value = supportedResourceTypes
                        },
                        new AgentSettingModel
                        {
                            Key = "JwksUrls",
                            Value = string.Join(",", jwksConfig.JwksUrls ?? Enumerable.Empty<string>())
                        }
                    };
                    // A null TTL is stored as "0". The key fetch reads that 0 as an expiry at the
                    // moment of caching, so such keys are never served from cache.
                    agentSettings.Add(new AgentSettingModel
                    {
                        Key = "JwksCacheTtlSeconds",
                        Value = jwksConfig.JwksCacheTtlSeconds.GetValueOrDefault().ToString()
                    });

                    // The save status is only logged, and the method returns normally whether or
                    // not the save succeeded.
                    var status = await agentSettingBusiness
                        .SaveAgentSettingAsync(agentSettings)
                        .ConfigureAwait(false);
                    logger.LogDebug("JWKS Config Status {Status}, {SigningEnabled}, {SignedResourceTypes}, {Saved}", response.StatusCode, jwksConfig.ResourceSigningEnabled, supportedResourceTypes, status);
                    return;
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Exception");
            }
        }

        public async Task<IReadOnlyList<SecurityKey>> FetchAndCacheSigningKeysAsync()
        {
            // Waits without a timeout. A caller queued behind a fetch in progress proceeds only
            // after that fetch has cached its result.
            await fetchKeysSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                // The cache is checked inside the lock, so a caller that waited here sees keys
                // just stored by the previous holder while they are still valid.
                if (rootOfTrustHelper.TryGetCachedTokens(out var cachedKeys))
                {
                    return cachedKeys;
                }

                logger.LogDebug("No cached keys found, fetching from JWKS URLs");
                IReadOnlyList<string> jwksUrls = await GetJwksUrlsAsync().ConfigureAwait(false);
                List<SecurityKey> jwksKeys = new List<SecurityKey>();
                // Each URL is handled on its own: a failed or non-success URL is skipped, and keys
                // from the other URLs are still collected.
                foreach (var url in jwksUrls)
                {
                    try
                    {
                        logger.LogDebug("Fetching JWKS from {JwksUrl}", url);
                        using (var response = await restClient.GetAsync(url).ConfigureAwait(false))
                        {
                            // Null or non-success responses are skipped without being logged.
                            if (response == null || !response.IsSuccessStatusCode)
                            {
                                continue;
                            }

                            string jwksJson = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                            // Parses the JWKS document, and GetSigningKeys turns its entries into
                            // SecurityKey objects; both steps are inside the per-URL catch.
                            JsonWebKeySet jwksSet = new JsonWebKeySet(jwksJson);

                            IList<SecurityKey> signingKeys = jwksSet.GetSigningKeys();
                            jwksKeys.AddRange(signingKeys);
                        }
                    }
                    catch (Exception exception)
                    {
                        logger.LogError(exception, "JWKS fetch or parse failed for {JwksUrl}", url);
                    }
                }

                // The TTL comes from the setting saved by FetchAndSaveJwksConfigAsync, with 0 when
                // it is absent. For example, 300 keeps the keys valid for five minutes, while 0
                // sets the expiry to now, so the next lookup misses.
                int cacheTTLSeconds = await agentSettingBusiness.GetSettingAsync("JwksCacheTtlSeconds", 0).ConfigureAwait(false);
                DateTimeOffset expiryUtcTimestamp = DateTimeOffset.UtcNow.AddSeconds(cacheTTLSeconds);
                // An empty list is cached too. The helper treats an empty cache as a miss, so the
                // next call tries every URL again.
                rootOfTrustHelper.CacheSecurityKeys(jwksKeys, expiryUtcTimestamp);
                return jwksKeys;
            }
            finally
            {
                fetchKeysSemaphore.Release();
            }
        }

        // Retrieves the JWKS URLs from settings,
        // splits and deduplicates the comma-separated values, and returns the list of URLs.
        private async Task<IReadOnlyList<string>> GetJwksUrlsAsync()
        {
            try
            {
                var jwksUrls = await agentSettingBusiness.GetSettingAsync("JwksUrls", string.Empty).ConfigureAwait(false);

                if (string.IsNullOrWhiteSpace(jwksUrls))
                {
                    logger.LogDebug("No keys are configured for JWKS URLs");
                    return Array.Empty<string>();
                }

                return jwksUrls
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(u => u.Trim())
                    .Where(u => !string.IsNullOrEmpty(u))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to retrieve JWKS URLs from settings");
                // A settings failure gives an empty list, so the caller collects no keys instead
                // of throwing.
                return Array.Empty<string>();
            }
        }
    }
}
