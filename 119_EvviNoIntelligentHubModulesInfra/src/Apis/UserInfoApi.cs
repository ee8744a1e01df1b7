using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Apis
{
    /// <summary>
    /// User Info Apis.
    /// </summary>
    public class UserInfoApi : IUserInfoApi
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserInfoApi"/> class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>
        /// <param name="endpoints">Endpoints instance.</param>
        /// <param name="httpClientFactory">Http client factory.</param>
        public UserInfoApi(ILogger<UserInfoApi> logger, IGreenBoxEndpoints endpoints, IHttpClientFactory httpClientFactory)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            Validator.ValidateObject(endpoints, nameof(endpoints));
            GreenBoxEndpoints = endpoints;

            Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
            HttpClientFactory = httpClientFactory;
        }

        /// <summary>
        /// Gets the http client factory.
        /// </summary>
        public IHttpClientFactory HttpClientFactory { get; }

        // Endpoints configuration information.
        private IGreenBoxEndpoints GreenBoxEndpoints { get; }

        private ILogger<UserInfoApi> Logger { get; }

        /// <summary>
        /// Method to call user info API.
        /// </summary>
        /// <returns>Returns response message.</returns>
        public async Task<HttpResponseMessage> CallUserInfoApiAsync()
        {
            try
            {
                var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                // Add is called on the default headers of a fresh factory client, so the header is
                // not duplicated across calls.
                client.DefaultRequestHeaders.Add("Accept", "application/hal+json");
                var url = GreenBoxEndpoints.UserUrl;
                // A null or relative UserUrl throws here; unlike the configuration API this class
                // rethrows instead of returning null.
                var uri = new Uri(url);
                return await client.GetAsync(uri);
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
                // Rethrown after logging, so callers get exceptions rather than a null response.
                throw;
            }
        }
    }
}
