/*
 * Searches entitlements by text and returns the parsed result. SearchEntitlementAsync builds the
 * search URL from the endpoints object, AttachQueryParams rewrites its query with the Titan and AV
 * flags, and GetAsync sends a GET with a HAL JSON Accept header and deserializes the body into an
 * EntitlementRootobject. A non-success status is logged and yields null. Network, cancellation and
 * deserialization errors are not caught here and reach the caller.
 */
namespace EvviNo.IntelligentHub.App.Logic.Apis;

using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.App.Logic.Constants;
using System.Web;

    /// <summary>
    /// Search entitlements API.
    /// </summary>
    public class SearchEntitlementsApi : ISearchEntitlementsApi
    {
        /// <summary>
        /// Json content type.
        /// </summary>
        public const string JsonContentType = ApiHeaderConstants.ApplicationHalJson;
        /// <summary>
        /// Query key for the AV flag; it is written only when the flag is true, so a false value
        /// adds nothing to the query.
        /// </summary>
        private const string IncludeAVEntitlements = "includeAVEntitlements";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchEntitlementsApi"/> class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>
        /// <param name="httpClientFactory">HttpClientFactory instance.</param>
        /// <param name="greenBoxEndpoints">GreenBoxEndpoints</param>
        public SearchEntitlementsApi(ILogger<SearchEntitlementsApi> logger, IHttpClientFactory httpClientFactory, IGreenBoxEndpoints greenBoxEndpoints)
        {
            // Each dependency is validated before it is stored; the read-only properties below are
            // set only here.
            Validator.ValidateObject(logger, "logger");
            Logger = logger;

            Validator.ValidateObject(httpClientFactory, "httpClientFactory");
            HttpClientFactory = httpClientFactory;

            Validator.ValidateObject(greenBoxEndpoints, "greenBoxEndpoints");
            GreenBoxEndpoints = greenBoxEndpoints;
        }

        /// <summary>
        /// Gets logger instance.
        /// </summary>
        public ILogger<SearchEntitlementsApi> Logger { get; }

        internal IHttpClientFactory HttpClientFactory { get; }

        private IGreenBoxEndpoints GreenBoxEndpoints { get; }

        /// <inheritdoc/>
        public async Task<EntitlementRootobject> SearchEntitlementAsync(string searchText, System.Threading.CancellationToken token, bool includeAVEntitlements = false)
        {
            // Search always asks for Titan entitlements; only the AV flag follows the caller.
            string url = GreenBoxEndpoints.GenerateSearchUrl(searchText);
            UriBuilder builder = AttachQueryParams(url, includeTitanEntitlements: true, includeAVEntitlements);
            return await GetAsync(builder.Uri.ToString(), token).ConfigureAwait(false);
        }

        private UriBuilder AttachQueryParams(string searchUrl, bool includeTitanEntitlements, bool includeAVEntitlements = false)
        {
            UriBuilder searchEntitlementUri = new UriBuilder(searchUrl);
            // The existing query is parsed first so parameters already present in the generated
            // URL survive the rewrite.
            NameValueCollection queryParams = HttpUtility.ParseQueryString(searchEntitlementUri.Query);
            // bool.ToString writes "True" or "False", so with AV off a query of ?q=mail becomes
            // ?q=mail&includeTitanEntitlements=True.
            queryParams["includeTitanEntitlements"] = includeTitanEntitlements.ToString();
            if (includeAVEntitlements)
            {
                queryParams[IncludeAVEntitlements] = includeAVEntitlements.ToString();
            }

            // Converting the parsed collection back to a string re-encodes all pairs into a single
            // query string.
            searchEntitlementUri.Query = queryParams.ToString();

            return searchEntitlementUri;
        }
        /// <summary>
        /// Gets the entitlement response.
        /// </summary>
        /// <param name="searchEntitlementUrl">URL to get entitlements.</param>
        /// <param name="token">CancellationToken.</param>
        /// <returns><see cref="EntitlementRootobject"/>.</returns>
        private async Task<EntitlementRootobject> GetAsync(string searchEntitlementUrl, System.Threading.CancellationToken token)
        {
            // Stays null unless the response succeeds, so callers must treat null as a failed
            // search.
            EntitlementRootobject entitlementData = null;

            // The Accept header goes into the client's default headers, so it applies to the GET
            // below.
            HttpClient httpClient = HttpClientFactory.CreateClient("GreenBoxAuth");
            httpClient.DefaultRequestHeaders.Add(ApiHeaderConstants.Accept, JsonContentType);
            using var response = await httpClient.GetAsync(new Uri(searchEntitlementUrl), token).ConfigureAwait(false);

            // The body is read before the status check so that the error branch can log it as
            // well.
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                this.Logger.LogInformation("~!~ SearchEntitlementAsync just got the following : {result}", content ?? "It was null!");
                // Malformed JSON throws here, and nothing in this class catches it.
                entitlementData = JsonConvert.DeserializeObject<EntitlementRootobject>(content);
            }
            else
            {
                Logger.LogError("Entitlements - status code : {code} Response: {result}", response.StatusCode, content);
            }

            return entitlementData;
        }
    }
