/*
 * Builds a new HttpClient on a fresh HttpClientHandler for each Create call. The handler applies
 * the configured proxy and, where the platform allows, certificate revocation checks. An optional
 * DelegatingHandler is placed in front of that handler, so every request passes through it first.
 */
using Intel.Ccs.Client.Abstractions;
using System;
using System.Net.Http;

namespace Intel.Ccs.Client.Wrappers
{
    internal class HttpClientWrapperFactory :
        IHttpClientWrapperFactory
    {
        private readonly ClientOptions _clientOptions;
        private readonly ILogger _logger;

        public HttpClientWrapperFactory(ClientOptions clientOptions,
            ILogger logger)
        {
            _clientOptions = clientOptions ?? throw new ArgumentNullException(nameof(clientOptions));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public IHttpClientWrapper Create(DelegatingHandler handler = null)
        {
            return new HttpClientWrapper(
                BuildBaseHttpClient(
                    BuildHttpMessageHandler(handler)));
        }

        private static HttpClient BuildBaseHttpClient(HttpMessageHandler messageHandler)
        {
            // The client owns the handler chain, so disposing the client also disposes the
            // handlers.
            return new HttpClient(messageHandler);

        }

        private HttpMessageHandler BuildHttpMessageHandler(DelegatingHandler handler = null)
        {
            var httpClientHandler = new HttpClientHandler();

            // On Linux, this relies on OpenSSL which requires internet access to check OCSP responses (may not be present in an airgap environment).
            // https://learn.microsoft.com/en-us/dotnet/api/system.net.http.httpclienthandler.checkcertificaterevocationlist
            try
            {
                // Throws PlatformNotSupportedException where revocation checks are unavailable;
                // the client is then built without them and a warning is logged.
                httpClientHandler.CheckCertificateRevocationList = true;
            }
            catch (PlatformNotSupportedException)
            {
                _logger.LogMessage(LogLevel.Warning, "Certificate Revocation List validation is not available on this platform. Proceeding without revocation checks.");
            }

            httpClientHandler.UseProxy = _clientOptions.UseProxy;
            // The proxy is used as configured; with UseProxy true and a null Proxy, the handler
            // falls back to the system default proxy.
            httpClientHandler.Proxy = _clientOptions.Proxy;

            if (handler == null)
            {
                return httpClientHandler;
            }

            // Any inner handler the caller set is replaced, so only this one level of chaining is
            // kept.
            handler.InnerHandler = httpClientHandler;

            return handler;
        }
    }
}
