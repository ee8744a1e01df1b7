/*
 * Fetches the hub branding document with a GET on the endpoint's HubBrandingUrl, using either the
 * "GreenBox" or the "GreenBoxAuth" named HTTP client. The raw response is handed back unread, and
 * exceptions are logged and turned into a null result.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    public class BrandingApi : IBrandingApi
    {
        public BrandingApi(ILogger<BrandingApi> logger, IHttpClientFactory httpClientFactory,
            IGreenBoxEndpoints greenBoxEndpoints)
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

        private ILogger<BrandingApi> Logger { get; }

        public async Task<HttpResponseMessage> GetBrandingAsync() => await GetBrandingAsync("GreenBox");
        public async Task<HttpResponseMessage> GetBrandingAuthAsync() => await GetBrandingAsync("GreenBoxAuth");


        /// <summary>
        /// The name picks which configured HttpClient serves the call. Non-success status codes are
        /// returned like any other response, so callers must check both for null and for the status
        /// code.
        /// </summary>
        private async Task<HttpResponseMessage> GetBrandingAsync(string delegatingHandlerFlag)
        {
            try
            {
                var url = GreenBoxEndpoints.HubBrandingUrl;
                var httpClient = HttpClientFactory.CreateClient(delegatingHandlerFlag);
                return await httpClient.GetAsync(url).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception thrown while getting branding details from VIDM.");
            }

            return null;
        }
    }
}
