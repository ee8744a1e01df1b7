/*
 * Issues the notification HTTP calls against URLs supplied by IGreenBoxEndpoints, each through a
 * named client from IHttpClientFactory, and hands the raw HttpResponseMessage back without reading
 * or checking it. The three constructor dependencies are the only shared state, and no method
 * needs another to run first. Error handling differs by method: the beacon lookup logs and
 * rethrows, while the others log and return null. For those, a null result means the request never
 * completed, whereas a non-success status still arrives as an ordinary response.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Apis;

/// <summary>
///     Notification API
/// </summary>
public class NotificationApi : INotificationApi
{
    public NotificationApi(
        ILogger<NotificationApi> logger,
        IHttpClientFactory httpClientFactory,
        IGreenBoxEndpoints greenBoxEndpoints)
    {
        // Each dependency is checked before any is stored, so if a check throws, no property has
        // been assigned yet.
        Validator.ValidateObject(logger, nameof(logger));
        Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
        Validator.ValidateObject(greenBoxEndpoints, nameof(greenBoxEndpoints));

        Logger = logger;
        HttpClientFactory = httpClientFactory;
        GreenBoxEndpoints = greenBoxEndpoints;
    }

    /// <summary>
    ///     ILogger
    /// </summary>
    private ILogger<NotificationApi> Logger { get; }

    /// <summary>
    ///     HttpClientFactory
    /// </summary>
    private IHttpClientFactory HttpClientFactory { get; }

    /// <summary>
    /// Source of every URL used here except SendWnsChannelAsync's, whose Uri the caller supplies.
    /// </summary>
    private IGreenBoxEndpoints GreenBoxEndpoints { get; }

    /// <inheritdoc />
    public async Task<HttpResponseMessage> GetDeviceNotificationBeaconApiAsync(string deviceId)
    {
        // Any failure, including an invalid URL rejected by new Uri, is logged as critical and
        // rethrown, so callers of this method see exceptions rather than a null response.
        try
        {
            var httpClient = HttpClientFactory.CreateClient("GreenBoxAuth");
            // The device id goes only into the generated URL and is not checked here.
            var urlPath = GreenBoxEndpoints.GenerateDeviceNotificationBeaconsUrl(deviceId);
            var httpResponse = await httpClient.GetAsync(new Uri(urlPath)).ConfigureAwait(false);
            return httpResponse;
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
            throw;
        }
    }

    /// <inheritdoc />
    public async Task<HttpResponseMessage?> GetUnActionedPriorityNotifications()
    {
        HttpResponseMessage? httpResponse = null;
        try
        {
            var httpClient = HttpClientFactory.CreateClient("GreenBoxAuth");
            // CreateClient returns a new HttpClient on each call, so this header applies only to
            // this request. It asks for the v2 notification media type, while the V3 method below
            // asks for plain JSON.
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept",
                "application/vnd.evteto.catalog.notifications.v2+json");

            var unactionedNotificationsUrl = GreenBoxEndpoints.UnactionedPriorityNotificationUrl;
            httpResponse = await httpClient.GetAsync(new Uri(unactionedNotificationsUrl)).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // The exception is swallowed after logging, so the method returns null, which callers
            // must treat as no response. An HTTP error status does not land here, because GetAsync
            // returns it as a normal response.
            Logger.LogCritical(e, "Exception");
        }

        return httpResponse;
    }

    /// <inheritdoc />
    public async Task<HttpResponseMessage?> GetUnActionedPriorityNotificationsV3()
    {
        HttpResponseMessage? httpResponse = null;
        try
        {
            var httpClient = HttpClientFactory.CreateClient("GreenBoxAuth");
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");

            var unactionedNotificationsUrl = GreenBoxEndpoints.UnactionedPriorityNotificationUrlV3;
            httpResponse = await httpClient.GetAsync(new Uri(unactionedNotificationsUrl)).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
        }

        return httpResponse;
    }

    /// <inheritdoc />
    public async Task<HttpResponseMessage?> HandleUserAction(string type, string url,
        Dictionary<string, string>? postParams = null)
    {
        HttpResponseMessage? httpResponse = null;
        try
        {
            var httpClient = HttpClientFactory.CreateClient("GreenBoxAuth");
            // type is used verbatim as the HTTP verb, e.g. "POST" or "DELETE". An empty verb or a
            // malformed url throws here, ends in the catch, and gives null.
            var httpRequestMessage = new HttpRequestMessage(new HttpMethod(type), new Uri(url));
            // Without postParams the request carries no body. With them, the dictionary becomes a
            // flat JSON object, e.g. {"reason":"done"}, sent as UTF-8 application/json.
            if (postParams != null)
            {
                var content = JsonConvert.SerializeObject(postParams);
                httpRequestMessage.Content = new StringContent(content, Encoding.UTF8, "application/json");
            }

            httpResponse = await httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
        }

        return httpResponse;
    }

    /// <inheritdoc />
    public async Task<HttpResponseMessage?> MarkNotificationAsRead(string notificationId, bool status,
        string? actionId = null)
    {
        HttpResponseMessage? httpResponse = null;
        try
        {
            var httpClient = HttpClientFactory.CreateClient("GreenBoxAuth");
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/hal+json");
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");

            // notificationId, status and actionId all travel in the URL built by the endpoints
            // object; the PATCH below has no body.
            var notificationsMarkAsReadUrl = GreenBoxEndpoints.GenerateMarkNotificationUrl(notificationId, status,
                actionId);
            var httpRequestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), new Uri(notificationsMarkAsReadUrl));
            httpResponse = await httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
        }

        return httpResponse;
    }

    /// <inheritdoc />
    public async Task<HttpResponseMessage?> MarkNotificationAsReadV3(string notificationId, bool status,
        string? actionId = null)
    {
        HttpResponseMessage? httpResponse = null;
        try
        {
            var httpClient = HttpClientFactory.CreateClient("GreenBoxAuth");
            // Differs from the v2 call only in the Accept value and in which URL generator is
            // used.
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/hal+json;charset=UTF-8");

            var notificationsMarkAsReadUrl = GreenBoxEndpoints.GenerateMarkNotificationUrlV3(notificationId, status,
                actionId);
            var httpRequestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), new Uri(notificationsMarkAsReadUrl));
            httpResponse = await httpClient.SendAsync(httpRequestMessage).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
        }

        return httpResponse;
    }

    /// <summary>
    ///     Send Wns Channel
    /// </summary>
    /// <param name="uri"></param>
    /// <param name="stringContent"></param>
    /// <returns></returns>
#pragma warning disable CA1054 // Uris should not be strings
    public async Task<HttpResponseMessage?> SendWnsChannelAsync(Uri uri, HttpContent stringContent)
#pragma warning restore CA1054 // Uris should not be strings
    {
        HttpResponseMessage? httpResponse = null;
        try
        {
            // Uses the "sGreenBoxAuthHeader" named client, unlike the other methods here, and
            // posts to a caller-provided Uri rather than a generated endpoint.
            var httpClient = HttpClientFactory.CreateClient("sGreenBoxAuthHeader");
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/json");
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");

            // stringContent is sent as given, so its own headers decide the body's content type.
            httpResponse = await httpClient.PostAsync(uri, stringContent);
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
        }

        return httpResponse;
    }
}
