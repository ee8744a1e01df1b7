/*
 * Retrieves Hub landing data as HubLandingV3 from GreenBox. GetHubLandingAsync builds the request
 * URL by adding four boolean flags as query parameters through AttachQueryParams. It then sends a
 * GET with a hal+json Accept header on a "GreenBoxAuth" client and deserializes the body on
 * success. A non-success status is logged and gives null, while exceptions are logged as critical
 * and rethrown.
 */
using System;
using System.Collections.Specialized;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.GreenBox.DataContract;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;
using System.Web;


namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>This class handles the API call on GreenBox needed to obtain the Hub Landing info</summary>
    public class HubLandingApi : IHubLandingApi        
    {
        /// <summary>Constant for the application/hal+json content type header</summary>
        public const string JsonContentType = "application/hal+json";

        /// <summary>Microsoft Logger</summary>
        private ILogger<HubLandingApi> Logger { get; }

        private IHttpClientFactory HttpClientFactory { get; }
       
        private IGreenBoxEndpoints GreenBoxEndpoints { get; }

        /// <summary>Constructor for the HubLandingApi class</summary>
        /// <param name="logger">A logger instance</param>
        /// <param name="greenBoxEndpoints">greenBoxEndpoints</param>
        /// <param name="httpClientFactory">httpClientFactory</param>
        public HubLandingApi(
            ILogger<HubLandingApi> logger, 
            IGreenBoxEndpoints greenBoxEndpoints, 
            IHttpClientFactory httpClientFactory)
        {
            
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;
            Validator.ValidateObject(greenBoxEndpoints, nameof(greenBoxEndpoints));
            GreenBoxEndpoints = greenBoxEndpoints;
            Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
            HttpClientFactory = httpClientFactory;
        }

        /// <summary>Gets the hub landing.</summary>
        /// <returns>The hub landing result or null if API call fails</returns>
        public async Task<HubLandingV3> GetHubLandingAsync(CancellationToken token, bool refreshCache = false, bool includeEntitlements = false, bool includeCatalogCustomizationConfigs = false, bool webClipInstallationSupported = false)
        {
            HubLandingV3 result = null;

            try
            {
                // The client is disposed when the block ends; the response body has already been
                // read into a string by then.
                using (var client = HttpClientFactory.CreateClient("GreenBoxAuth"))
                {
                    client.DefaultRequestHeaders.Add("Accept", JsonContentType);

                    // All four flags are sent every time, including those left false, so the
                    // server always receives explicit values.
                    var uriBuilder = AttachQueryParams(GreenBoxEndpoints.HubLandingUrlV3, refreshCache, includeEntitlements, includeCatalogCustomizationConfigs, webClipInstallationSupported);

                    var response = await client.GetAsync(uriBuilder.Uri, token).ConfigureAwait(false);

                    var jsonResponse = response?.Content != null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : string.Empty;

                    // Deserialization happens only on a success status; otherwise result stays
                    // null and is returned after logging.
                    if (response != null && response.IsSuccessStatusCode)
                    {
                        Logger.LogInformation("~!~ GetHubLanding just got the following : {result}", jsonResponse ?? "It was null!");
                        result = JsonConvert.DeserializeObject<HubLandingV3>(jsonResponse);
                    }
                    else
                    {
                        Logger.LogError("HubLanding - status code : {code} Response: {result}", response?.StatusCode, jsonResponse);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception thrown while getting HubLanding details.");
                throw;
            }
            return result;
        }

        private UriBuilder AttachQueryParams(string requestUrl, bool refreshCache, bool includeEntitlement, bool includeCatalogCustomizationConfigs, bool webClipInstallationSupported)
        {
            // Any query already on the endpoint URL is parsed first, so its parameters are kept
            // alongside the four flags.
            var uriBuilder = new UriBuilder(requestUrl);
            NameValueCollection paramQuery = System.Web.HttpUtility.ParseQueryString(uriBuilder.Query);
            // Setting by key replaces a same-named parameter already in the URL. bool.ToString
            // gives "True" or "False": with refreshCache true and the rest false, on a URL whose
            // query holds a=1, the query becomes
            // a=1&refreshCache=True&includeEntitlements=False&includeCatalogCustomizationConfigs=False&webClipInstallationSupported=False.
            paramQuery["refreshCache"] = refreshCache.ToString();
            paramQuery["includeEntitlements"] = includeEntitlement.ToString();
            paramQuery["includeCatalogCustomizationConfigs"] = includeCatalogCustomizationConfigs.ToString();
            paramQuery["webClipInstallationSupported"] = webClipInstallationSupported.ToString();
            // The collection's ToString URL-encodes the pairs and joins them with '&' before they
            // replace the builder's query.
            uriBuilder.Query = paramQuery.ToString();

            return uriBuilder;
        }

    }
}
