/*
 * Fetches the user's entitlements from the V3 endpoint and sends app approval requests, both
 * through the "GreenBoxAuth" named HTTP client. GetEntitlementAsyncV3 builds the request URL with
 * AttachQueryParams and hands it to GetAsync. On a success status GetAsync deserializes the body
 * into an EntitlementRootobject. On any other status it logs, and unless the server answered 429
 * Too Many Requests, it sends a server-error event and a localized info-bar message through the
 * messenger. CreateAppApprovalRequestAsync posts a JSON justification body to a per-app URL and
 * returns the response only when its status is a success.
 */
namespace EvviNo.IntelligentHub.App.Logic.Apis
{
    using Microsoft.Extensions.Logging;
    using Microsoft.Toolkit.Mvvm.Messaging;
    using Newtonsoft.Json;
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using EvviNo.Hub.Sdk.Validation;
    using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
    using EvviNo.IntelligentHub.Modules.Infra.Contract;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

    public class EntitlementApi : IEntitlementApi
    {
        /// <summary>
        /// Sent as the Accept header on both the entitlement GET and the approval POST.
        /// </summary>
        public const string JsonContentType = "application/hal+json";
        /// <summary>
        /// Query-string key for the AV flag; AttachQueryParams adds it only when the flag is true,
        /// so false leaves the key out instead of sending False.
        /// </summary>
        private const string IncludeAVEntitlements = "includeAVEntitlements";

        public EntitlementApi(
            ILogger<EntitlementApi> logger,
            IGreenBoxEndpoints gbEndpoints,
            IHttpClientFactory httpClientFactory,
            IMessenger messenger,
            IResourceLoader resourceLoader)
        {
            // Each dependency goes through Validator.ValidateObject before it is stored in a
            // get-only property that nothing reassigns after construction.
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            Validator.ValidateObject(gbEndpoints, nameof(gbEndpoints));
            GreenBoxEndpoints = gbEndpoints;

            Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
            HttpClientFactory = httpClientFactory;

            Validator.ValidateObject(messenger, nameof(messenger));
            Messenger = messenger;

            Validator.ValidateObject(resourceLoader, nameof(resourceLoader));
            this.resourceLoader = resourceLoader;
        }

        public ILogger<EntitlementApi> Logger { get; }

        internal IHttpClientFactory HttpClientFactory { get; }

        private IGreenBoxEndpoints GreenBoxEndpoints { get; }

        private IMessenger Messenger { get; }

        private IResourceLoader resourceLoader { get; }

        /// <summary>
        /// Make Titan V3 call to retrieve app entitlements
        /// </summary>
        /// <param name="refresh">Refreshes data instead of using cache</param>
        /// <param name="token">Cancellation token to cancel http connection</param>
        /// <param name="includeAVEntitlements">Flag to indicate to fetch AV entitlements</param>
        /// <returns>Entitlements object</returns>
        public async Task<EntitlementRootobject> GetEntitlementAsyncV3(bool refresh, CancellationToken token, bool includeAVEntitlements = false)
        {
            Logger.LogInformation("~!~ GetEntitlementAsyncV3 was called refresh is {refresh}", refresh);
            EntitlementRootobject result = null;

            // Titan entitlements are always requested, and refresh is sent as noCache. Example:
            // refresh true, AV false gives noCache=True&includeTitanEntitlements=True, because
            // bool.ToString yields "True"/"False".
            var entitlementUriBuilder = AttachQueryParams(GreenBoxEndpoints.EntitlementsUrlV3, true, refresh, includeAVEntitlements);
            // result is still null here, so this call returns null unless the GET succeeds and the
            // body deserializes.
            result = await GetAsync(result, entitlementUriBuilder.Uri.ToString(), token).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Requests admin approval for the specified application.
        /// </summary>
        /// <param name="entitlement">The <see cref="EntitlementTile"/>that describes the application requiring approval.</param>
        public async Task<HttpResponseMessage> CreateAppApprovalRequestAsync(EntitlementTile entitlement)
        {
            Validator.ValidateObject(entitlement, nameof(entitlement));

            var entitlementUrl = GreenBoxEndpoints.GenerateActivateAppUrl(entitlement.AppId) ?? string.Empty;

            using var client = HttpClientFactory.CreateClient("GreenBoxAuth");

            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", JsonContentType);
            client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");

            using var request = new HttpRequestMessage(HttpMethod.Post, entitlementUrl);

            // The body carries only the justification text, e.g. {"JustificationText":"..."},
            // since Json.NET keeps the anonymous property name as written.
            var content = JsonConvert.SerializeObject(new { JustificationText = entitlement.JustificationText });

            request.Content = new StringContent(content, Encoding.UTF8, "application/json");

            var response = await client.SendAsync(request).ConfigureAwait(false);

            // A null response and a failure status both end in a null return, so callers treat
            // null as "not requested".
            if (response is null)
            {
                Logger.LogError("Request for app approval returned a null response.");
                return null;
            }

            // Any 2xx status counts as success, and the response is returned undisposed, so the
            // caller owns it; on failure the body is read for the log and null is returned.
            if (response.IsSuccessStatusCode)
            {
                Logger.LogInformation("Request for app approval was successful. {Code} {Content}", response.StatusCode, response.Content);
                return response;
            }

            Logger.LogError("Request for app approval failed. {Code} {Content}", response.StatusCode, await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            return null;
        }

        /// <summary>
        /// result is the fallback value: it is returned unchanged when the call fails and replaced
        /// by the deserialized body on success.
        /// </summary>
        private async Task<EntitlementRootobject> GetAsync(EntitlementRootobject result, string entitlementUrl, CancellationToken token)
        {
            var client = HttpClientFactory.CreateClient("GreenBoxAuth");
            client.DefaultRequestHeaders.Add("Accept", JsonContentType);
            var response = await client.GetAsync(new Uri(entitlementUrl), token).ConfigureAwait(false);

            // A missing response or missing content yields an empty string, so the log line and
            // error path below always have a value.
            var strResult = response?.Content is null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            
            Logger.LogInformation(
                "~!~ GetEntitlementAsync just got the following : {result}",
                strResult ?? "It was null!");

            if (response is not null && response.IsSuccessStatusCode)
            {
                // For an empty body, Json.NET returns null, so a success status can still produce
                // a null result.
                result = JsonConvert.DeserializeObject<EntitlementRootobject>(strResult);
            }
            else
            {
                Logger.LogError("Entitlements - status code : {code} Response: {result}", response?.StatusCode, strResult);
                // A 429 is only logged, with no event or info bar. A null response compares
                // unequal to 429, so it raises both messages.
                if (response?.StatusCode != HttpStatusCode.TooManyRequests)
                {
                    Messenger.Send(new ServerErrorEvent("GetEntitlementsError"));
                    // The info-bar payload is a tuple of the localized message and true.
                    Messenger.Send(new InfoBarNotifyEvent((resourceLoader.GetString("ErrorLoadEntitlementsMessage"), true)));
                }
            }

            return result;
        }

        /// <summary>
        /// Attaches query params to the entitlements URL
        /// </summary>
        private UriBuilder AttachQueryParams(string requestUrl, bool includeTitanEntitlements, bool refreshCache, bool includeAVEntitlements = false)
        {
            // Any query already in requestUrl is parsed and kept; keys set below overwrite
            // same-named ones instead of duplicating them.
            var uriBuilder = new UriBuilder(requestUrl);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);

            query["noCache"] = refreshCache.ToString();
            query["includeTitanEntitlements"] = includeTitanEntitlements.ToString();

            if (includeAVEntitlements)
            {

                query[IncludeAVEntitlements] = includeAVEntitlements.ToString();
            }
            
            // The parsed collection's ToString URL-encodes the pairs back into a query string.
            uriBuilder.Query = query.ToString();

            return uriBuilder;
        }
    }
}
