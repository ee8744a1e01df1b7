using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Http.DelegatingHandlers
{
    /// <summary>
    /// Delegating handler class for http authentication and setting cookies
    /// related values through <see cref="GreenBoxAuthenticationDelegatingHandlerBase"/>
    /// </summary>
    public class GreenBoxAuthenticationBramelorDelegatingHandler : GreenBoxAuthenticationDelegatingHandlerBase
    {
        /// <summary>
        /// Provides instance of <see cref="GreenBoxAuthenticationBramelorDelegatingHandler"/>
        /// </summary>
        /// <param name="logger">An instance of <see cref="ILogger"/></param>
        /// <param name="settings">An instance of <see cref="IGreenBoxSettings"/></param>
        /// <param name="tokenValidatorService">An instance of <see cref="ITokenValidatorService"/></param>
        /// <param name="delegatingHandlerHelper">An instance of <see cref="IGreenBoxDelegatingHandlerHelper"/></param>
        public GreenBoxAuthenticationBramelorDelegatingHandler(ILogger<GreenBoxAuthenticationBramelorDelegatingHandler> logger, IGreenBoxSettings settings, ITokenValidatorService tokenValidatorService, IGreenBoxDelegatingHandlerHelper delegatingHandlerHelper)
            : base(logger, settings, tokenValidatorService, delegatingHandlerHelper)
        {
        }

        /// <summary>
        /// Provides instance of <see cref="GreenBoxAuthenticationBramelorDelegatingHandler"/>
        /// </summary>
        /// <param name="innerHandler">Http message handler.</param>
        /// <param name="logger">An instance of <see cref="ILogger"/></param>
        /// <param name="settings">An instance of <see cref="IGreenBoxSettings"/></param>
        /// <param name="tokenValidatorService">An instance of <see cref="ITokenValidatorService"/></param>
        /// <param name="delegatingHandlerHelper">An instance of <see cref="IGreenBoxDelegatingHandlerHelper"/></param>
        public GreenBoxAuthenticationBramelorDelegatingHandler(HttpMessageHandler innerHandler, ILogger<GreenBoxAuthenticationBramelorDelegatingHandler> logger, IGreenBoxSettings settings, ITokenValidatorService tokenValidatorService, IGreenBoxDelegatingHandlerHelper delegatingHandlerHelper)
            : base(innerHandler, logger, settings, tokenValidatorService, delegatingHandlerHelper)
        {
        }

        /// <summary>
        /// Sends asynchronous requests to an HTTP server with authentication headers added to the http requests.
        /// </summary>
        /// <param name="request">The httprequest message.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Http response message.</returns>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Failures are logged at critical level and rethrown, leaving the caller's exception
            // handling unchanged.
            try
            {
                // This variant checks only the IDM token and sends no user catalog context cookie.
                var validatedVidmToken = await this.TokenValidatorService.ValidateIdmTokenAsync().ConfigureAwait(false);

                // A missing token is logged but not treated as fatal, so the request goes out with
                // a null cookie value.
                if (string.IsNullOrWhiteSpace(validatedVidmToken?.AccessToken))
                {
                    Logger.LogError("Missing the AccessToken");
                }

                // A new dictionary is created per request so the base class's XSRF Add never hits
                // a duplicate key.
                CookieDict = new Dictionary<string, string?>
                {
                    { "HZN", validatedVidmToken?.AccessToken }
                };

                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }

        }
    }
}
