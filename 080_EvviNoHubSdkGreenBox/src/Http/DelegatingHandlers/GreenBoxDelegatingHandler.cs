using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.GreenBox.Http.Exceptions;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Http.DelegatingHandlers
{
    /// <summary>
    /// This object is for handling any HttpClient that needs a base GreenBox User-Agent Header.
    /// </summary>
    public class GreenBoxDelegatingHandler : DelegatingHandler
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="systemInfo">Injected ISystemInfo</param>
        /// <param name="settings">Injected IGreenBoxSettings</param>
        public GreenBoxDelegatingHandler(ISystemInfo systemInfo, IGreenBoxSettings settings)
        {
            Validator.ValidateObject(systemInfo, nameof(systemInfo));
            SystemInfo = systemInfo;

            Validator.ValidateObject(settings, nameof(settings));
            Settings = settings;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="innerHandler">Inner HttpMessageHandler</param>
        /// <param name="systemInfo">Injected ISystemInfo</param>
        /// <param name="settings">Injected IGreenBoxSettings</param>
        public GreenBoxDelegatingHandler(HttpMessageHandler innerHandler, ISystemInfo systemInfo, IGreenBoxSettings settings) : base(innerHandler)
        {
            Validator.ValidateObject(systemInfo, nameof(systemInfo));
            SystemInfo = systemInfo;

            Validator.ValidateObject(settings, nameof(settings));
            Settings = settings;
        }

        /// <summary>
        /// User Agent String
        /// </summary>
        internal string GetUserAgent { get => "awjade/9.4"; }

        /// <summary>
        /// ISystemInfo Object
        /// </summary>
        private ISystemInfo SystemInfo { get; }

        /// <summary>
        /// IGreenBoxSettings Object
        /// </summary>
        private IGreenBoxSettings Settings { get; }

        /// <summary>
        /// User Agent Text
        /// </summary>
        private string UserAgent { get => "User-Agent"; }

        /// <summary>
        /// Returns the Base HttpClientHandler.
        /// </summary>
        /// <exception cref="InvalidBaseHandlerException"></exception>
        /// <returns>HttpClientHandler</returns>
        internal HttpClientHandler GetBaseHandler()
        {
            // Walks down the chain of delegating handlers to the HttpClientHandler that actually
            // sends the request.
            HttpMessageHandler handler = InnerHandler;
            // This is an exact type match, so a class derived from HttpClientHandler is not
            // accepted; the walk goes on past it and ends in a cast failure.
            while (handler.GetType() != typeof(HttpClientHandler))
            {
                // Reaching the end of the chain without a handler throws, and a handler that is
                // not a DelegatingHandler causes a NullReferenceException from the cast.
                handler = (handler as DelegatingHandler).InnerHandler ?? throw new InvalidBaseHandlerException("Missing base HttpClientHandler");
            }

            return handler as HttpClientHandler;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Any User-Agent already set is removed so that exactly one value, built below, is
            // sent.
            if (request.Headers.Contains(UserAgent)) request.Headers.Remove(UserAgent);

            // A null or empty setting falls back to the built-in product string.
            var userAgent = !string.IsNullOrEmpty(Settings.UserAgent)
                ? Settings.UserAgent
                : GetUserAgent;

            // TryAddWithoutValidation is used because the parenthesised, semicolon-separated text
            // may not pass strict User-Agent parsing.
            request.Headers.TryAddWithoutValidation(UserAgent, $"{userAgent} (HubApp) ({SystemInfo.OsName} {SystemInfo.OsVersion}; {SystemInfo.DeviceFamily}; nativenav;)");

            // The header is in place before the request moves on, so the inner handlers and the
            // server both see it.
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
