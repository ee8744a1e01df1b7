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
    /// related values for the app in <see cref="GreenBoxAuthenticationDelegatingHandlerBase"/>
    /// </summary>
    public class GreenBoxAuthenticationDelegatingHandler : GreenBoxAuthenticationDelegatingHandlerBase
    {
        /// <summary>
        /// Provides instance of <see cref="GreenBoxAuthenticationDelegatingHandler"/>
        /// </summary>
        /// <param name="logger">An instance of <see cref="ILogger"/></param>
        /// <param name="settings">An instance of <see cref="IGreenBoxSettings"/></param>
        /// <param name="tokenValidatorService">An instance of <see cref="ITokenValidatorService"/></param>
        /// <param name="delegatingHandlerHelper">An instance of <see cref="IGreenBoxDelegatingHandlerHelper"/></param>
        public GreenBoxAuthenticationDelegatingHandler(ILogger<GreenBoxAuthenticationDelegatingHandler> logger, IGreenBoxSettings settings, ITokenValidatorService tokenValidatorService, IGreenBoxDelegatingHandlerHelper delegatingHandlerHelper)
            : base(logger, settings, tokenValidatorService, delegatingHandlerHelper)
        {
        }

        /// <summary>
        /// Provides instance of <see cref="GreenBoxAuthenticationDelegatingHandler"/>
        /// </summary>
        /// <param name="innerHandler">Http message handler.</param>
        /// <param name="logger">An instance of <see cref="ILogger"/></param>
        /// <param name="settings">An instance of <see cref="IGreenBoxSettings"/></param>
        /// <param name="tokenValidatorService">An instance of <see cref="ITokenValidatorService"/></param>
        /// <param name="delegatingHandlerHelper">An instance of <see cref="IGreenBoxDelegatingHandlerHelper"/></param>
        public GreenBoxAuthenticationDelegatingHandler(HttpMessageHandler innerHandler, ILogger<GreenBoxAuthenticationDelegatingHandler> logger, IGreenBoxSettings settings, ITokenValidatorService tokenValidatorService, IGreenBoxDelegatingHandlerHelper delegatingHandlerHelper)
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
            // Any failure, including token validation, is logged at critical level and rethrown
            // unchanged.
            try
            {
                (var validatedVidmToken, var validatedUserCatalogContext) = await this.TokenValidatorService.ValidateTokensAsync(forceUccRefresh: false).ConfigureAwait(false);

                // A missing token is only logged. The request still goes out, with a null cookie
                // value.
                if (string.IsNullOrWhiteSpace(validatedVidmToken?.AccessToken))
                {
                    Logger.LogError("Missing the AccessToken");
                }

                // A missing catalog context is likewise logged but does not stop the request.
                if (string.IsNullOrWhiteSpace(validatedUserCatalogContext))
                {
                    Logger.LogError("Missing the USER_CATALOG_CONTEXT token.");
                }

                // A fresh dictionary is built on every send because the base class adds the XSRF
                // entry to it. Reusing the same dictionary would make that Add throw on a
                // duplicate key.
                CookieDict = new Dictionary<string, string?>
                {
                    { "HZN", validatedVidmToken?.AccessToken },
                    { "USER_CATALOG_CONTEXT", validatedUserCatalogContext }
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
