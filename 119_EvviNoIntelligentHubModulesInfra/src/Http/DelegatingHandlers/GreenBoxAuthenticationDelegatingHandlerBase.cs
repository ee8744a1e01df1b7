using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;


namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Http.DelegatingHandlers
{
    /// <summary>
    /// Delegating handler class with authentication for the http requests.
    /// </summary>
    public abstract class GreenBoxAuthenticationDelegatingHandlerBase : DelegatingHandler
    {
        /// <summary>
        /// Provides instance of <see cref="GreenBoxAuthenticationDelegatingHandlerBase"/>
        /// </summary>
        /// <param name="logger">An instance of <see cref="ILogger"/></param>
        /// <param name="settings">An instance of <see cref="IGreenBoxSettings"/></param>
        /// <param name="tokenValidatorService">An instance of <see cref="ITokenValidatorService"/></param>
        /// <param name="delegatingHandlerHelper">An instance of <see cref="IGreenBoxDelegatingHandlerHelper"/></param>
        protected GreenBoxAuthenticationDelegatingHandlerBase(ILogger<GreenBoxAuthenticationDelegatingHandlerBase> logger, IGreenBoxSettings settings, ITokenValidatorService tokenValidatorService, IGreenBoxDelegatingHandlerHelper delegatingHandlerHelper)
        {
            // Unlike the other handlers, these dependencies are not validated here, so a null only
            // shows up later during a send.
            Logger = logger;
            this.Settings = settings;
            TokenValidatorService = tokenValidatorService;
            DelegatingHandlerHelper = delegatingHandlerHelper;
        }

        /// <summary>
        /// Provides instance of <see cref="GreenBoxAuthenticationDelegatingHandlerBase"/>
        /// </summary>
        /// <param name="innerHandler">Http message handler.</param>
        /// <param name="logger">An instance of <see cref="ILogger"/></param>
        /// <param name="settings">An instance of <see cref="IGreenBoxSettings"/></param>
        /// <param name="tokenValidatorService">An instance of <see cref="ITokenValidatorService"/></param>
        /// <param name="delegatingHandlerHelper">An instance of <see cref="IGreenBoxDelegatingHandlerHelper"/></param>
        protected GreenBoxAuthenticationDelegatingHandlerBase(HttpMessageHandler innerHandler, ILogger<GreenBoxAuthenticationDelegatingHandlerBase> logger, IGreenBoxSettings settings, ITokenValidatorService tokenValidatorService, IGreenBoxDelegatingHandlerHelper delegatingHandlerHelper)
            : base(innerHandler)
        {
            Logger = logger;
            this.Settings = settings;
            TokenValidatorService = tokenValidatorService;
            DelegatingHandlerHelper = delegatingHandlerHelper;
        }

        /// <summary>
        /// Gets the value of <see cref="IGreenBoxSettings"/>
        /// </summary>
        private IGreenBoxSettings Settings { get; }

        /// <summary>
        /// Gets the value of <see cref="ILogger"/>
        /// </summary>
        protected ILogger<GreenBoxAuthenticationDelegatingHandlerBase> Logger { get; }

        /// <summary>
        /// Gets the value of <see cref="TokenValidatorService"/>
        /// </summary>
        protected ITokenValidatorService TokenValidatorService { get; }

        /// <summary>
        /// Gets the value of <see cref="IGreenBoxDelegatingHandlerHelper"/>
        /// </summary>
        protected IGreenBoxDelegatingHandlerHelper DelegatingHandlerHelper { get; }

        /// <summary>
        /// Gets and sets the value of <see cref="Dictionary{TKey, TValue}"/>
        /// </summary>
        protected Dictionary<string, string?> CookieDict { private get; set; }

        /// <summary>
        /// Sends asynchronous requests to an HTTP server with authentication headers added to the http requests.
        /// </summary>
        /// <param name="request">The httprequest message.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Http response message.</returns>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // CookieDict has to be assigned by the derived class before this runs. A null
            // dictionary throws here, and a dictionary already holding this key throws
            // ArgumentException.
            this.CookieDict.Add("BRAMELOR_XSRF_TOKEN", this.Settings.XsrfToken);

            HttpClientHandler? baseHandler = HttpMessageHandlerExtensions.GetBaseHttpClientHandler(InnerHandler);

            // A handler with cookies disabled needs a raw Cookie header. Otherwise, including when
            // no HttpClientHandler is found and baseHandler is null, the cookie container path is
            // used.
            if(baseHandler?.UseCookies == false)
            {
                DelegatingHandlerHelper.AddOrUpdateRawCookieHeader(request, CookieDict);
            }
            else
            {
                DelegatingHandlerHelper.AddOrUpdateCookieContainer(baseHandler, request.RequestUri, CookieDict);
            }

            // The anti-forgery value is sent both as a cookie and as this header. TryAdd does not
            // replace a header that is already present.
            request.Headers.TryAddWithoutValidation("X-XSRF-TOKEN", this.Settings.XsrfToken);

            HttpResponseMessage? response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

            // The response is passed to the helper before being returned, even when the call
            // failed.
            await DelegatingHandlerHelper.HandleResponseAsync(baseHandler, response).ConfigureAwait(false);

            return response;
        }
    }
}
