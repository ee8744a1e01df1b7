/*
 * Builds and sends one HTTP request per instance. A caller sets the parts through the chained Add
 * methods and then calls SendAsync. SendAsync assembles the message, adds the caller's headers and
 * the correlation id, and lets each request interceptor adjust the request. It then sends through
 * the shared HttpClient, passes the response through the response interceptors and runs the
 * optional error handler. Failures in the send path come back as a RestException that names the
 * URL and the method.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.Common.Rest
{
    internal class RestRequestBuilder
    {
        private readonly HttpClient httpClient;
        private readonly List<IRestInterceptor> restInterceptors;
        private string requestUri = string.Empty;
        private HttpMethod method;
        private HttpContent content;
        private IDictionary<string, string> headers;
        private Func<HttpResponseMessage, Task> errorHandler;
        /// <summary>
        /// Holds the response after the last response interceptor, and SendAsync reads it right
        /// after ApplyResponseInterceptorsAsync.
        /// </summary>
        private HttpResponseMessage interceptedResponse;

        internal RestRequestBuilder(HttpClient httpClient, List<IRestInterceptor> restInterceptors)
        {
            this.httpClient = httpClient;
            this.restInterceptors = restInterceptors;
            // The check runs after assignment, so a null client fails here, before any request is
            // built.
            Enforce.NotNull(this.httpClient, nameof(httpClient));
            // Starts empty, but AddRequestHeaders may replace it with null, which AddHeaders
            // tolerates.
            this.headers = new Dictionary<string, string>();
        }

        internal RestRequestBuilder AddMethod(HttpMethod method)
        {
            this.method = method;
            return this;
        }

        internal RestRequestBuilder AddRequestUri(string requestUri)
        {
            this.requestUri = requestUri;
            return this;
        }

        internal RestRequestBuilder AddContent(HttpContent content)
        {
            this.content = content;
            return this;
        }

        internal RestRequestBuilder AddRequestHeaders(Dictionary<string, string> headers)
        {
            this.headers = headers;
            return this;
        }

        internal RestRequestBuilder AddErrorHandler(Func<HttpResponseMessage, Task> errorHandler)
        {
            this.errorHandler = errorHandler;
            return this;
        }

        internal async Task<HttpResponseMessage> SendAsync(AuthenticationLevel authenticationLevel)
        {
            // These checks sit outside the try, so a missing method or URI throws
            // ArgumentNullException or ArgumentException directly instead of a RestException.
            Enforce.NotNull(this.method, "httpMethod");
            Enforce.NotNullOrEmpty(this.requestUri, "RequestUri");

            try
            {
                var request = new HttpRequestMessage(this.method, this.requestUri);
                if (this.content != null)
                {
                    request.Content = this.content;
                    // Only content whose exact type is ByteArrayContent gets
                    // application/octet-stream; subclasses such as StringContent, JsonContent or
                    // form content keep their own type.
                    if (!(this.content.GetType().IsSubclassOf(typeof(ByteArrayContent))) && this.content.GetType() == typeof(ByteArrayContent))
                    {
                        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    }
                }

                // The order matters: caller headers go first, the correlation id then overwrites
                // any caller value, and interceptors run last so they see the full request and may
                // change it.
                AddHeaders(request);
                AddCorrelationIdToHeader(request);
                await ApplyInterceptorsAsync(request).ConfigureAwait(continueOnCapturedContext: false);

                var response = await this.httpClient.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
                await ApplyResponseInterceptorsAsync(request, response).ConfigureAwait(false);
                // From here on the interceptor chain's result is used, which may be a different
                // object from the one HttpClient returned.
                response = this.interceptedResponse;

                if (this.errorHandler != null)
                {
                    try
                    {
                        await this.errorHandler(response);
                    }
                    catch
                    {
                        // When the error handler throws, the response is disposed before the error
                        // is rethrown and wrapped below, so the caller never receives it.
                        response.Dispose();
                        throw;
                    }
                }

                return response;
            }
            catch (Exception ex)
            {
                throw new RestException(string.Format(CultureInfo.InvariantCulture, "An error occured while executing the request. URL : {0} , HttpMethod : {1}", this.requestUri, this.method), ex);
            }
        }

        private static void AddCorrelationIdToHeader(HttpRequestMessage request)
        {
            var correlationId = CorrelationContext.Current;
            if (!string.IsNullOrEmpty(correlationId))
            {
                request.AddHeader("X-Correlation-ID", correlationId);
            }
        }

        private void AddHeaders(HttpRequestMessage request)
        {
            if (this.headers != default(IDictionary<string, string>))
            {
                foreach (var h in this.headers)
                {
                    // Header names compare without regard to case here, so when dictionary keys
                    // differ only in case, just one of them reaches the request.
                    if (!request.Headers.Contains(h.Key))
                    {
                        request.AddHeader(h.Key, h.Value);
                    }
                }
            }
        }

        private async Task ApplyInterceptorsAsync(HttpRequestMessage request)
        {
            if (this.restInterceptors != null)
            {
                for (int i = 0; i < this.restInterceptors.Count; i++)
                {
                    var interceptor = this.restInterceptors[i];
                    if (interceptor != null)
                    {
                        await interceptor.OnRequest(request).ConfigureAwait(false);
                    }
                }
            }
        }

        private async Task ApplyResponseInterceptorsAsync(HttpRequestMessage request, HttpResponseMessage response)
        {
            if (this.restInterceptors != null)
            {
                for (int i = 0; i < this.restInterceptors.Count; i++)
                {
                    var interceptor = this.restInterceptors[i];
                    if (interceptor != null)
                    {
                        // Each interceptor receives the response returned by the previous one;
                        // with A then B, B gets whatever A returned.
                        response = await interceptor.OnResponse(request, response);
                    }
                }
            }

            this.interceptedResponse = response;
        }
    }
}
