/*
 * Fetches tenant customization through the authenticated named client with a HAL JSON Accept
 * header and returns the raw HTTP response, whatever its status code. Any exception from URL
 * generation or from the request is logged as critical and then rethrown.
 */
namespace EvviNo.IntelligentHub.App.Logic.Apis;

using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.App.Logic.Constants;

/// <summary>
/// Tenant Customization API.
/// </summary>
public class TenantCustomizationApi : ITenantCustomizationApi
{
    const string AcceptHeader = ApiHeaderConstants.ApplicationHalJson;

    /// <summary>
    /// Initializes a new instance of the <see cref="TenantCustomizationApi"/> class.
    /// </summary>
    /// <param name="logger">Logger instance.</param>
    /// <param name="httpClientFactory">HttpClientFactory instance.</param>
    /// <param name="greenBoxEndpoints">GreenBoxEndpoints</param>
    public TenantCustomizationApi(ILogger<TenantCustomizationApi> logger, IHttpClientFactory httpClientFactory, IGreenBoxEndpoints greenBoxEndpoints)
    {
        Validator.ValidateObject(logger, nameof(logger));
        Logger = logger;

        Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
        HttpClientFactory = httpClientFactory;

        Validator.ValidateObject(greenBoxEndpoints, nameof(greenBoxEndpoints));
        GreenBoxEndpoints = greenBoxEndpoints;
    }

    private IGreenBoxEndpoints GreenBoxEndpoints { get; }

    private IHttpClientFactory HttpClientFactory { get; }

    private ILogger<TenantCustomizationApi> Logger { get; }

    public async Task<HttpResponseMessage> CallTenantCustomizationApiAsync(bool refreshCache = false)
    {
        HttpResponseMessage tenantCustomizationResponse;
        try
        {
            // The refresh flag only shapes the generated URL; the request itself is a plain GET.
            var url = GreenBoxEndpoints.GenerateTenantCustomizationUrl(refreshCache);
            var http = HttpClientFactory.CreateClient("GreenBoxAuth");
            http.DefaultRequestHeaders.Add(ApiHeaderConstants.Accept, AcceptHeader);

            tenantCustomizationResponse = await http.GetAsync(url);
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
            // A bare throw keeps the original exception and its stack trace for the caller after
            // logging.
            throw;
        }

        // The response is not disposed here; the caller checks its status and reads its content.
        return tenantCustomizationResponse;
    }
}
