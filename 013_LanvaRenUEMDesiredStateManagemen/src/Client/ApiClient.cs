using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Polly;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Client
{
    /// <summary>
    /// Sends the requests of the API classes over HTTP (JSON bodies) and deserializes the responses.
    /// The asynchronous calls run under <see cref="AsyncRetryPolicy"/> when one is set.
    /// </summary>
    public class ApiClient : ISynchronousClient, IAsynchronousClient, IDisposable
    {
        private static readonly HttpMethod PatchMethod = new HttpMethod("PATCH");

        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy { OverrideSpecifiedNames = false }
            }
        };

        private readonly HttpClient httpClient;
        private readonly bool disposeHttpClient;
        private readonly string baseUrl;
        private readonly ILogger logger;

        /// <summary>
        /// A client with an HttpClient of its own, released by <see cref="Dispose"/>.
        /// </summary>
        public ApiClient(string basePath, ILogger logger = null) : this(new HttpClient(), basePath, null, logger)
        {
            disposeHttpClient = true;
        }

        /// <summary>
        /// A client over the caller's HttpClient; the caller keeps it and its handler.
        /// </summary>
        public ApiClient(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger logger = null)
        {
            httpClient = client ?? throw new ArgumentNullException(nameof(client));
            baseUrl = basePath;
            this.logger = logger;
        }

        /// <summary>
        /// The policy the asynchronous calls run under (the API classes set their retry policy here).
        /// </summary>
        public AsyncPolicy<HttpResponseMessage> AsyncRetryPolicy { get; set; }

        public ApiResponse<T> Get<T>(string path, RequestOptions options, IReadableConfiguration configuration = null)
            => SendAsync<T>(HttpMethod.Get, path, options, configuration, null, CancellationToken.None).GetAwaiter().GetResult();

        public ApiResponse<T> Post<T>(string path, RequestOptions options, IReadableConfiguration configuration = null)
            => SendAsync<T>(HttpMethod.Post, path, options, configuration, null, CancellationToken.None).GetAwaiter().GetResult();

        public ApiResponse<T> Patch<T>(string path, RequestOptions options, IReadableConfiguration configuration = null)
            => SendAsync<T>(PatchMethod, path, options, configuration, null, CancellationToken.None).GetAwaiter().GetResult();

        public ApiResponse<T> Delete<T>(string path, RequestOptions options, IReadableConfiguration configuration = null)
            => SendAsync<T>(HttpMethod.Delete, path, options, configuration, null, CancellationToken.None).GetAwaiter().GetResult();

        public Task<ApiResponse<T>> GetAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default(CancellationToken))
            => SendAsync<T>(HttpMethod.Get, path, options, configuration, AsyncRetryPolicy, cancellationToken);

        public Task<ApiResponse<T>> PostAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default(CancellationToken))
            => SendAsync<T>(HttpMethod.Post, path, options, configuration, AsyncRetryPolicy, cancellationToken);

        public Task<ApiResponse<T>> PatchAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default(CancellationToken))
            => SendAsync<T>(PatchMethod, path, options, configuration, AsyncRetryPolicy, cancellationToken);

        public Task<ApiResponse<T>> DeleteAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default(CancellationToken))
            => SendAsync<T>(HttpMethod.Delete, path, options, configuration, AsyncRetryPolicy, cancellationToken);

        public void Dispose()
        {
            if (disposeHttpClient)
            {
                httpClient.Dispose();
            }
        }

        private async Task<ApiResponse<T>> SendAsync<T>(HttpMethod method, string path, RequestOptions options, IReadableConfiguration configuration, AsyncPolicy<HttpResponseMessage> policy, CancellationToken cancellationToken)
        {
            Uri uri = BuildUri(path, options, configuration);
            // A request message can be sent once only, so every attempt of the policy builds its own.
            Func<CancellationToken, Task<HttpResponseMessage>> send = token => httpClient.SendAsync(BuildRequest(method, uri, options), token);

            using (HttpResponseMessage response = policy == null
                ? await send(cancellationToken).ConfigureAwait(false)
                : await policy.ExecuteAsync(send, cancellationToken).ConfigureAwait(false))
            {
                string content = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                logger?.LogDebug("{Method} {Uri} answered {StatusCode}", method, uri, (int)response.StatusCode);

                T data = default(T);
                // Operations without a response model (typed object) return no data.
                if (response.IsSuccessStatusCode && typeof(T) != typeof(object) && !string.IsNullOrEmpty(content))
                {
                    data = JsonConvert.DeserializeObject<T>(content, SerializerSettings);
                }
                return new ApiResponse<T>(response.StatusCode, data, content);
            }
        }

        private Uri BuildUri(string path, RequestOptions options, IReadableConfiguration configuration)
        {
            var url = new StringBuilder(path);
            foreach (var pathParameter in options.PathParameters)
            {
                url.Replace("{" + pathParameter.Key + "}", Uri.EscapeDataString(pathParameter.Value));
            }

            string query = string.Join("&", options.QueryParameters.SelectMany(p => p.Value.Select(v => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(v))));
            if (query.Length > 0)
            {
                url.Append('?').Append(query);
            }

            // Without a base path the HttpClient's BaseAddress completes the address.
            string basePath = baseUrl ?? configuration?.BasePath;
            return basePath == null ? new Uri(url.ToString(), UriKind.Relative) : new Uri(basePath.TrimEnd('/') + url);
        }

        private static HttpRequestMessage BuildRequest(HttpMethod method, Uri uri, RequestOptions options)
        {
            var request = new HttpRequestMessage(method, uri);
            if (options.Data != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(options.Data, SerializerSettings), Encoding.UTF8, "application/json");
            }

            foreach (var header in options.HeaderParameters)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (request.Content != null)
                    {
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value[0]);
                    }
                }
                else
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return request;
        }
    }
}
