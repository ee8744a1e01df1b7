/*
 * Fetches feature customization settings from the URL in FeatureCustomizationUrl with a new
 * "GreenBoxAuth" client and a vendor Accept header, and returns the raw response for the caller to
 * inspect.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>Api for feature customization</summary>
    public class FeatureCustomizationApi : IFeatureCustomizationApi
    {
        private const string AcceptHeader = "application/vnd.evteto.catalog.customizations.feature.endUserUI+json";

        /// <summary>Constructor for the feature customization api</summary>
        /// <param name="logger">logger</param>
        /// <param name="httpClientFactory">httpClientFactory</param>
        /// <param name="greenBoxEndpoints">greenBoxEndpoints</param>
        public FeatureCustomizationApi(
            ILogger<FeatureCustomizationApi> logger,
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

        private IGreenBoxEndpoints GreenBoxEndpoints { get; }

        private IHttpClientFactory HttpClientFactory { get; }

        private ILogger<FeatureCustomizationApi> Logger { get; }

        /// <summary>Calls the feature customization api</summary>
        /// <returns>The response from the device services endpoint</returns>
        public async Task<HttpResponseMessage> CallFeatureCustomizationApiAsync()
        {
            try
            {
                var customizationUrl = GreenBoxEndpoints.FeatureCustomizationUrl;
                var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.Add("Accept", AcceptHeader);
                // This call is awaited, so request failures as well as client setup errors reach
                // the catch and are logged as critical before being rethrown; a non-success status
                // is not an exception and is returned unchanged.
                var response = await client.GetAsync(customizationUrl).ConfigureAwait(false);
                return response;
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }
        }
    }
}
