using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Apis
{
    /// <summary>
    /// Service Configuration API.
    /// </summary>
    public class ServiceConfigurationApi : IServiceConfigurationApi
    {
        #region Constructors

        /// <summary>
        /// Service Configuration api.
        /// </summary>
        /// <param name="logger"> Logger</param>
        /// <param name="httpClientFactory"> Http client factory.</param>
        /// <param name="greenBoxEndpoints"> Green box endpoints.</param>
        public ServiceConfigurationApi(ILogger<ServiceConfigurationApi> logger,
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

        #endregion Constructors

        #region Properties

        // Endpoints configuration information.
        private IGreenBoxEndpoints GreenBoxEndpoints { get; }

        // Http client factory.
        private IHttpClientFactory HttpClientFactory { get; }

        private ILogger<ServiceConfigurationApi> Logger { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets adapter details asynchronously.
        /// </summary>
        /// <returns> Http response.</returns>
        public Task<HttpResponseMessage> GetAdapterInfoAsync()
        {
            // A missing URL is folded into the empty-string check below.
            var url = GreenBoxEndpoints.AdaptersUrl ?? string.Empty;

            // No configured adapters URL is reported as a synthetic 404 so callers handle it like
            // a server miss instead of an exception.
            if (string.IsNullOrWhiteSpace(url))
            {
                return Task.FromResult(new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.NotFound
                });
            }

            // The "GreenBoxAuth" client is used here, unlike the unauthenticated "GreenBox"
            // default of GetAllEndpoints.
            var client = HttpClientFactory.CreateClient("GreenBoxAuth");
            var uri = new Uri(url);
            return client.GetAsync(uri);
        }

        /// <summary>
        /// Gets all endpoints asynchronously.
        /// </summary>
        /// <param name="url">
        /// Endpoint URL.
        /// </param>
        /// <returns>
        /// Http Response.
        /// </returns>
        public async Task<HttpResponseMessage> GetAllEndpoints(string url)
        {
            // Blank or relative URLs return null without a request, so callers must check for null
            // as well as the status code.
            if (!string.IsNullOrWhiteSpace(url) && Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                return await GetAllEndpoints(new Uri(url), "GreenBox");
            }

            return null;
        }

        /// <summary>
        /// Generic method to get all enpoints for given url.
        /// </summary>
        /// <param name="uri">
        /// Endpoint URI.
        /// </param>
        /// <returns>
        /// Http response.
        /// </returns>
        public async Task<HttpResponseMessage> GetAllEndpoints(Uri uri)
        {
            return await GetAllEndpoints(uri, "GreenBox");
        }

        /// <summary>
        /// Gets all endpoints asynchronously.
        /// </summary>
        /// <param name="url">
        /// Endpoint URL.
        /// </param>
        /// <returns>
        /// Http Response.
        /// </returns>
        public async Task<HttpResponseMessage> GetAllEndpointsAuth(string url)
        {
            // Same validation as GetAllEndpoints, but the request goes through the "GreenBoxAuth"
            // client.
            if (!string.IsNullOrWhiteSpace(url) && Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                return await GetAllEndpoints(new Uri(url), "GreenBoxAuth");
            }

            return null;
        }

        /// <summary>
        /// Generic method to get all endpoints for given url.
        /// </summary>
        /// <param name="uri">
        /// Endpoint URI.
        /// </param>
        /// <returns>
        /// Http response.
        /// </returns>
        public async Task<HttpResponseMessage> GetAllEndpointsAuth(Uri uri)
        {
            return await GetAllEndpoints(uri, "GreenBoxAuth");
        }

        /// <summary>
        /// Method to get all endpoints for given Uri.
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="delegatingHandlerFlag"></param>
        /// <returns></returns>
        private async Task<HttpResponseMessage> GetAllEndpoints(Uri uri, string delegatingHandlerFlag)
        {
            try
            {
                var client = HttpClientFactory.CreateClient(delegatingHandlerFlag);
                return await client.GetAsync(uri);
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so a network failure surfaces as a null
                // response.
                Logger.LogCritical(e, "Exception");
            }

            return null;
        }

        /// <summary>
        /// Gets all endpoints available from the server asynchronously.
        /// (IDAM and adapter information).
        /// </summary>
        /// <returns>
        /// Http Response.
        /// </returns>
        public async Task<HttpResponseMessage> GetAwServerInfoAsync()
        {
            try
            {
                // Any exception from the shared helper, including a malformed configured URL, is
                // logged and becomes null.
                return await GetAwServerInfoAsync("GreenBox");
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
            }

            return null;
        }

        public async Task<HttpResponseMessage> GetAwServerAuthInfoAsync()
        {
            try
            {
                return await GetAwServerInfoAsync("GreenBoxAuth");
            }
            catch (Exception e)
            {
                Logger.LogCritical(e, "Exception");
            }
            return null;
        }

        /// <summary>
        /// Returns a synthetic 404 when the adapters-and-identity URL is not configured; the URI
        /// constructor may still throw on a malformed value, which the public callers catch.
        /// </summary>
        private Task<HttpResponseMessage> GetAwServerInfoAsync(string delegatingHandlerFlag)
        {
            var url = GreenBoxEndpoints.AdaptersAndIdpInfoUrl ?? string.Empty;

            if (string.IsNullOrWhiteSpace(url))
            {
                return Task.FromResult(new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.NotFound
                });
            }

            var client = HttpClientFactory.CreateClient(delegatingHandlerFlag);
            var uri = new Uri(url);
            return client.GetAsync(uri);
        }

        #endregion Methods
    }
}
