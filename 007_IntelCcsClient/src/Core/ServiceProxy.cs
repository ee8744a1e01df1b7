using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.Core
{
    internal sealed class ServiceProxy : IDisposableService
    {
        private readonly IHttpClientWrapper _httpClient;
        private readonly IJsonSerializerWrapper _jsonSerializer;

        private readonly ProvisioningParameters _provisioningParameters;

        private const string JsonMediaType = "application/json";

        public ServiceProxy(IHttpClientWrapper httpClient, IJsonSerializerWrapper jsonSerializerWrapper, ProvisioningParameters provisioningParameters)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _jsonSerializer = jsonSerializerWrapper ?? throw new ArgumentNullException(nameof(jsonSerializerWrapper));
            _provisioningParameters = provisioningParameters ?? throw new ArgumentNullException(nameof(provisioningParameters));
        }

        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage, CancellationToken cancellationToken = default)
        {
            if (httpRequestMessage == null)
            {
                throw new ArgumentNullException(nameof(httpRequestMessage));
            }

            httpRequestMessage.RequestUri = BuildUri(httpRequestMessage.RequestUri?.ToString());

            return _httpClient.SendAsync(httpRequestMessage, cancellationToken);
        }

        private Uri BuildUri(string requestUrl)
        {
            if (!Uri.IsWellFormedUriString(requestUrl, UriKind.Relative))
            {
                throw new InvalidOperationException("Request URI cannot be absolute: Forbidden.");
            }

            return new Uri(_provisioningParameters.AbsoluteApiUri, requestUrl);
        }

        /// <summary>
        /// Gets data async.
        /// </summary>
        /// <typeparam name="T">The resulting type.</typeparam>
        /// <param name="requestUri">The request URI (without host specification).</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The resulting model.</returns>
        public Task<T> GetAsync<T>(string requestUri, CancellationToken cancellationToken = default)
            where T : class
        {
            if (string.IsNullOrWhiteSpace(requestUri))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(requestUri));
            }

            return GetAndDeserializeAsync();

            async Task<T> GetAndDeserializeAsync()
            {
                using (var response = await GetAsync(requestUri, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();

                    using (var resultStream = await response.Content.ReadAsStreamAsync())
                    {
                        return await _jsonSerializer.DeserializeAsync<T>(resultStream, cancellationToken);
                    }
                }
            }
        }

        /// <summary>
        /// Gets data async.
        /// </summary>
        /// <param name="requestUri">The request URI (without host specification).</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The response message.</returns>
        public Task<HttpResponseMessage> GetAsync(string requestUri, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(requestUri))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(requestUri));
            }

            return _httpClient.GetAsync(BuildUri(requestUri), cancellationToken);
        }

        /// <summary>
        /// Posts data async.
        /// </summary>
        /// <param name="requestUri">The request URI (without host specification).</param>
        /// <param name="content">The content to be sent.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The response message.</returns>
        public Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(requestUri))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(requestUri));
            }

            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            return _httpClient.PostAsync(BuildUri(requestUri), content, cancellationToken);
        }

        /// <summary>
        /// Posts data async.
        /// </summary>
        /// <typeparam name="T">The type of the resulting data.</typeparam>
        /// <param name="requestUri">The request URI (without host specification).</param>
        /// <param name="objectBody">The object to be serialized and sent.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public Task PostAsync<T>(string requestUri, T objectBody, CancellationToken cancellationToken = default)
            where T : class
        {
            if (string.IsNullOrWhiteSpace(requestUri))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(requestUri));
            }

            if (objectBody == null)
            {
                throw new ArgumentNullException(nameof(objectBody));
            }

            var data = new StringContent(_jsonSerializer.Serialize(objectBody), Encoding.UTF8, JsonMediaType);
            return _httpClient.PostAsync(BuildUri(requestUri), data, cancellationToken);
        }

        /// <summary>
        /// Puts data async.
        /// </summary>
        /// <param name="requestUri">The request URI (without host specification).</param>
        /// <param name="content">The content to be sent.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task result.</returns>
        public Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(requestUri))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(requestUri));
            }

            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            return _httpClient.PutAsync(BuildUri(requestUri), content, cancellationToken);
        }

        /// <summary>
        /// Puts data async.
        /// </summary>
        /// <param name="requestUri">The request URI (without host specification).</param>
        /// <param name="objectBody">The object to be serialized and sent.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task result.</returns>
        public Task PutAsync<T>(string requestUri, T objectBody, CancellationToken cancellationToken = default)
            where T : class
        {
            if (string.IsNullOrWhiteSpace(requestUri))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(requestUri));
            }

            if (objectBody == null)
            {
                throw new ArgumentNullException(nameof(objectBody));
            }

            var data = new StringContent(_jsonSerializer.Serialize(objectBody), Encoding.UTF8, JsonMediaType);

            return _httpClient.PutAsync(BuildUri(requestUri), data, cancellationToken);
        }

        /// <summary>
        /// Deletes data async.
        /// </summary>
        /// <param name="requestUri">The request URI (without host specification).</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result of the operation.</returns>
        public Task<HttpResponseMessage> DeleteAsync(string requestUri, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(requestUri))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(requestUri));
            }

            return _httpClient.DeleteAsync(BuildUri(requestUri), cancellationToken);
        }

        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
