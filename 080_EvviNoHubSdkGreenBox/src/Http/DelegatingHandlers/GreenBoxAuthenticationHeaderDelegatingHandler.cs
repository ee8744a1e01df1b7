/*
 * Pipeline stage that gets the current access token from the token validator before each request
 * and sends it as a Bearer Authorization header, replacing any Authorization header already set.
 * Failed responses are passed to GetHttpError, which may turn them into typed exceptions, and the
 * response is disposed only when that throws. Every exception is logged as critical and rethrown.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.GreenBox.Extensions;
using EvviNo.Hub.Sdk.GreenBox.Services;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Http.DelegatingHandlers
{
    /// <summary>
    /// This object is for Native GreenBox API Requests.
    /// </summary>
    public class GreenBoxAuthenticationHeaderDelegatingHandler : DelegatingHandler
    {
        /// <summary>
        /// "Bearer" string
        /// </summary>
        private const string BEARER = "Bearer";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Injected ILogger</param>
        /// <param name="tokenValidatorService">Injected ITokenValidatorService</param>
        public GreenBoxAuthenticationHeaderDelegatingHandler(ILogger<GreenBoxAuthenticationHeaderDelegatingHandler> logger, ITokenValidatorService tokenValidatorService)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(tokenValidatorService, nameof(tokenValidatorService));

            Logger = logger;
            TokenValidatorService = tokenValidatorService;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="innerHandler">Inner HttpMessageHandler</param>
        /// <param name="logger">Injected ILogger</param>
        /// <param name="tokenValidatorService">Injected ITokenValidatorService</param>
        public GreenBoxAuthenticationHeaderDelegatingHandler(HttpMessageHandler innerHandler, ILogger<GreenBoxAuthenticationHeaderDelegatingHandler> logger,
                                                             ITokenValidatorService tokenValidatorService) : base(innerHandler)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(tokenValidatorService, nameof(tokenValidatorService));

            Logger = logger;
            TokenValidatorService = tokenValidatorService;
        }

        /// <summary>
        /// ILogger
        /// </summary>
        private ILogger<GreenBoxAuthenticationHeaderDelegatingHandler> Logger { get; }

        /// <summary>
        /// ITokenValidatorService Object
        /// </summary>
        private ITokenValidatorService TokenValidatorService { get; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                // Only the access token is used; the catalog context token from the same call is
                // discarded.
                var (idmToken, _) = await TokenValidatorService.ValidateTokensAsync(InnerHandler);
                if (string.IsNullOrWhiteSpace(idmToken?.AccessToken))
                    Logger?.LogError("Missing the AccessToken");

                // A missing token is logged but does not stop the request: the header becomes
                // "Bearer" with an empty parameter and the request is still sent.
                request.Headers.Authorization = new AuthenticationHeaderValue(BEARER, idmToken?.AccessToken ?? string.Empty);

                var response = await base.SendAsync(request, cancellationToken);
                // A null response is returned as is, because for null the comparison with false
                // does not hold.
                if (response?.IsSuccessStatusCode == false)
                {
                    try
                    {
                        // When GetHttpError returns without throwing, for example on a 500 with a
                        // non-JSON body, the failed response is returned to the caller.
                        await response.GetHttpError(Logger);
                    }
                    catch
                    {
                        response.Dispose();
                        throw;
                    }
                }

                return response;
            }
            catch (Exception ex)
            {
                // Exceptions from the token validator and from GetHttpError both end up here and
                // keep their type when rethrown.
                Logger?.LogCritical(ex, "Exception");
                throw;
            }
        }
    }
}
