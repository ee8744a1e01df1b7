/*
 * Fetches service configuration documents over HTTP, choosing for each call between the "GreenBox"
 * and "GreenBoxAuth" named clients. The public Auth variants differ from the plain ones only in
 * that client name. The string overloads of GetAllEndpoints first filter out blank or non-absolute
 * URLs, while the Uri overloads pass straight through. All four end in one private helper that
 * logs any exception and returns null. The adapter and server-info lookups read their URL from
 * IGreenBoxEndpoints and answer a missing URL with a locally made 404 instead of a request.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Apis;

/// <summary>
///     Greenbox API
/// </summary>
public class ServiceConfigurationApi : IServiceConfigurationApi
{
    public ServiceConfigurationApi(
        ILogger<ServiceConfigurationApi> logger,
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
    ///     Green Box Config
    /// </summary>
    private IGreenBoxEndpoints GreenBoxEndpoints { get; }

    /// <summary>
    ///     Gets Http Client Factory
    /// </summary>
    private IHttpClientFactory HttpClientFactory { get; }

    /// <summary>
    ///     Gets Logger, an ILogger instance
    /// </summary>
    private ILogger<ServiceConfigurationApi> Logger { get; }

    /// <summary>
    ///     GetAdapterInfoAsync
    /// </summary>
    /// <returns></returns>
    public Task<HttpResponseMessage> GetAdapterInfoAsync()
    {
        // A null or blank AdaptersUrl returns a synthetic NotFound response with no network call,
        // so callers cannot tell it from a server 404. The method is not async and has no catch,
        // so a malformed URL throws synchronously and request failures surface through the
        // returned task.
        var unauthAdaptersUrl = GreenBoxEndpoints.AdaptersUrl ?? string.Empty;
        if (string.IsNullOrWhiteSpace(unauthAdaptersUrl))
            return Task.FromResult(new HttpResponseMessage { StatusCode = HttpStatusCode.NotFound });

        var httpClient = HttpClientFactory.CreateClient("GreenBoxAuth");
        return httpClient.GetAsync(new Uri(unauthAdaptersUrl));
    }

    /// <summary>
    ///     Make the call for the given url
    /// </summary>
    /// <returns></returns>
    public async Task<HttpResponseMessage?> GetAllEndpoints(string url)
    {
        if (!string.IsNullOrWhiteSpace(url) && Uri.IsWellFormedUriString(url, UriKind.Absolute))
        {
            var httpResponse = await GetAllEndpoints(new Uri(url), "GreenBox");
            return httpResponse;
        }

        return null;
    }

    /// <summary>
    ///     Make the call for the given url
    /// </summary>
    /// <returns></returns>
#pragma warning disable CA1054 // Uris should not be strings
    public async Task<HttpResponseMessage?> GetAllEndpoints(Uri uri)
#pragma warning restore CA1054 // Uris should not be strings
    {
        var httpResponse = await GetAllEndpoints(uri, "GreenBox");
        return httpResponse;
    }

    /// <summary>
    ///     Make the call for the given url
    /// </summary>
    /// <returns></returns>
    public async Task<HttpResponseMessage?> GetAllEndpointsAuth(string url)
    {
        if (!string.IsNullOrWhiteSpace(url) && Uri.IsWellFormedUriString(url, UriKind.Absolute))
        {
            var httpResponse = await GetAllEndpoints(new Uri(url), "GreenBoxAuth");
            return httpResponse;
        }

        return null;
    }

    /// <summary>
    ///     Make the call for the given url
    /// </summary>
    /// <returns></returns>
#pragma warning disable CA1054 // Uris should not be strings
    public async Task<HttpResponseMessage?> GetAllEndpointsAuth(Uri uri)
#pragma warning restore CA1054 // Uris should not be strings
    {
        var httpResponse = await GetAllEndpoints(uri, "GreenBoxAuth");
        return httpResponse;
    }

    /// <summary>
    /// delegatingHandlerFlag is the named-client key handed to CreateClient, so it selects which
    /// client configuration serves the request.
    /// </summary>
    private async Task<HttpResponseMessage?> GetAllEndpoints(Uri uri, string delegatingHandlerFlag)
    {
        try
        {
            var httpClient = HttpClientFactory.CreateClient(delegatingHandlerFlag);
            var httpResponse = await httpClient.GetAsync(uri);
            return httpResponse;
        }
        catch (Exception e)
        {
            // Every thrown failure, such as a connection error or timeout, is logged and turned
            // into null; an HTTP error status is returned as a response instead.
            Logger.LogCritical(e, "Exception");
        }

        return null;
    }

    /// <summary>
    ///     Gets api.cloud/awserver
    /// </summary>
    /// <returns></returns>
    public async Task<HttpResponseMessage?> GetAwServerInfoAsync()
    {
        // The try covers both the synchronous part of the private overload, such as new Uri
        // rejecting the URL, and the awaited request, so either failure yields null.
        try
        {
            var httpResponseMessage = await GetAwServerInfoAsync("GreenBox");
            return httpResponseMessage;
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
        }

        return null;
    }

    /// <summary>
    ///     Gets api.cloud/awserver
    /// </summary>
    /// <returns></returns>
    public async Task<HttpResponseMessage?> GetAwServerAuthInfoAsync()
    {
        try
        {
            var httpResponseMessage = await GetAwServerInfoAsync("GreenBoxAuth");
            return httpResponseMessage;
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
        }

        return null;
    }

    private Task<HttpResponseMessage> GetAwServerInfoAsync(string delegatingHandlerFlag)
    {
        // Same missing-URL rule as GetAdapterInfoAsync, but it reads AdaptersAndIdpInfoUrl and
        // takes the client name from the caller.
        var unauthAdaptersUrl = GreenBoxEndpoints.AdaptersAndIdpInfoUrl ?? string.Empty;
        if (string.IsNullOrWhiteSpace(unauthAdaptersUrl))
            return Task.FromResult(new HttpResponseMessage { StatusCode = HttpStatusCode.NotFound });

        var httpClient = HttpClientFactory.CreateClient(delegatingHandlerFlag);
        return httpClient.GetAsync(new Uri(unauthAdaptersUrl));
    }
}
