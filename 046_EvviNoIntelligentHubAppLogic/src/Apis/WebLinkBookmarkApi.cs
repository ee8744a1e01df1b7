/*
 * Lists, creates, updates, deletes and reorders personal web link bookmarks at the bookmark
 * endpoint, using the authenticated named client with JSON for both the Accept header and request
 * bodies. Each method creates and disposes its own client, catches and logs every exception, and
 * reports failure as null for the list call or false for the others. Add and update build the same
 * Bookmark body from a WebLinkTile. Update and delete target the bookmark URL plus an app id, and
 * reorder targets the fixed "order" sub-path.
 */
namespace EvviNo.IntelligentHub.App.Logic.Apis;

using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Constants;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.WebLinkBookmark;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

/// <summary>
/// Weblink bookmark API.
/// </summary>
public class WebLinkBookmarkApi : IWebLinkBookmarkApi
{
    /// <summary>
    /// Json content type.
    /// </summary>
    public const string JsonContentType = ApiHeaderConstants.ApplicationJson;

    #region Private properties
    /// <summary>
    /// Set once in the constructor after validation and read-only afterwards.
    /// </summary>
    private ILogger<WebLinkBookmarkApi> Logger { get; }
    private IHttpClientFactory HttpClientFactory { get; }
    private IGreenBoxEndpoints GreenBoxEndpoints { get; }
    #endregion Private properties

    /// <summary>
    /// Initializes a new instance of the <see cref="WebLinkBookmarkApi"/> class.
    /// </summary>
    /// <param name="logger">Logger instance.</param>
    /// <param name="greenBoxEndpoints">GreenBoxEndpoints</param>
    /// <param name="httpClientFactory">HttpClientFactory</param>
    public WebLinkBookmarkApi(ILogger<WebLinkBookmarkApi> logger, IGreenBoxEndpoints greenBoxEndpoints, IHttpClientFactory httpClientFactory)
    {
        Validator.ValidateObject(logger, nameof(logger));
        Logger = logger;

        Validator.ValidateObject(greenBoxEndpoints, nameof(greenBoxEndpoints));
        GreenBoxEndpoints = greenBoxEndpoints;

        Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
        HttpClientFactory = httpClientFactory;
    }

    /// <inheritdoc/>
    public async Task<WebLinkBookmark> GetWebLinkBookmarksAsync()
    {
        // Both stay null unless a successful response arrives; null is also what the method
        // returns after any caught exception.
        WebLinkBookmark webLinksData = null;
        HttpResponseMessage webLinksResponse = null;
        try
        {
            using var http = HttpClientFactory.CreateClient("GreenBoxAuth");
            http.DefaultRequestHeaders.Add(ApiHeaderConstants.Accept, JsonContentType);
            // PersonalBookmarkUrl must be absolute, because new Uri throws on a relative string;
            // that exception is caught below and the method returns null.
            webLinksResponse = await http.GetAsync(new Uri(GreenBoxEndpoints.PersonalBookmarkUrl)).ConfigureAwait(continueOnCapturedContext: false);
            if (webLinksResponse is {  IsSuccessStatusCode: true })
            {
                // The body is read only for success codes; failures are logged by status code
                // without their content.
                var content = await webLinksResponse.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                webLinksData = JsonConvert.DeserializeObject<WebLinkBookmark>(content);
            }
            else
            {
                Logger.LogError("Weblink bookmark - status code : {code}", webLinksResponse?.StatusCode);
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "GetWebLinkBookmarksAsync");
        }

        return webLinksData;
    }

    /// <inheritdoc/>
    public async Task<bool> AddWebLinkBookmarkAsync(WebLinkTile webLinkTile)
    {
        try
        {
            // The body is built inside the try, so a null tile causes a NullReferenceException
            // that is caught and turned into false.
            var webLinkBookmark = new Bookmark
            {
                Id = webLinkTile.AppId,
                Name = webLinkTile.Name,
                Link = webLinkTile.LinkUrl,
                IconAttributes = new IconAttributes
                {
                    Alphabet = webLinkTile.ThumbnailLetter,
                    BackgroundColor = webLinkTile.ThumbnailColor,
                }
            };

            using var http = HttpClientFactory.CreateClient("GreenBoxAuth");
            http.DefaultRequestHeaders.Add(ApiHeaderConstants.Accept, JsonContentType);

            var requestContent = new StringContent(JsonConvert.SerializeObject(webLinkBookmark), Encoding.UTF8, JsonContentType);
            var webLinksResponse = await http.PostAsync(new Uri(GreenBoxEndpoints.PersonalBookmarkUrl), requestContent).ConfigureAwait(continueOnCapturedContext: false);

            // Only a success status counts; the response body is not inspected.
            return webLinksResponse is {  IsSuccessStatusCode: true };
        }
        catch (Exception e)
        {
            Logger.LogError(e, "AddWebLinkBookmarkAsync");
        }

        // Reached only after an exception has been caught and logged.
        return false;
    }

    /// <inheritdoc/>
    public async Task<bool> UpdateWebLinkBookmarkAsync(WebLinkTile webLinkTile)
    {
        try
        {
            var webLinkBookmark = new Bookmark
            {
                Id = webLinkTile.AppId,
                Name = webLinkTile.Name,
                Link = webLinkTile.LinkUrl,
                IconAttributes = new IconAttributes
                {
                    Alphabet = webLinkTile.ThumbnailLetter,
                    BackgroundColor = webLinkTile.ThumbnailColor,
                }
            };

            using var http = HttpClientFactory.CreateClient("GreenBoxAuth");
            http.DefaultRequestHeaders.Add(ApiHeaderConstants.Accept, JsonContentType);

            // The tile's AppId picks the resource: a base of .../bookmarks and an AppId of 42 give
            // .../bookmarks/42, and the same id is also sent in the body.
            var weblinkEndpointUrl = $"{GreenBoxEndpoints.PersonalBookmarkUrl}/{webLinkTile.AppId}";
            var requestContent = JsonConvert.SerializeObject(value: webLinkBookmark);

            var request = new HttpRequestMessage(HttpMethod.Put, weblinkEndpointUrl);
            request.Content = new StringContent(requestContent, Encoding.UTF8, JsonContentType);

            var webLinksResponse = await http.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);

            return webLinksResponse is {  IsSuccessStatusCode: true };
        }
        catch (Exception e)
        {
            Logger.LogError(e, "UpdateWebLinkBookmarkAsync");
        }

        return false;
    }

    /// <inheritdoc/>
    public async Task<bool> DeleteWebLinkBookmarkAsync(string appId)
    {
        try
        {
            using var http = HttpClientFactory.CreateClient("GreenBoxAuth");
            http.DefaultRequestHeaders.Add(ApiHeaderConstants.Accept, JsonContentType);

            // The id becomes the last path segment, in the same way as in the update.
            var weblinkEndpointUrl = $"{GreenBoxEndpoints.PersonalBookmarkUrl}/{appId}";

            var request = new HttpRequestMessage(HttpMethod.Delete, weblinkEndpointUrl);

            var webLinksResponse = await http.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);

            return webLinksResponse is {  IsSuccessStatusCode: true };
        }
        catch (Exception e)
        {
            Logger.LogError(e, "DeleteWebLinkBookmarkAsync");
        }

        return false;
    }

    /// <inheritdoc/>
    public async Task<bool> ReorderWebLinkBookmarksAsync(List<string> weblinkIds)
    {
        try
        {
            using var http = HttpClientFactory.CreateClient("GreenBoxAuth");
            // TryAddWithoutValidation adds the header without parsing it and does not throw on a
            // malformed value, unlike the Add calls in the other methods.
            http.DefaultRequestHeaders.TryAddWithoutValidation(ApiHeaderConstants.Accept, JsonContentType);

            // Reorder uses the fixed "order" sub-path rather than an id.
            var weblinkOrderEndpointUrl = $"{GreenBoxEndpoints.PersonalBookmarkUrl}/order";
            var request = new HttpRequestMessage(HttpMethod.Put, new Uri(weblinkOrderEndpointUrl));
            // The ids are sent as a bare JSON array in the desired order, for example
            // ["a","c","b"]; an empty list sends [] and a null list sends null.
            var requestBody = JsonConvert.SerializeObject(value: weblinkIds);
            request.Content = new StringContent(requestBody, Encoding.UTF8, JsonContentType);

            var webLinksResponse = await http.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);

            return webLinksResponse is {  IsSuccessStatusCode: true };
        }
        catch (Exception e)
        {
            Logger.LogError(e, "ReorderWebLinkBookmarksAsync");
        }

        return false;
    }
}
