using Microsoft.Extensions.Logging;
using System.Net;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Extensions;
using Microsoft.Toolkit.Mvvm.Messaging;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Http.DelegatingHandlers
{
    /// <summary>
    /// Delegating handler class for http authentication and setting header related values for the app in <see cref="HttpMessageHandler"/>
    /// </summary>
    public class GreenBoxAuthenticationHeaderDelegatingHandler : DelegatingHandler
    {
        /// <summary>
        /// Bearer token
        /// </summary>
        private const string BEARER = "Bearer";

        /// <summary>
        /// Provides instance of <see cref="GreenBoxAuthenticationHeaderDelegatingHandler"/>
        /// </summary>
        /// <param name="logger">An instance of <see cref="ILogger"/></param>
        /// <param name="tokenValidatorService">An instance of <see cref="ITokenValidatorService"/></param>
        /// <param name="messenger">An instance of <see cref="IMessenger"/></param>
        public GreenBoxAuthenticationHeaderDelegatingHandler(ILogger<GreenBoxAuthenticationHeaderDelegatingHandler> logger, ITokenValidatorService tokenValidatorService, IMessenger messenger)
        {
            // Each dependency is checked up front so that misconfiguration fails at construction
            // rather than on the first request.
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(tokenValidatorService, nameof(tokenValidatorService));
            Validator.ValidateObject(messenger, nameof(messenger));

            Logger = logger;
            TokenValidatorService = tokenValidatorService;
            Messenger = messenger;
        }

        /// <summary>
        /// Provides instance of <see cref="GreenBoxAuthenticationHeaderDelegatingHandler"/>
        /// </summary>
        /// <param name="innerHandler">The inner handler</param>
        /// <param name="logger">An instance of <see cref="ILogger"/></param>
        /// <param name="tokenValidatorService">An instance of <see cref="ITokenValidatorService"/></param>
        /// <param name="messenger">An instance of <see cref="IMessenger"/></param>
        public GreenBoxAuthenticationHeaderDelegatingHandler(HttpMessageHandler innerHandler, ILogger<GreenBoxAuthenticationHeaderDelegatingHandler> logger, ITokenValidatorService tokenValidatorService, IMessenger messenger)
            : base(innerHandler)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(tokenValidatorService, nameof(tokenValidatorService));
            Validator.ValidateObject(messenger, nameof(messenger));

            Logger = logger;
            TokenValidatorService = tokenValidatorService;
            Messenger = messenger;
        }

        /// <summary>
        /// Gets the value of <see cref="ILogger"/>
        /// </summary>
        private ILogger<GreenBoxAuthenticationHeaderDelegatingHandler> Logger { get; }

        /// <summary>
        /// Gets the value of <see cref="ITokenValidatorService"/>
        /// </summary>
        private ITokenValidatorService TokenValidatorService { get; }

        /// <summary>
        /// Gets the value of <see cref="IMessenger"/>
        /// </summary>
        private IMessenger Messenger { get; }

        /// <summary>
        /// Sends asynchronous requests to an HTTP server with authentication headers added to the http requests.
        /// </summary>
        /// <param name="request">The httprequest message.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Http response message.</returns>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                // The token is validated before every request, so each call uses the current
                // access token.
                var validatedVidmToken = await this.TokenValidatorService.ValidateIdmTokenAsync().ConfigureAwait(false);

                // An absent token is logged only. The request still proceeds with an empty bearer
                // value rather than being blocked.
                if (string.IsNullOrWhiteSpace(validatedVidmToken?.AccessToken))
                {
                    Logger.LogError("Missing the AccessToken");
                }

                // Setting Authorization replaces any header already on the request. A null token
                // becomes an empty string so that the header is always present.
                request.Headers.Authorization = new AuthenticationHeaderValue(BEARER, validatedVidmToken?.AccessToken ?? string.Empty);

                var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

                //check for http code
                if (response?.IsSuccessStatusCode == false)
                {
                    // Unsuccessful responses are reported through the messenger but still returned
                    // to the caller, not converted into exceptions.
                    await response.GetHttpError(Logger, this.Messenger).ConfigureAwait(false);
                }

                return response;
            }
            catch (Exception ex)
            {
                // Exceptions are logged at critical level and rethrown unchanged.
                Logger.LogCritical(ex, "Exception");
                throw;
            }

        }
    }
}
