/*
 * Sends a batch of messages to the ingestion service as one JSON POST and turns the HTTP reply
 * into an IngestionBulkResponse. PostBulkAsync validates the request, then runs the send through a
 * Polly retry policy and wraps each attempt in a telemetry latency measure. Each attempt builds a
 * fresh HttpRequestMessage through CreateBulkRequest and takes an HttpClient from the supplied
 * delegate. The final response goes to CreateBulkResponseAsync, which emits counters and maps the
 * 207, 400, other success and other failure codes onto counts.
 */
using LanvaRen.UEM.IngestionService.Client.Request;
using LanvaRen.UEM.IngestionService.Client.Response;
using LanvaRen.UEM.Telemetry;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Polly;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.IngestionService.Client.V1 
{
    /// <summary>
    /// Class <c>IngestionClient</c> handles http traffic for performing ingestion bulk request
    /// </summary>
    public class IngestionClient : IIngestionClient
    {
        /// <summary>
        /// The constructors build this policy, but code in the same assembly can replace it;
        /// PostBulkAsync sends through whatever policy is set here.
        /// </summary>
        internal IAsyncPolicy<HttpResponseMessage> RetryPolicy { get; set; }

        /// <summary>
        /// The {0} placeholder takes the request's Endpoint, so endpoint "abc" gives
        /// "/ingestion/v1/bulk-ingest/abc".
        /// </summary>
        private const string BulkRequestPath = "/ingestion/v1/bulk-ingest/{0}";

        /// <summary>
        /// Responses with these codes are never retried; CreateBulkResponseAsync does not consult
        /// this list and maps statuses on its own.
        /// </summary>
        private static readonly List<int> SuccessCodes = new List<int> { 200 /* OK */, 201 /* Created */, 207 /* MULTI-STATUS */, 204 /* No Content */ };
        /// <summary>
        /// This counts retries after the first attempt, so a request is sent up to four times in
        /// total.
        /// </summary>
        private const int MaxRetryCount = 3;

        /// <summary>
        /// Outgoing message properties are written in snake_case, so PartitionKey becomes
        /// partition_key; Newtonsoft writes the byte[] Payload as a base64 string.
        /// </summary>
        private static readonly DefaultContractResolver ContractResolver = new DefaultContractResolver
        {
            NamingStrategy = new SnakeCaseNamingStrategy()
        };

        /// <summary>
        /// Invoked on every send attempt, so each retry asks the delegate for an HttpClient.
        /// </summary>
        private readonly Func<HttpClient> createClientFunc;

        /// <summary>
        /// Null when built through the one-argument constructor; CreateBulkRequest then adds no
        /// per-request User-Agent header.
        /// </summary>
        private readonly string userAgent;

        /// <summary>
        /// Null in that case too, so request URIs stay relative and must resolve against the
        /// HttpClient's BaseAddress.
        /// </summary>
        private readonly string baseUrl;

        /// <summary>
        /// HTTP client <c>IngestionClient</c> to handle various request
        /// </summary>
        /// <param name="createClientFunc"></param>
        /// <param name="userAgent"></param>
        internal IngestionClient(Func<HttpClient> createClientFunc, string userAgent, string baseUrl)
        {
            this.createClientFunc = createClientFunc;
            this.userAgent = userAgent;
            this.baseUrl = baseUrl;
            // Both registrations create a singleton, so this one policy serves every call.
            RetryPolicy = GetAsyncRetryPolicy();
        }

        /// <summary>
        /// HTTP client <c>IngestionClient</c> to handle various request
        /// </summary>
        /// <param name="createClientFunc"></param>
        internal IngestionClient(Func<HttpClient> createClientFunc)
        {
            this.createClientFunc = createClientFunc;
            RetryPolicy = GetAsyncRetryPolicy();
        }

        /// <summary>
        /// Handles getting response for batch requests
        /// </summary>
        /// <param name="bulkRequest"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>IngestionBulkResponse</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<IngestionBulkResponse> PostBulkAsync<TMessage>(IngestionBulkRequest<TMessage> bulkRequest, CancellationToken cancellationToken)
        {
            if (bulkRequest == null)
            {
                // nameof on a generic type yields its bare name, so the exception reports
                // "IngestionBulkRequest".
                throw new ArgumentNullException(nameof(IngestionBulkRequest<TMessage>));
            }

            // An empty array is rejected just like a null one, so the service never receives a
            // zero-item batch.
            if (bulkRequest.Items == null || bulkRequest.Items.Length == 0)
            {
                throw new ArgumentNullException(nameof(IngestionMessage<TMessage>));
            }

            // Only null or empty values are rejected here; a whitespace-only Endpoint, AccessToken
            // or CorrelationId passes.
            if (string.IsNullOrEmpty(bulkRequest.Endpoint))
            {
                throw new ArgumentNullException(nameof(bulkRequest.Endpoint));
            }

            if (string.IsNullOrEmpty(bulkRequest.AccessToken))
            {
                throw new ArgumentNullException(nameof(bulkRequest.AccessToken));
            }

            if (string.IsNullOrEmpty(bulkRequest.CorrelationId))
            {
                throw new ArgumentNullException(nameof(bulkRequest.CorrelationId));
            }

            // The policy re-runs the outer lambda on each retry, which builds a new request
            // message, because a sent HttpRequestMessage cannot be sent again; the latency measure
            // covers one attempt. The policy handles results only, so exceptions from SendAsync,
            // including cancellation, reach the caller unretried.
            var result = await RetryPolicy.ExecuteAsync(() => TelemetryBuilder.Publisher.MeasureAsync(
                                 () => createClientFunc().SendAsync(this.CreateBulkRequest(bulkRequest), cancellationToken), 
                                 TelemetryMetrics.IngestionApiLatency)).ConfigureAwait(false);

            // The item count fills the totals when the body gives none; for example, five items
            // rejected with 400 yield TotalCount 5 and FailedCount 5.
            return await CreateBulkResponseAsync(result, bulkRequest.Items.Length, bulkRequest.Endpoint).ConfigureAwait(false);
        }

        /// <summary>
        /// Create batch response based on multi status response codes
        /// </summary>
        /// <param name="response"></param>
        /// <returns>IngestionBulkResponse</returns>
        private static async Task<IngestionBulkResponse> CreateBulkResponseAsync(HttpResponseMessage response, int messageCount, string endpoint)
        {
            // Counts every submitted message, whatever the outcome.
            TelemetryBuilder.Publisher.IncrementCounter(TelemetryMetrics.IngestionMessageCount,
                messageCount,
                tags: $"endpoint:{endpoint}");

            TelemetryBuilder.Publisher.IncrementCounter(TelemetryMetrics.IngestionApiCount,
                tags: $"http-status-code:{(int)response.StatusCode},endpoint:{endpoint}");

            // For 207 the counts come from the service body; only AcceptedCount feeds the success
            // counter, and no failure counter is emitted.
            if (response.StatusCode == (HttpStatusCode)207)
            {
                var multiResponse = JsonConvert.DeserializeObject<IngestionBulkResponse>(await response.Content.ReadAsStringAsync());
                // The status comes from the HTTP reply, overwriting anything the body deserialized
                // into this property.
                multiResponse.HttpStatusCode = response.StatusCode;
                TelemetryBuilder.Publisher.IncrementCounter(TelemetryMetrics.IngestionSuccessCount,
                multiResponse.AcceptedCount,
                tags: $"endpoint:{endpoint}");
                return multiResponse;
            }

            // For 400 the body is read as an ErrorResponse, and the whole batch is counted as
            // failed.
            if (HttpStatusCode.BadRequest.Equals(response.StatusCode))
            {
                var badRequestResponse = JsonConvert.DeserializeObject<ErrorResponse>(await response.Content.ReadAsStringAsync());

                TelemetryBuilder.Publisher.IncrementCounter(
                    TelemetryMetrics.IngestionFailureCount,
                    messageCount,
                    tags: $"endpoint:{endpoint}");

                return new IngestionBulkResponse
                {
                    HttpStatusCode = response.StatusCode,
                    Error = badRequestResponse,
                    FailedCount = messageCount,
                    TotalCount = messageCount
                };
            }

            // For any other code, the whole batch is treated as having succeeded or failed
            // together.
            var multiStatusResponse = new IngestionBulkResponse
            {
                HttpStatusCode = response.StatusCode,
                TotalCount = messageCount
            };

            // IsSuccessStatusCode covers 200 through 299, so 201 or 204 marks every message
            // accepted, while 401, 404, or a 503 still present after the last retry marks every
            // message failed.
            if (response.IsSuccessStatusCode)
            {
                multiStatusResponse.AcceptedCount = messageCount;
                TelemetryBuilder.Publisher.IncrementCounter(TelemetryMetrics.IngestionSuccessCount,
                        messageCount,
                        tags: $"endpoint:{endpoint}");
            }
            else
            {
                multiStatusResponse.FailedCount = messageCount;
                TelemetryBuilder.Publisher.IncrementCounter(TelemetryMetrics.IngestionFailureCount,
                        messageCount,
                        tags: $"endpoint:{endpoint}");
            }

            return multiStatusResponse;
        }

        /// <summary>
        /// Returns the IAsyncPolicy<HttpResponseMessage>
        /// Where the policy will perform retry on
        /// Transient errors retrun http code like 5XX, request throttling 429
        /// </summary>
        /// <returns>IAsyncPolicy<HttpResponseMessage></returns>
        private static IAsyncPolicy<HttpResponseMessage> GetAsyncRetryPolicy()
        {
            // A response is retried only if its code is outside SuccessCodes and ShouldRetry
            // accepts it, with a fixed one-second wait between attempts. After the third retry,
            // the last response is returned to PostBulkAsync instead of throwing.
            return Policy.HandleResult<HttpResponseMessage>(x => !SuccessCodes.Contains((int)x.StatusCode) && ShouldRetry(x))
                          .WaitAndRetryAsync(MaxRetryCount, t => TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// A condition to decide whether to do retry policies
        /// 1. For retry count 3 with a fixed wait of one second
        /// 2. Any status code >=500 
        /// 3. Any status code 429 request throttle
        /// 4. Status code 408 request timeout
        /// </summary>
        /// <param name="response"></param>
        /// <returns>Bool.</returns>
        private static bool ShouldRetry(HttpResponseMessage response)
        {
            // 500 and above, 429 and 408 are retried.
            return (int)response.StatusCode >= 500 || response.StatusCode == (HttpStatusCode)429 || response.StatusCode == HttpStatusCode.RequestTimeout;
        }

        /// <summary>
        /// Creates an http request message, composes a json string of the body
        /// </summary>
        /// <param name="bulkRequest"></param>
        /// <returns></returns>
        private HttpRequestMessage CreateBulkRequest<TMessage>(IngestionBulkRequest<TMessage> bulkRequest)
        {
            HttpRequestMessage requestMessage = null;

            // Prefer using the Uri if it's available.
            if (!string.IsNullOrEmpty(baseUrl))
            {
                requestMessage = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(baseUrl), string.Format(BulkRequestPath, bulkRequest.Endpoint)));
            }
            else
            {
                // A relative URI only works if the HttpClient has a BaseAddress, as the
                // two-argument registration sets.
                requestMessage = new HttpRequestMessage(HttpMethod.Post, string.Format(BulkRequestPath, bulkRequest.Endpoint));
            }            
            
            //Use TryAddWithoutValidation for non standard headers
            //https://stackoverflow.com/questions/36476068/httpclient-system-net-http-headers-defaultrequestheaders-httpclient-does-not-co
            requestMessage.Headers.TryAddWithoutValidation("Authorization", new AuthenticationHeaderValue("Bearer", bulkRequest.AccessToken).ToString());
            
            // One correlation ID covers the whole batch, while each message also carries its own
            // Guid in the body.
            requestMessage.Headers.TryAddWithoutValidation("X-Correlation-ID", bulkRequest.CorrelationId);
            
            if (!string.IsNullOrEmpty(userAgent))
            {
                // Only set when a userAgent was passed to the three-argument constructor.
                requestMessage.Headers.TryAddWithoutValidation("User-Agent", userAgent);
            }

            // The body is the JSON array of items alone; the token, endpoint and correlation ID
            // travel in the URL and headers instead.
            requestMessage.Content = new StringContent(
                JsonConvert.SerializeObject(bulkRequest.Items, new JsonSerializerSettings { ContractResolver = ContractResolver }),
                Encoding.UTF8,
                "application/json");

            return requestMessage;
        }
    }
}
