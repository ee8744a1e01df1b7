/*
 * Runs an entitlement search. SearchEntitlementAsync builds the search URL from the text through
 * IGreenBoxEndpoints, and the private GetAsync fetches it with the "GreenBoxAuth" client and turns
 * a successful body into an EntitlementRootobject. A non-success status is logged together with
 * its body and yields null. Nothing here catches exceptions, so network failures, a bad URL,
 * cancellation through the token and deserialization errors all reach the caller.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.GreenBox.DataContract;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Apis;

/// <summary>
///     SearchEntitlementsApi
/// </summary>
public class SearchEntitlementsApi : ISearchEntitlementsApi
{
    /// <summary>
    ///     JsonContentType
    /// </summary>
    public const string JsonContentType = "application/hal+json";

    /// <summary>
    ///     Initializes a new instance of the <see cref="SearchEntitlementsApi" /> class.
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="httpClientFactory"></param>
    /// <param name="greenBoxEndpoints"></param>
    public SearchEntitlementsApi(
        ILogger<SearchEntitlementsApi> logger,
        IHttpClientFactory httpClientFactory,
        IGreenBoxEndpoints greenBoxEndpoints)
    {
        Validator.ValidateObject(logger, nameof(logger));
        Logger = logger;

        Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
        HttpClientFactory = httpClientFactory;

        Validator.ValidateObject(greenBoxEndpoints, nameof(greenBoxEndpoints));
        GreenBoxEndpoints = greenBoxEndpoints;
    }

    /// <summary>
    ///     Logger
    /// </summary>
    public ILogger<SearchEntitlementsApi> Logger { get; }

    /// <summary>
    ///     HttpClientFactory
    /// </summary>
    internal IHttpClientFactory HttpClientFactory { get; }

    private IGreenBoxEndpoints GreenBoxEndpoints { get; }

    /// <summary>
    ///     SearchEntitlementAsync
    /// </summary>
    /// <param name="searchText"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    public async Task<EntitlementRootobject?> SearchEntitlementAsync(string searchText, CancellationToken token)
    {
        // The search text is passed to GenerateSearchUrl unchanged; nothing here escapes or
        // validates it.
        var searchEntitlementUrl = GreenBoxEndpoints.GenerateSearchUrl(searchText);
        var result = await GetAsync(searchEntitlementUrl, token).ConfigureAwait(false);

        return result;
    }

    /// <summary>
    ///     GetAsync
    /// </summary>
    /// <param name="searchEntitlementUrl"></param>
    /// <param name="token"></param>
    /// <returns></returns>
#pragma warning disable CA1054 // Uris should not be strings
    private async Task<EntitlementRootobject?> GetAsync(string searchEntitlementUrl, CancellationToken token)
#pragma warning restore CA1054 // Uris should not be strings
    {
        EntitlementRootobject? result = null;

        var httpClient = HttpClientFactory.CreateClient("GreenBoxAuth");
        // Add validates the header value and throws on a malformed one. The client is new per
        // CreateClient call, so the header does not pile up across searches.
        httpClient.DefaultRequestHeaders.Add("Accept", JsonContentType);

        var response = await httpClient.GetAsync(new System.Uri(searchEntitlementUrl), token).ConfigureAwait(false);
        // The body is read before the status check so it can be logged on both paths. The token
        // covers only the request, not this read.
        var largeResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

        if (response.IsSuccessStatusCode)
        {
            Logger.LogInformation("~!~ SearchEntitlementAsync just got the following : {result}",
                largeResult ?? "It was null!");

            // A body that is not valid JSON for EntitlementRootobject throws here, and the
            // exception propagates to the caller.
            result = JsonConvert.DeserializeObject<EntitlementRootobject>(largeResult);
        }
        else
        {
            Logger.LogError("Entitlements - status code : {code} Response: {result}",
                response.StatusCode,
                largeResult);
        }

        return result;
    }
}
