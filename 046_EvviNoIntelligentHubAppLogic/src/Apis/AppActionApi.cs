/*
 * Sends app actions such as install, uninstall, favorite and rating toggles, desktop reset and
 * access activation to caller-supplied URLs, and also reorders favorites, fetches a one-time
 * token, virtual app launch URLs and package contents. Each request uses a "GreenBoxAuth" client
 * from the factory. Most actions go through ExecuteAppActionAsync, which defaults to POST, sets
 * Accept and returns a (status, response) pair whose response is non-null only on a success
 * status. Failures are mostly caught and logged, ending in null, false or an empty string. Install
 * and uninstall failures also send an InfoBarNotifyEvent with a localized text.
 * FetchThinappsInPackageAsync has no catch, so its exceptions reach the caller.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;

using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// Handles Vidm Entitlements queries.
/// </summary>
public class AppActionApi : IAppActionApi
{
    /// <summary>
    /// To update reordering based on the type of media type supported.
    /// </summary>
    private const string ContentTypeRequestHeader = "application/vnd.evteto.catalog.bookmarks.reorder+json";

    private readonly ILogger logger;
    private readonly IHttpClientFactory httpClientFactory;
    private readonly IGreenBoxEndpoints greenBoxEndpoints;
    private readonly IAppSettings appSettings;

    /// <summary>
    /// Supplies the localized error texts that InstallAppAsync and UninstallAppAsync put into info
    /// bar events.
    /// </summary>
    private IResourceLoader resourceLoader { get; }

    /// <summary>
    /// Carries the InfoBarNotifyEvent messages sent when install or uninstall fails.
    /// </summary>
    private IMessenger messenger { get; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="logger">The injected logger.</param>
    /// <param name="httpClientFactory">The injected http client factory.</param>
    /// <param name="greenBoxEndpoints">To fetch the endpoints which are build by GreenBox.</param>
    /// <param name="messenger">The injected notifications messenger.</param>
    /// <param name="resourceLoader">The injected resources.</param>
    /// <param name="appSettings">The injected app settings.</param>
    public AppActionApi(ILogger<AppActionApi> logger, IHttpClientFactory httpClientFactory, IGreenBoxEndpoints greenBoxEndpoints, IMessenger messenger, IResourceLoader resourceLoader, IAppSettings appSettings)
    {
        this.logger = logger;
        this.httpClientFactory = httpClientFactory;
        this.greenBoxEndpoints = greenBoxEndpoints;
        this.messenger = messenger;
        this.resourceLoader = resourceLoader;
        this.appSettings = appSettings;
    }

    /// <inheritdoc/>
    public async Task<ActivateEntitlementResponse> InstallAppAsync(string installUrl)
    {
        // An exception while reading or deserializing the body is only logged. It shows no info
        // bar and still ends in null.
        try
        {
            (bool status, HttpResponseMessage response) = await this.ExecuteAppActionAsync(installUrl, acceptRequestHeader: "application/hal+json").ConfigureAwait(false);
            // ExecuteAppActionAsync returns a null response whenever status is false, so the else
            // branch covers any non-success status and any caught request error.
            if (status && (response != null) && response.IsSuccessStatusCode && (response.Content != null))
            {
                return JsonConvert.DeserializeObject<ActivateEntitlementResponse>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
            else
            {
                this.messenger.Send(new InfoBarNotifyEvent((this.resourceLoader.GetString("ErrorInstallAppMessage/Text"), true)));
            }
        }
        catch (Exception exception)
        {
            this.logger.LogError(exception, nameof(this.InstallAppAsync));
        }

        return null;
    }

    /// <inheritdoc/>
    public async Task<bool> UninstallAppAsync(string uninstallUrl)
    {
        (bool status, HttpResponseMessage response) = await this.ExecuteAppActionAsync(uninstallUrl, acceptRequestHeader: "application/json").ConfigureAwait(false);
        // No try here: ExecuteAppActionAsync already catches request errors and reports them as
        // status false, which also triggers the info bar.
        if (!status || (response == null) || !response.IsSuccessStatusCode)
        {
            this.messenger.Send(new InfoBarNotifyEvent((this.resourceLoader.GetString("ErrorUnInstallAppMessage/Text"), true)));
        }

        // True only when the request returned a success status; the response itself is not read.
        return status;
    }

    /// <inheritdoc/>
    public async Task<bool> ToggleFavoriteAsync(string favoriteUrl)
    {
        (bool status, _) = await this.ExecuteAppActionAsync(favoriteUrl, acceptRequestHeader: "application/hal+json").ConfigureAwait(false);
        // Only the status is used, and the response body is ignored.
        return status;
    }

    /// <inheritdoc/>
    public async Task<bool> ResetHorizonDesktopAsync(string resetDesktopUrl)
    {
        (bool status, _) = await this.ExecuteAppActionAsync(resetDesktopUrl, acceptRequestHeader: "application/hal+json").ConfigureAwait(false);
        return status;
    }

    /// <inheritdoc/>
    public async Task<bool> ToggleAppRatingsAsync(string appRatingsUrl)
    {
        (bool status, _) = await this.ExecuteAppActionAsync(appRatingsUrl, httpMethod: HttpMethod.Put, acceptRequestHeader: "application/hal+json").ConfigureAwait(false);
        // PUT, unlike the other actions, which fall back to POST.
        return status;
    }

    /// <inheritdoc/>
    public async Task<bool> ReorderFavoriteEntitlementsApiAsync(List<string> appIds)
    {
        try
        {
            // The client is disposed when the method leaves, after the response has been awaited.
            using var client = this.httpClientFactory.CreateClient("GreenBoxAuth");
            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", "application/hal+json");

            // With StandardMediaTypeSupported true the body is sent as "application/json";
            // otherwise it is sent as the vendor reorder media type in ContentTypeRequestHeader.
            string contentTypeRequestHeader = this.appSettings.StandardMediaTypeSupported ? "application/json" : ContentTypeRequestHeader;

            client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", contentTypeRequestHeader);

            // PATCH is built from its name. The body is the id list as a JSON array, e.g.
            // ["a1","b2"], labeled with the media type chosen above.
            using var httpRequestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), new Uri(this.greenBoxEndpoints.FavoritesReorderUrl))
            {
                Content = new StringContent(JsonConvert.SerializeObject(appIds), Encoding.UTF8, contentTypeRequestHeader),
            };

            var response = await client.SendAsync(httpRequestMessage).ConfigureAwait(false);

            // Only a success status gives true. A non-success status returns false without being
            // logged.
            if (response != null && response.IsSuccessStatusCode)
            {
                return true;
            }
        }
        catch (Exception exception)
        {
            this.logger.LogError(exception, nameof(this.ReorderFavoriteEntitlementsApiAsync));
        }

        return false;
    }

    /// <inheritdoc/>
    public async Task<string> GetOtaTokenAsync(string appLaunchUrl, CancellationToken token)
    {
        // The empty string is the failure result, returned on any non-success status or exception.
        string otaToken = string.Empty;

        try
        {
            var client = this.httpClientFactory.CreateClient("GreenBoxAuth");
            client.DefaultRequestHeaders.Add("Accept", "application/hal+json");

            // The launch URL is escaped, so any '&' or '#' in it stays part of the url value.
            string otaUrl = this.greenBoxEndpoints.OtaUrl + "?url=" + Uri.EscapeDataString(appLaunchUrl);

            // The cancellation token applies only to this GET. A cancellation is caught below and
            // ends in an empty string.
            var response = await client.GetAsync(new Uri(otaUrl), token).ConfigureAwait(false);

            // The body is read before the status check so it can be logged on failure too.
            string result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                this.logger.LogInformation("~!~ OtaServiceApi just got a token");

                // The body must be a JSON object of string values. For {"ota":"x1"} the result is
                // "x1". A body without "ota" throws KeyNotFoundException, which is caught, leaving
                // the empty string.
                Dictionary<string, string> jsonResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                otaToken = jsonResult["ota"];
            }
            else
            {
                this.logger.LogError("OtaServiceApi  - status code : {Code} Response: {OtaToken}", response.StatusCode, result);
            }
        }
        catch (Exception exception)
        {
            this.logger.LogError(exception, nameof(this.GetOtaTokenAsync));
        }

        return otaToken;
    }

    /// <inheritdoc/>
    public async Task<ActivateEntitlementResponse> ActivateAccessAppAsync(string activateUrl)
    {
        try
        {
            (bool status, HttpResponseMessage response) = await this.ExecuteAppActionAsync(activateUrl, acceptRequestHeader: "application/hal+json").ConfigureAwait(false);
            // Unlike InstallAppAsync, a failure here sends no info bar and simply yields null.
            if (status && response?.Content != null)
            {
                return JsonConvert.DeserializeObject<ActivateEntitlementResponse>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }
        catch (Exception exception)
        {
            this.logger.LogError(exception, nameof(this.InstallAppAsync));
        }

        return null;
    }

    /// <summary>
    /// Invokes private api.
    /// </summary>
    /// <param name="url">The api url.</param>
    /// <param name="httpMethod">http method like POST, GET etc.</param>
    /// <param name="acceptRequestHeader">Content type of request header.</param>
    /// <returns>A task containing ValueTuple with status and http response message.</returns>
    private async Task<(bool Status, HttpResponseMessage Response)> ExecuteAppActionAsync(string url, HttpMethod httpMethod = null, string acceptRequestHeader = "application/hal+json")
    {
        // A null method means POST. Only ToggleAppRatingsAsync passes PUT.
        httpMethod ??= HttpMethod.Post;

        try
        {
            // SendAsync without a completion option buffers the body, so callers can still read
            // response.Content after this client is disposed.
            using var client = this.httpClientFactory.CreateClient("GreenBoxAuth");
            client.DefaultRequestHeaders.TryAddWithoutValidation("Accept", acceptRequestHeader);

            var request = new HttpRequestMessage(httpMethod, new Uri(url));

            var response = await client.SendAsync(request).ConfigureAwait(false);
            // Only a success status hands the response back. Anything else is logged with URL and
            // status code and falls through to (false, null).
            if (response.IsSuccessStatusCode)
            {
                return new(true, response);
            }

            this.logger.LogError("{Url}: {StatusCode}", url, response.StatusCode);
        }
        catch (Exception exception)
        {
            this.logger.LogError(exception, nameof(this.ExecuteAppActionAsync));
        }

        return new(false, null);
    }

    /// <inheritdoc/>
    public async Task<VirtualAppApiResponse> GetVirtualAppLaunchUrlsAsync(string launchUrl, string password = "")
    {
        try
        {
            // With an empty password the body serializes as {}, and otherwise as
            // {"userPassword":"..."}.
            var jsonQueryValues = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(password))
            {
                jsonQueryValues.Add("userPassword", password);
            }

            using var client = this.httpClientFactory.CreateClient("GreenBoxAuth");
            client.DefaultRequestHeaders.Add("Accept", "application/hal+json");

            using var query = new StringContent(JsonConvert.SerializeObject(jsonQueryValues), Encoding.UTF8, "application/hal+json");
            using var response = await client.PutAsync(launchUrl, query).ConfigureAwait(false);
            // The status code is not checked, so an error body is deserialized too. A missing body
            // becomes an empty string, which deserializes to null.
            var result = response?.Content != null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : string.Empty;

            return JsonConvert.DeserializeObject<VirtualAppApiResponse>(result);
        }
        catch (Exception exception)
        {
            this.logger.LogError(exception, nameof(this.GetVirtualAppLaunchUrlsAsync));
        }

        return null;
    }

    /// <inheritdoc/>
    public async Task<EntitlementRootobject> FetchThinappsInPackageAsync(string thinappPackageUrl)
    {
        EntitlementRootobject searchRequestResponse = null;
        // Created outside the try so the finally block can dispose it on every path.
        var client = this.httpClientFactory.CreateClient("GreenBoxAuth");

        // There is no catch: network, status and deserialization exceptions propagate to the
        // caller once the client is disposed.
        try
        {
            client.DefaultRequestHeaders.Add("Accept", "application/hal+json");

            HttpResponseMessage response = await client.GetAsync(thinappPackageUrl).ConfigureAwait(false);

            string result = response?.Content != null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : string.Empty;

            // Only a success status is deserialized. Otherwise the null initial value is returned
            // after logging.
            if (response.IsSuccessStatusCode)
            {
                this.logger.LogInformation("~!~ SearchEntitlementAsync just got the following : {Result}", result ?? "It was null!");

                searchRequestResponse = JsonConvert.DeserializeObject<EntitlementRootobject>(result);
            }
            else
            {
                this.logger.LogError("thinappps - status code : {Code} Response: {Result}", response.StatusCode, result);
            }

            return searchRequestResponse;
        }
        finally
        {
            client?.Dispose();
        }
    }
}
