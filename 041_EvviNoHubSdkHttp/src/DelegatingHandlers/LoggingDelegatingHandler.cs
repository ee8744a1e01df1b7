/*
 * Logs every HTTP exchange that passes through this handler as one debug-level text block.
 * SendAsync first writes the request URI, method and headers, any cookies held by the innermost
 * HttpClientHandler, and the request body. It then forwards the request to the inner handler and
 * appends the status, response headers, content headers and response body. Values of credential
 * and cookie headers, and all cookie values, are replaced with "***". The block is logged only
 * after a response arrives, so a send that throws produces no log entry.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.Http.DelegatingHandlers
{
    public class LoggingDelegatingHandler : DelegatingHandler
    {
        /// <summary>
        /// This constructor does not validate the logger, and DelegatingHandler needs InnerHandler
        /// to be assigned before the first send.
        /// </summary>
        public LoggingDelegatingHandler(ILogger<LoggingDelegatingHandler> logger)
        {
            Logger = logger;
        }

        public LoggingDelegatingHandler(HttpMessageHandler innerHandler, ILogger<LoggingDelegatingHandler> logger)
            : base(innerHandler)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;
        }

        private ILogger<LoggingDelegatingHandler> Logger { get; }

        /// <summary>
        /// Walks the InnerHandler chain through nested DelegatingHandlers until it reaches an exact
        /// HttpClientHandler. For example, Logging -&gt; Retry -&gt; HttpClientHandler moves to
        /// Retry, then to HttpClientHandler, and stops there. The method returns null when the
        /// chain ends in some other handler type.
        /// </summary>
        internal HttpClientHandler? GetBaseHandler()
        {
            HttpMessageHandler? currentHandler = InnerHandler;
            while (currentHandler.GetType() != typeof(HttpClientHandler))
            {
                // The chain ends here, because the current handler is not a DelegatingHandler or
                // has no inner handler. It is returned only if it is an HttpClientHandler or a
                // subclass of one.
                if ((currentHandler as DelegatingHandler)?.InnerHandler == null)
                {
                    return currentHandler as HttpClientHandler;
                }

                currentHandler = (currentHandler as DelegatingHandler)?.InnerHandler;
            }

            return currentHandler as HttpClientHandler;
        }

        /// <summary>
        /// Header names are matched case-insensitively, so "authorization" is masked as well.
        /// </summary>
        private static bool IsSensitiveHeader(string name)
        {
            return string.Equals(name, "Authorization", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "Proxy-Authorization", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "Cookie", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "Set-Cookie", StringComparison.OrdinalIgnoreCase);
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder();
            // The leading blank line starts the block on its own line after the logger's prefix.
            sb.AppendLine("");

            sb.AppendLine("~~~ HTTP Request ~~~~~");
            sb.AppendLine($"{request.RequestUri}");
            sb.AppendLine($"Method : {request.Method}");

            foreach (var rh in request.Headers)
            {
                // Multiple values for one header are joined with "~", so Accept values a and b log
                // as "Accept:a~b".
                sb.AppendLine($"{rh.Key}:{(IsSensitiveHeader(rh.Key) ? "***" : string.Join("~", rh.Value.ToArray()))}");
            }

            HttpClientHandler? handler = GetBaseHandler();
            // Cookies are read only when the base handler manages them, because that handler adds
            // them from its container at send time and they are not yet in request.Headers.
            if (handler?.UseCookies == true)
            {
                var cookies = handler.CookieContainer.GetCookies(request.RequestUri);

                if (cookies?.Count > 0)
                {
                    sb.AppendLine("Cookies");

                    sb.AppendLine("\tName : Value : Domain : Expires : HttpOnly : Path");

                    foreach (Cookie cookie in cookies)
                    {
                        // The cookie value is masked, while its name, domain, expiry, HttpOnly
                        // flag and path are shown.
                        sb.AppendLine($"{cookie.Name} : *** : {cookie.Domain} : {cookie.Expires} : {cookie.HttpOnly} : {cookie.Path}");
                    }
                }
                else
                {
                    sb.AppendLine("No Cookies ~ :(");
                }
            }

            string requestData = "No Request Content Data";

            if (request.Content != null)
            {
                // The whole request body is read as text before the request is forwarded.
                requestData = await request.Content.ReadAsStringAsync();
            }

            sb.AppendLine("~~ Request Content Data ~~");
            sb.AppendLine(requestData);
            sb.AppendLine("~~ End of Request Content Data ~~");

            // If this call throws, the exception propagates and the text built so far is
            // discarded.
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);

            sb.AppendLine($"HTTP Status Code {response.StatusCode}");
            sb.AppendLine("HTTP Response Headers.");

            foreach (var rh in response.Headers)
            {
                sb.AppendLine($"{rh.Key}:{(IsSensitiveHeader(rh.Key) ? "***" : string.Join("~", rh.Value.ToArray()))}");
            }

            sb.AppendLine("HTTP Response Content Headers.");

            if (response.Content != null)
            {
                // Content headers such as Content-Type and Content-Length are written without
                // masking.
                foreach (var rh in response.Content.Headers)
                {
                    sb.AppendLine($"{rh.Key}:{string.Join("~", rh.Value.ToArray())}");
                }
            }

            string responseData = "No Response Content Data.";

            if (response.Content != null)
            {
                // The full response body is read into a string, and the same response object is
                // still returned to the caller.
                responseData = await response.Content.ReadAsStringAsync();
            }

            sb.AppendLine("~~ Response Content Data ~~");
            sb.AppendLine(responseData);
            sb.AppendLine("~~ End of Response Content Data ~~");

            sb.AppendLine("~~~ End of HTTP Request ~~~~~");

            // The message is fully built even when Debug logging is disabled.
            Logger.LogDebug("{http}", sb.ToString());
            return response;
        }
    }
}
