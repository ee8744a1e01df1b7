using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Apis
{
    /// <summary>
    /// API implementation for checking AppVolumes availability
    /// </summary>
    public class AppVolumesApi : IAppVolumesApi
    {
        /// <summary>
        /// Local loopback endpoint of the app delivery agent, so this check never leaves the
        /// machine.
        /// </summary>
        private const string AppVolumesEndpoint = "https://127.0.0.1:54312/appvolumes/install-info";

        /// <summary>
        /// Logger instance
        /// </summary>
        private ILogger<AppVolumesApi> Logger { get; }

        /// <summary>
        /// HTTP client factory
        /// </summary>
        private IHttpClientFactory HttpClientFactory { get; }

        /// <summary>
        /// Initializes a new instance of the AppVolumesApi class
        /// </summary>
        /// <param name="logger">The logger instance</param>
        /// <param name="httpClientFactory">The HTTP client factory</param>
        /// <exception cref="ArgumentNullException">Thrown when any parameter is null</exception>
        public AppVolumesApi(ILogger<AppVolumesApi> logger, IHttpClientFactory httpClientFactory)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
            HttpClientFactory = httpClientFactory;
        }

        /// <summary>
        /// Checks if AppVolumes is available by making a GET request to the specified endpoint
        /// </summary>
        /// <returns>True if AppVolumes responds successfully, false otherwise</returns>
        public async Task<bool> CheckAppVolumesAvailabilityAsync()
        {
            try
            {
                Logger.LogInformation("Checking AppVolumes availability at {Endpoint}", AppVolumesEndpoint);

                var httpClient = HttpClientFactory.CreateClient();
                // A short timeout keeps an absent agent from stalling the caller; a timeout lands
                // in the catch and reads as unavailable.
                httpClient.Timeout = TimeSpan.FromMilliseconds(2500);
                var response = await httpClient.GetAsync(AppVolumesEndpoint).ConfigureAwait(false);

                var isAvailable = response.IsSuccessStatusCode;
                Logger.LogInformation("AppVolumes availability check result: {IsAvailable}", isAvailable);

                return isAvailable;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Unexpected error while checking AppVolumes availability.");
                return false;
            }
        }
    }
}
