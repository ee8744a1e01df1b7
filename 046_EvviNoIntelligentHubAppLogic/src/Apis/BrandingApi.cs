using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// Represent Branding API.
/// </summary>
public class BrandingApi : IBrandingApi
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BrandingApi"/> class.
    /// </summary>
    /// <param name="logger">Logger services.</param>
    /// <param name="httpClientFactory"><see cref="HttpClient"/> instance.</param>
    /// <param name="greenBoxEndpoints">To fetch the endpoints which are build by GreenBox.</param>
    public BrandingApi(
        ILogger<BrandingApi> logger,
        IHttpClientFactory httpClientFactory,
        IGreenBoxEndpoints greenBoxEndpoints)
    {
        // A missing dependency throws here rather than later inside the catch-all in
        // GetBrandingAsync.
        Validator.ValidateObject(logger, nameof(logger));
        this.Logger = logger;

        Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
        this.HttpClientFactory = httpClientFactory;

        Validator.ValidateObject(greenBoxEndpoints, nameof(greenBoxEndpoints));
        this.GreenBoxEndpoints = greenBoxEndpoints;
    }

    /// <summary>
    /// Gets the GreenBoxEndpoints.
    /// </summary>
    private IGreenBoxEndpoints GreenBoxEndpoints { get; }

    /// <summary>
    /// Gets the HttpClientFactory.
    /// </summary>
    private IHttpClientFactory HttpClientFactory { get; }

    /// <summary>
    /// Gets the logger.
    /// </summary>
    private ILogger<BrandingApi> Logger { get; }

    /// <inheritdoc/>
    public async Task<HttpResponseMessage> GetBrandingAsync()
    {
        return await this.GetBrandingAsync("GreenBox");
    }

    /// <inheritdoc/>
    public async Task<HttpResponseMessage> GetBrandingAuthAsync()
    {
        return await this.GetBrandingAsync("GreenBoxAuth");
    }

    /// <summary>
    /// The flag picks the named HttpClient registration, so it must match a configured client name
    /// such as "GreenBox" or "GreenBoxAuth".
    /// </summary>
    private async Task<HttpResponseMessage> GetBrandingAsync(string delegatingHandlerFlag)
    {
        try
        {
            string brandingUrl = this.GreenBoxEndpoints.HubBrandingUrl;
            var client = this.HttpClientFactory.CreateClient(delegatingHandlerFlag);
            // The raw response is returned without checking its status, and the caller owns it and
            // must dispose it.
            return await client.GetAsync(brandingUrl).ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            this.Logger.LogCritical(exception, $"Exception thrown while getting branding details from VIDM.");
            // Null means the request threw an exception; an HTTP error status is still returned as
            // a response.
            return null;
        }
    }
}
