using System.Net.Http;
using EvviNo.Hub.Sdk.GreenBox.Http.Exceptions;

namespace EvviNo.Hub.Sdk.GreenBox.Extensions
{
    /// <summary>
    /// Extension for HttpMessageHandler
    /// </summary>
    public static class HttpMessageHandlerExtensions
    {
        /// <summary>
        /// Parses the base HttpClientHandler from the supplied HttpHandler.
        /// </summary>
        /// <exception cref="InvalidBaseHandlerException"></exception>
        /// <returns>HttpClientHandler</returns>
        public static HttpClientHandler GetBaseHttpClientHandler(this HttpMessageHandler handler)
        {
            // A null handler throws the same exception as a chain that has no HttpClientHandler at
            // its end.
            if (handler == null) throw new InvalidBaseHandlerException("Missing base HttpClientHandler");

            // Subclasses of HttpClientHandler are accepted as the base handler.
            while (!(handler is HttpClientHandler))
            {
                // A handler that is not a DelegatingHandler ends the chain without an
                // HttpClientHandler, which throws the custom exception.
                handler = (handler as DelegatingHandler)?.InnerHandler ?? throw new InvalidBaseHandlerException("Missing base HttpClientHandler");
            }

            return handler as HttpClientHandler;
        }
    }
}
