using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Apis
{
    /// <summary>
    /// Standard Api implementation
    /// </summary>
    public class FeatureCustomizationApi : IFeatureCustomizationApi
    {
        /// <summary>
        /// Http client Media type
        /// </summary>
        private const string AcceptHeader = "application/vnd.evteto.catalog.customizations.feature.endUserUI+json";

        /// <summary>
        /// Dependencies are stored as given, with no null checks.
        /// </summary>
        public FeatureCustomizationApi(
            ILogger<FeatureCustomizationApi> logger,
            IHttpClientFactory httpClientFactory,
            IGreenBoxEndpoints greenBoxEndpoints,
            IAppSettings appSettings)
        {
            this.Logger = logger;
            this.HttpClientFactory = httpClientFactory;
            this.GreenBoxEndpoints = greenBoxEndpoints;
            this.AppSettings = appSettings;
        }

        /// <summary>
        /// Gets or sets GreenBoxEndpoints
        /// </summary>
        private IGreenBoxEndpoints GreenBoxEndpoints { get; }

        /// <summary>
        /// Gets or sets httpClientFactory
        /// </summary>
        private IHttpClientFactory HttpClientFactory { get; }

        /// <summary>
        /// Gets or sets logger
        /// </summary>
        private ILogger<FeatureCustomizationApi> Logger { get; }

        /// <summary>
        /// Gets app settings
        /// </summary>
        private IAppSettings AppSettings { get; }

        /// <inheritdoc/>
        public async Task<HttpResponseMessage> CallFeatureCustomizationApiAsync()
        {
            // The status code is not checked here; the caller receives every response, successful
            // or not. Exceptions from building or sending the request are logged at critical level
            // and rethrown.
            try
            {
                string url = this.GreenBoxEndpoints.FeatureCustomizationUrl;
                var httpClient = this.HttpClientFactory.CreateClient("GreenBoxAuth");

                var stdMedia = this.AppSettings.StandardMediaTypeSupported ? "*/*" : AcceptHeader;

                // Added to the client's default headers, so it applies to every request made with
                // this client instance.
                httpClient.DefaultRequestHeaders.Add("Accept", stdMedia);

                var response = await httpClient.GetAsync(url).ConfigureAwait(false);

                return response;
            }
            catch (Exception exception)
            {
                this.Logger.LogCritical(exception, "Exception");
                throw;
            }
        }
    }
}
