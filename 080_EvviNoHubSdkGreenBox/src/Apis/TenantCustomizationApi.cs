/*
 * Requests the tenant customization document with the "GreenBoxAuth" client and an
 * application/hal+json Accept header, and returns the raw response unread. refreshCache is only
 * forwarded to the endpoints object, which builds the URL from it. Exceptions are logged as
 * critical and rethrown, so callers get either a response, possibly with an error status, or an
 * exception, never null.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Apis;

/// <summary>
///     Tenant Customization
/// </summary>
public class TenantCustomizationApi : ITenantCustomizationApi
{
    /// <summary>
    ///     AcceptHeader
    /// </summary>
    private const string AcceptHeader = "application/hal+json";

    public TenantCustomizationApi(ILogger<TenantCustomizationApi> logger, IHttpClientFactory httpClientFactory,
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
    ///     Green Box config
    /// </summary>
    private IGreenBoxEndpoints GreenBoxEndpoints { get; }

    /// <summary>
    ///     Gets Http Client Factory
    /// </summary>
    private IHttpClientFactory HttpClientFactory { get; }

    /// <summary>
    ///     Gets Logger, an ILogger instance
    /// </summary>
    private ILogger<TenantCustomizationApi> Logger { get; }

    /// <summary>
    ///     CallTenantCustomizationApiAsync
    /// </summary>
    /// <param name="refreshCache"></param>
    /// <returns></returns>
    public async Task<HttpResponseMessage> CallTenantCustomizationApiAsync(bool refreshCache = false)
    {
        try
        {
            var tenantCustomizationUrl = GreenBoxEndpoints.GenerateTenantCustomizationUrl(refreshCache);

            var httpClient = HttpClientFactory.CreateClient("GreenBoxAuth");
            // The header goes on a client created for this call only, so repeated calls do not
            // stack duplicate Accept values.
            httpClient.DefaultRequestHeaders.Add("Accept", AcceptHeader);

            var httpResponse = await httpClient.GetAsync(tenantCustomizationUrl);
            return httpResponse;
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
            throw;
        }
    }
}
