/*
 * Fetches the entitlement document from GreenBox, optionally asking the server to refresh its
 * cache first. GetEntitlementAsync and GetEntitlementAsyncV2 differ only in which endpoint URL
 * they read. Both await RefreshApi when refresh is true and then hand off to GetAsync, which sends
 * the GET on a new "GreenBoxAuth" client and deserializes the body. A failed status yields null
 * rather than an exception, so callers must check the result.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.GreenBox.DataContract;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>This class handles all calls to the Hub Services endpoint to retrieve entitlements</summary>
    public class EntitlementApi : IEntitlementApi        
    {
        /// <summary>
        /// Constructor for the Entitlements api class
        /// </summary>
        /// <param name="logger">logger</param>
        /// <param name="gbEndpoints">gbEndpoints</param>
        /// <param name="httpClientFactory">httpClientFactory</param>
        public EntitlementApi(ILogger<EntitlementApi> logger, IGreenBoxEndpoints gbEndpoints, IHttpClientFactory httpClientFactory)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;
            Validator.ValidateObject(gbEndpoints, nameof(gbEndpoints));
            GreenBoxEndpoints = gbEndpoints;
            Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
            HttpClientFactory = httpClientFactory;
        }

        public ILogger<EntitlementApi> Logger { get; }

        /// <summary>Gets the http client factory</summary>
        internal IHttpClientFactory HttpClientFactory { get; }

        private IGreenBoxEndpoints GreenBoxEndpoints { get; }

        /// <summary>Constant for the application/hal+json content type header</summary>
        public const string JsonContentType = "application/hal+json";

        /// <summary>Retrieves entitlements.</summary>
        /// <param name="refresh">Flag indicating a refresh should be performed</param>
        /// <param name="token">cancellation token</param>
        /// <returns>The device's user api results or null if API call fails</returns>
        public async Task<EntitlementRootobject> GetEntitlementAsync(bool refresh, CancellationToken token)
        {
            Logger.LogInformation("~!~ GetEntitlementAsync was called refresh is {refresh}", refresh);
            
            // The refresh call completes before the entitlements GET starts; its status code is
            // discarded, so a failed refresh still goes on to fetch entitlements.
            if (refresh)
            {
                await RefreshApi();
            }

            // Passed into GetAsync as its fallback value; it stays null unless the response
            // succeeds.
            EntitlementRootobject result = null;

            var entitlementUrl = GreenBoxEndpoints.EntitlementsUrl;

            return await GetAsync(result, entitlementUrl, token).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<EntitlementRootobject> GetEntitlementAsyncV2(bool refresh, CancellationToken token)
        {
            Logger.LogInformation("~!~ GetEntitlementAsyncV2 was called refresh is {refresh}", refresh);
            
            if (refresh)
            {
                await RefreshApi();
            }

            EntitlementRootobject result = null;

            var entitlementUrl = GreenBoxEndpoints.EntitlementsUrlV2;

            return await GetAsync(result, entitlementUrl, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Takes no cancellation token, so the token given to the public methods does not cancel a
        /// refresh.
        /// </summary>
        private async Task<HttpStatusCode> RefreshApi()
        {
            Logger.LogInformation("~!~ Refresh API has been fired.");

            var url = GreenBoxEndpoints.RefreshCacheUrl;

            var client = HttpClientFactory.CreateClient("GreenBoxAuth");
            client.DefaultRequestHeaders.Add("Accept", JsonContentType);
            var response = await client.GetAsync(url);

            return response.StatusCode;
        }

        private async Task<EntitlementRootobject> GetAsync(EntitlementRootobject result, string entitlementUrl, CancellationToken token)
        {
            var client = HttpClientFactory.CreateClient("GreenBoxAuth");
            client.DefaultRequestHeaders.Add("Accept", JsonContentType);
            var response = await client.GetAsync(new Uri(entitlementUrl), token).ConfigureAwait(false);
            // The body is read before the status is checked so it can be logged on success and
            // failure alike; a response without content gives an empty string.
            var jsonResponse = response?.Content != null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : string.Empty;

            if (response.IsSuccessStatusCode)
            {
                Logger.LogInformation("~!~ GetEntitlementAsync just got the following : {result}", jsonResponse ?? "It was null!");
                
                // Deserialization errors on a success status are not caught here and propagate to
                // the caller.
                result = JsonConvert.DeserializeObject<EntitlementRootobject>(jsonResponse);
            }
            else
            {
                // Non-success codes are logged together with the body, and the null fallback is
                // returned.
                Logger.LogError("Entitlements - status code : {code} Response: {result}", response.StatusCode, jsonResponse);
            }

            return result;
        }   
    }
}
