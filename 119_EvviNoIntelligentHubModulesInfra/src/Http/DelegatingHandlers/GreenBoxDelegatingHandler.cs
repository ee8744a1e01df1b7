using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Http.DelegatingHandlers
{
    /// <summary>
    /// Delegating handler class for http authentication and setting header/cookies
    /// related values for the app in <see cref="HttpMessageHandler"/>
    /// </summary>
    public class GreenBoxDelegatingHandler : DelegatingHandler
    {
        /// <summary>
        /// Represents the default user agent, in case user agent is empty.
        /// </summary>
        internal string GetUserAgent => "awjade/9.4";

        /// <summary>
        /// Provides instance of <see cref="GreenBoxDelegatingHandler"/>
        /// </summary>
        /// <param name="systemInfo">An instance of <see cref="ISystemInfo"/></param>
        /// <param name="settings">An instance of <see cref="IGreenBoxSettings"/></param>
        /// <param name="packageInfo">An instance of <see cref="IPackageInfo"/></param>
        public GreenBoxDelegatingHandler(ISystemInfo systemInfo, IGreenBoxSettings settings, IPackageInfo packageInfo)
        {
            this.SystemInfo = systemInfo;
            this.Settings = settings;
            this.PackageInfo = packageInfo;
        }

        /// <summary>
        /// Provides instance of <see cref="GreenBoxDelegatingHandler"/>
        /// </summary>
        /// <param name="innerHandler">An Instance of <see cref="HttpMessageHandler"/></param>
        /// <param name="systemInfo">An instance of <see cref="ISystemInfo"/></param>
        /// <param name="settings">An instance of <see cref="IGreenBoxSettings"/></param>
        /// <param name="packageInfo">An instance of <see cref="IPackageInfo"/></param>
        public GreenBoxDelegatingHandler(HttpMessageHandler innerHandler, ISystemInfo systemInfo, IGreenBoxSettings settings, IPackageInfo packageInfo)
            : base(innerHandler)
        {
            this.SystemInfo = systemInfo;
            this.Settings = settings;
            this.PackageInfo = packageInfo;
        }

        /// <summary>
        /// Gets the value of <see cref="ISystemInfo"/>
        /// </summary>
        private ISystemInfo SystemInfo { get; }

        /// <summary>
        /// Gets the value of <see cref="IGreenBoxSettings"/>
        /// </summary>
        private IGreenBoxSettings Settings { get; }

        /// <summary>
        /// Gets the value of <see cref="IPackageInfo"/>
        /// </summary>
        public IPackageInfo PackageInfo { get; }

        /// <summary>
        /// Gets the value of user agent.
        /// </summary>
        private string UserAgent => "User-Agent";

        /// <summary>
        /// Gets the value of <see cref="HttpClientHandler"/>
        /// </summary>
        /// <returns>Http client handler.</returns>
        /// <exception cref="InvalidBaseHandlerException">Base handler is null.</exception>
        internal HttpClientHandler GetBaseHandler()
        {
            // Walks down the handler chain until it reaches an exact HttpClientHandler. A subclass
            // of HttpClientHandler does not match, and any handler that is not a DelegatingHandler
            // ends the walk with InvalidBaseHandlerException.
            var handler = this.InnerHandler;
            while (handler.GetType() != typeof(HttpClientHandler))
            {
                var childHandler = handler as DelegatingHandler;
                handler = childHandler?.InnerHandler ?? throw new InvalidBaseHandlerException("Missing base HttpClientHandler");
            }

            return handler as HttpClientHandler;
        }

        /// <summary>
        /// Sends asynchronous requests to an HTTP server with authentication headers added to the http requests.
        /// </summary>
        /// <param name="request">The httprequest message.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Http response message.</returns>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Any User-Agent the caller already set is removed so that the device string built
            // here is the only one sent.
            if (request.Headers.Contains(UserAgent))
            {
                request.Headers.Remove(UserAgent);
            }

            // The configured agent is used unless it is null or empty, in which case the built-in
            // default applies.
            var userAgent = !string.IsNullOrEmpty(this.Settings.UserAgent) ? this.Settings.UserAgent : this.GetUserAgent;

            // The result looks like "<agent> (HubApp) (<appVersion>) (<os> <osVersion>; <family>;
            // nativenav;)". The header is added without validation because this format may not
            // pass the strict User-Agent parser.
            request.Headers.TryAddWithoutValidation(UserAgent, $"{userAgent} (HubApp) ({this.PackageInfo.ApplicationVersion}) ({this.SystemInfo.OsName} {this.SystemInfo.OsVersion}; {this.SystemInfo.DeviceFamily}; nativenav;)");

            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
