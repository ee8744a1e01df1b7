/*
 * Fetches hub landing data in one GET through the "GreenBoxAuth" named HTTP client, passing
 * boolean options as query parameters that AttachQueryParams builds. On a success status the body
 * is logged and deserialized into HubLandingV4. Any other status is logged and leaves the result
 * null. Except for 429 Too Many Requests, that failure is also sent through the messenger as a
 * server-error event. Exceptions are logged at critical level and rethrown, so callers must handle
 * both a null result and a thrown exception.
 */
namespace EvviNo.IntelligentHub.App.Logic.Apis
{
    using Microsoft.Extensions.Logging;
    using Microsoft.Toolkit.Mvvm.Messaging;
    using Newtonsoft.Json;
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using EvviNo.Hub.Sdk.Validation;
    using EvviNo.IntelligentHub.Modules.Infra.Contract;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

    public class HubLandingApi : IHubLandingApi
    {
        /// <summary>
        /// Sent as the Accept header on the landing request.
        /// </summary>
        public const string JsonContentType = "application/hal+json";
        /// <summary>
        /// Query-string key for the AV flag, added only when that flag is true.
        /// </summary>
        private const string IncludeAVEntitlements = "includeAVEntitlements";

        private ILogger<HubLandingApi> Logger { get; }

        private IHttpClientFactory HttpClientFactory { get; }

        private IGreenBoxEndpoints GreenBoxEndpoints { get; }

        private IMessenger Messenger { get; }

        public HubLandingApi(
            ILogger<HubLandingApi> logger,
            IGreenBoxEndpoints greenBoxEndpoints,
            IHttpClientFactory httpClientFactory,
            IMessenger messenger)
        {
            // Each dependency is validated before it is stored in a get-only property that stays
            // fixed for the instance's lifetime.
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            Validator.ValidateObject(greenBoxEndpoints, nameof(greenBoxEndpoints));
            GreenBoxEndpoints = greenBoxEndpoints;

            Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
            HttpClientFactory = httpClientFactory;

            Validator.ValidateObject(messenger, nameof(messenger));
            Messenger = messenger;
        }

        public async Task<HubLandingV4> GetHubLandingAsync(
            CancellationToken token,
            bool refreshCache = false,
            bool includeEntitlements = false,
            bool includeCatalogCustomizationConfigs = false,
            bool webClipInstallationSupported = false,
            bool includeTitanEntitlements = false,
            bool includeAVEntitlements = false)
        {
            // Stays null on a failure status; it is replaced only by the deserialized body of a
            // successful response.
            HubLandingV4 result = null;

            try
            {
                // The client is disposed when the block ends, and the response body has been read
                // into a string before then.
                using (var client = HttpClientFactory.CreateClient("GreenBoxAuth"))
                {
                    client.DefaultRequestHeaders.Add("Accept", JsonContentType);

                    // Arguments map by position. Example: refreshCache true, all others false
                    // gives
                    // refreshCache=True&includeEntitlements=False&includeCatalogCustomizationConfigs=False&webClipInstallationSupported=False&includeTitanEntitlements=False,
                    // and includeAVEntitlements true would append includeAVEntitlements=True.
                    var uriBuilder = AttachQueryParams(
                        GreenBoxEndpoints.HubLandingUrlV4,
                        refreshCache,
                        includeEntitlements,
                        includeCatalogCustomizationConfigs,
                        webClipInstallationSupported,
                        includeTitanEntitlements,
                        includeAVEntitlements);

                    // Cancelling the token ends the GET with an exception, which the catch logs
                    // and rethrows.
                    var response = await client.GetAsync(uriBuilder.Uri, token).ConfigureAwait(false);

                    // The body is read before the status check, so the error log below can include
                    // the server's text.
                    var strResult = response?.Content is null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    if (response is not null && response.IsSuccessStatusCode)
                    {
                        Logger.LogInformation(
                            "~!~ GetHubLanding just got the following : {result}",
                            strResult ?? "It was null!");

                        // For an empty body, Json.NET returns null, so a success status can still
                        // return null.
                        result = JsonConvert.DeserializeObject<HubLandingV4>(strResult);
                    }
                    else
                    {
                        Logger.LogError("HubLanding - status code : {code} Response: {result}", response?.StatusCode, strResult);
                        // A 429 is only logged; a null response compares unequal to 429 and raises
                        // the server-error event.
                        if (response?.StatusCode != HttpStatusCode.TooManyRequests)
                        {
                            Messenger.Send(new ServerErrorEvent("GetHubLandingError"));
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.LogCritical(exc, "Exception thrown while getting HubLanding details.");
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }

            return result;
        }

        /// <summary>
        /// Attaches query params to the HubLanding URL
        /// </summary>
        private UriBuilder AttachQueryParams(
            string requestUrl,
            bool refreshCache,
            bool includeEntitlement,
            bool includeCatalogCustomizationConfigs,
            bool webClipInstallationSupported,
            bool includeTitanEntitlements,
            bool includeAVEntitlements = false)
        {
            var uriBuilder = new UriBuilder(requestUrl);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);

            // The cache flag is sent under refreshCache here, with its value as given, whereas the
            // entitlement request calls it noCache.
            query["refreshCache"] = refreshCache.ToString();
            query["includeEntitlements"] = includeEntitlement.ToString();
            query["includeCatalogCustomizationConfigs"] = includeCatalogCustomizationConfigs.ToString();
            query["webClipInstallationSupported"] = webClipInstallationSupported.ToString();
            query["includeTitanEntitlements"] = includeTitanEntitlements.ToString();
            
            // The five keys above are always sent; the AV key is left out entirely when false.
            if (includeAVEntitlements)
            {
                query[IncludeAVEntitlements] = includeAVEntitlements.ToString();
            }

            // The collection's ToString URL-encodes the pairs back into the query string.
            uriBuilder.Query = query.ToString();

            return uriBuilder;
        }
    }
}
