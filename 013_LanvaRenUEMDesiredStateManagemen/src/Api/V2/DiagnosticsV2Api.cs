/*
 * Sends one POST request that fetches diagnostic details for a user's device, in blocking and
 * awaitable forms. Each constructor settles a configuration and sets the synchronous and
 * asynchronous clients; most merge the given settings with the global instance, build one
 * ApiClient and attach a Polly retry policy to it. Every call builds a RequestOptions with
 * content-type, accept, tenant and optional API-key headers plus the two path identifiers, sends
 * it through Client or AsynchronousClient, and hands the response to ExceptionFactory, which
 * decides whether to throw. The retry policy retries transport errors, timeouts and some server
 * errors with jittered back-off, and can wrap an inner policy that waits as long as a 429 reply's
 * Retry-After asks. Configuration, the clients and ExceptionFactory are public settable
 * properties, so replacing them after construction changes every later call.
 */
using System;
using System.Threading.Tasks;
using Polly;
using System.Threading;
using System.Net;
using System.Net.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class DiagnosticsV2Api : IDisposable, IDiagnosticsV2Api, IDiagnosticsV2ApiAsync, IApiAccessor
    {
        /// <summary>
        /// Backing field for ExceptionFactory. The initial delegate returns null for every
        /// response, which means no exception is thrown, but every constructor replaces it with the
        /// configuration's default factory.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <returns></returns>
        public DiagnosticsV2Api() : this((string) null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="basePath">The base path.</param>
        /// <returns></returns>
        public DiagnosticsV2Api(String basePath, ILogger<DiagnosticsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // The global configuration is merged with one that carries only the given base path;
            // the merged result supplies the base path for ApiClient here and is passed along with
            // every request later.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );
            // One ApiClient object is assigned to both Client and AsynchronousClient, so Dispose
            // releases the single instance behind both; it must exist before the retry policy is
            // attached at the end of the constructor.
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // Attached last because it needs ApiClient; supportRetryAfterStatus decides whether
            // the 429 policy is wrapped inside the default one.
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsV2Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        /// <returns></returns>
        public DiagnosticsV2Api(Client.Configuration configuration, ILogger<DiagnosticsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Checked before merging so a missing configuration fails here, with the parameter
            // name, instead of later inside the merge or during a request.
            if (configuration == null) throw new ArgumentNullException("configuration");

            // Same merge as in the base-path constructor, but all of the caller's settings take
            // part, not only the base path.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsV2Api"/> class
        /// using a HttpClient
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <returns></returns>
        public DiagnosticsV2Api(HttpClient client, HttpClientHandler handler = null, ILogger<DiagnosticsV2Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsV2Api"/> class
        /// using a HttpClient and a basePath
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="basePath">The base path.</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <returns></returns>
        public DiagnosticsV2Api(HttpClient client, String basePath, HttpClientHandler handler = null, ILogger<DiagnosticsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // The caller's HttpClient is required, while the handler may stay null.
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );
            // The caller's HttpClient and optional handler go to ApiClient together with the
            // merged base path; the retry policy is then attached to this ApiClient, not to the
            // HttpClient itself.
            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsV2Api"/> class
        /// using a HttpClient and a Configuration object
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// /// <param name="configuration">An instance of Configuration</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <returns></returns>
        public DiagnosticsV2Api(HttpClient client, Client.Configuration configuration, HttpClientHandler handler = null, ILogger<DiagnosticsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Configuration is checked before client, so when both are null the configuration
            // error is the one reported.
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsV2Api"/> class
        /// using a client interface, asyncClient interface and a Configuration object
        /// </summary>
        /// <param name="client">An instance of HttpServiceClient interface</param>
        /// <param name="asyncClient">An instance of HttpAsyncClient interface</param>
        /// <param name="configuration">An instance of IReadableConfiguration interface</param>
        /// <returns></returns>
        public DiagnosticsV2Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<DiagnosticsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Each null check throws before any property is assigned. The injected clients and
            // configuration are then stored as given, with no merge with the global configuration,
            // and ApiClient keeps its null initial value, so Dispose leaves the lifetime of these
            // clients to the caller.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (ApiClient != null) ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            // Disposes only an ApiClient this object created or one later assigned to the
            // property; the null-conditional call makes this a no-op when ApiClient is null.
            this.ApiClient?.Dispose();
        }

        /// <summary>
        /// Holds the ApiClient if created
        /// </summary>
        public ApiClient ApiClient { get; set; } = null;

        /// <summary>
        /// The client for accessing this underlying API asynchronously.
        /// </summary>
        public IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// The client for accessing this underlying API synchronously.
        /// </summary>
        public ISynchronousClient Client { get; set; }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        /// <value>The base path</value>
        public String GetBasePath()
        {
            // Reads Configuration, which is the merged configuration or the injected one, so
            // assigning a new Configuration after construction changes the value returned here.
            return this.Configuration.BasePath;
        }

        /// <summary>
        /// Gets or sets the configuration object
        /// </summary>
        /// <value>An instance of the Configuration</value>
        public IReadableConfiguration Configuration { get; set; }

        /// <summary>
        /// Provides a factory method hook for the creation of exceptions.
        /// </summary>
        public Client.ExceptionFactory ExceptionFactory
        {
            get
            {
                // Invoking a multicast delegate returns only its last handler's result, so an
                // exception built by an earlier handler would be lost. The getter refuses such
                // delegates instead, and because every call reads this property, the error
                // surfaces on the next request rather than at assignment.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // Null is accepted and turns the exception check off, so every response is then
            // returned to the caller whatever its status.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Retrieves diagnostics information for a specific device
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">The 128-bit Universally Unique Identifier (UUID) in its standard canonical representation (see [IETF RFC-4122](https://datatracker.ietf.org/doc/html/rfc4122)). In the implementation, a UUIDv4 identifier should be generated by DICE, identify the end-user profile, and can be used within multiple DSM services.</param>
        /// <param name="deviceUuid">The 128-bit Universally Unique Identifier (UUID) in its standard canonical representation (see [IETF RFC-4122](https://datatracker.ietf.org/doc/html/rfc4122)). In the implementation, a UUIDv4 identifier should be generated by DICE, identify the end-user device&#x27;s operating system, and can be used only within DSM services.</param>
        /// <param name="uemTenantUuid">The 128-bit Universally Unique Identifier (UUID) in its standard canonical representation (see [IETF RFC-4122](https://datatracker.ietf.org/doc/html/rfc4122)). The tenant associated with this identifier is the UEM tenant to which the device belongs.</param>
        /// <param name="diagnosticsRequestV2Model">The request body to retrieve available diagnostic details for the device. (optional)</param>
        /// <returns>DiagnosticsResponseV2Model</returns>
        public DiagnosticsResponseV2Model GetDiagnosticsInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, DiagnosticsRequestV2Model diagnosticsRequestV2Model = default(DiagnosticsRequestV2Model))
        {
            // Returns only the deserialized body; the status code and headers in the ApiResponse
            // are dropped, and exceptions thrown by the factory in GetDiagnosticsInfoWithHttpInfo
            // pass straight through.
            ApiResponse<DiagnosticsResponseV2Model> localVarResponse = GetDiagnosticsInfoWithHttpInfo(userUuid, deviceUuid, uemTenantUuid, diagnosticsRequestV2Model);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Retrieves diagnostics information for a specific device
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">The 128-bit Universally Unique Identifier (UUID) in its standard canonical representation (see [IETF RFC-4122](https://datatracker.ietf.org/doc/html/rfc4122)). In the implementation, a UUIDv4 identifier should be generated by DICE, identify the end-user profile, and can be used within multiple DSM services.</param>
        /// <param name="deviceUuid">The 128-bit Universally Unique Identifier (UUID) in its standard canonical representation (see [IETF RFC-4122](https://datatracker.ietf.org/doc/html/rfc4122)). In the implementation, a UUIDv4 identifier should be generated by DICE, identify the end-user device&#x27;s operating system, and can be used only within DSM services.</param>
        /// <param name="uemTenantUuid">The 128-bit Universally Unique Identifier (UUID) in its standard canonical representation (see [IETF RFC-4122](https://datatracker.ietf.org/doc/html/rfc4122)). The tenant associated with this identifier is the UEM tenant to which the device belongs.</param>
        /// <param name="diagnosticsRequestV2Model">The request body to retrieve available diagnostic details for the device. (optional)</param>
        /// <returns>ApiResponse of DiagnosticsResponseV2Model</returns>
        public ApiResponse<DiagnosticsResponseV2Model> GetDiagnosticsInfoWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, DiagnosticsRequestV2Model diagnosticsRequestV2Model = default(DiagnosticsRequestV2Model))
        {
            // A fresh RequestOptions per call keeps headers and parameters from carrying over
            // between requests made on the same instance.
            RequestOptions localVarRequestOptions = new RequestOptions();

            String[] localVarHttpContentTypes = new String[] {
                "application/json"
            };
            // SelectHeaderContentType chooses from the listed types; when it returns null, no
            // Content-Type header is added.
            String localVarHttpContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(localVarHttpContentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String[] localVarHttpHeaderAccepts = new String[] {
                "application/json",
                "application/problem+json"
            };
            // The Accept list includes application/problem+json, so error replies in that format
            // are accepted too. A null choice again means no header is added.
            String localVarHttpHeaderAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // The keys match the {user-uuid} and {device-uuid} placeholders in the path passed to
            // Post, where the client substitutes the string forms of the GUIDs.
            localVarRequestOptions.PathParameters.Add("user-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(userUuid)); // path parameter
            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid)); // path parameter
            // The tenant identifier travels as a header, not in the path, so it never appears in
            // the URL.
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            // The body is optional; a null model is passed on as it is, and the client decides how
            // such a request is sent.
            localVarRequestOptions.Data = diagnosticsRequestV2Model;
            // The key header is added only when the configuration yields a non-empty value for
            // DsmDiagnostics, so requests without a configured key carry no such header. The
            // lookup runs twice, once to test the value and once to add it.
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmDiagnostics")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmDiagnostics", this.Configuration.GetApiKeyWithPrefix("DsmDiagnostics"));
            }

            // make the HTTP request

            var localVarResponse = this.Client.Post<DiagnosticsResponseV2Model>("/v2/users/{user-uuid}/devices/{device-uuid}/diagnostics", localVarRequestOptions, this.Configuration);
            // After the POST returns, the response is offered to ExceptionFactory under the
            // operation name GetDiagnosticsInfo. A non-null result is thrown; otherwise the full
            // response is returned, error statuses included if the factory lets them pass.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetDiagnosticsInfo", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Retrieves diagnostics information for a specific device
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">The 128-bit Universally Unique Identifier (UUID) in its standard canonical representation (see [IETF RFC-4122](https://datatracker.ietf.org/doc/html/rfc4122)). In the implementation, a UUIDv4 identifier should be generated by DICE, identify the end-user profile, and can be used within multiple DSM services.</param>
        /// <param name="deviceUuid">The 128-bit Universally Unique Identifier (UUID) in its standard canonical representation (see [IETF RFC-4122](https://datatracker.ietf.org/doc/html/rfc4122)). In the implementation, a UUIDv4 identifier should be generated by DICE, identify the end-user device&#x27;s operating system, and can be used only within DSM services.</param>
        /// <param name="uemTenantUuid">The 128-bit Universally Unique Identifier (UUID) in its standard canonical representation (see [IETF RFC-4122](https://datatracker.ietf.org/doc/html/rfc4122)). The tenant associated with this identifier is the UEM tenant to which the device belongs.</param>
        /// <param name="diagnosticsRequestV2Model">The request body to retrieve available diagnostic details for the device. (optional)</param>
        /// <returns>Task of DiagnosticsResponseV2Model</returns>
        public async System.Threading.Tasks.Task<DiagnosticsResponseV2Model> GetDiagnosticsInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, DiagnosticsRequestV2Model diagnosticsRequestV2Model = default(DiagnosticsRequestV2Model), System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context; as in the blocking form, only Data is returned.
            ApiResponse<DiagnosticsResponseV2Model> localVarResponse = await GetDiagnosticsInfoWithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, diagnosticsRequestV2Model, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Retrieves diagnostics information for a specific device
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">The 128-bit Universally Unique Identifier (UUID) in its standard canonical representation (see [IETF RFC-4122](https://datatracker.ietf.org/doc/html/rfc4122)). In the implementation, a UUIDv4 identifier should be generated by DICE, identify the end-user profile, and can be used within multiple DSM services.</param>
        /// <param name="deviceUuid">The 128-bit Universally Unique Identifier (UUID) in its standard canonical representation (see [IETF RFC-4122](https://datatracker.ietf.org/doc/html/rfc4122)). In the implementation, a UUIDv4 identifier should be generated by DICE, identify the end-user device&#x27;s operating system, and can be used only within DSM services.</param>
        /// <param name="uemTenantUuid">The 128-bit Universally Unique Identifier (UUID) in its standard canonical representation (see [IETF RFC-4122](https://datatracker.ietf.org/doc/html/rfc4122)). The tenant associated with this identifier is the UEM tenant to which the device belongs.</param>
        /// <param name="diagnosticsRequestV2Model">The request body to retrieve available diagnostic details for the device. (optional)</param>
        /// <returns>Task of ApiResponse (DiagnosticsResponseV2Model)</returns>
        public async System.Threading.Tasks.Task<ApiResponse<DiagnosticsResponseV2Model>> GetDiagnosticsInfoWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, DiagnosticsRequestV2Model diagnosticsRequestV2Model = default(DiagnosticsRequestV2Model), System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {

            // Builds the same request as GetDiagnosticsInfoWithHttpInfo, so the two must be kept
            // in step whenever headers, parameters or the path change.
            RequestOptions localVarRequestOptions = new RequestOptions();

            String[] localVarHttpContentTypes = new String[] {
                "application/json"
            };
            String localVarHttpContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(localVarHttpContentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String[] localVarHttpHeaderAccepts = new String[] {
                "application/json",
                "application/problem+json"
            };
            String localVarHttpHeaderAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(userUuid)); // path parameter
            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid)); // path parameter
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = diagnosticsRequestV2Model;
            // Same conditional API-key header as in the blocking form, with the same double
            // lookup.
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmDiagnostics")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmDiagnostics", this.Configuration.GetApiKeyWithPrefix("DsmDiagnostics"));
            }

            // make the HTTP request

            var localVarResponse = await this.AsynchronousClient.PostAsync<DiagnosticsResponseV2Model>("/v2/users/{user-uuid}/devices/{device-uuid}/diagnostics", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // The cancellation token reaches only PostAsync. Once the response is back, the
            // factory check runs exactly as in the blocking form, under the same operation name.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetDiagnosticsInfo", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Create and configure the default AsyncPolicy for the client retry
        /// </summary>
        /// <param name="logger"> The logger used for creating the policy</param>
        /// <remarks>Create policy defaults to retry exceptions or null responses</remarks>
        /// <returns>AsyncPolicy HttpResponseMessage</returns>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(
            ILogger logger,
            bool supportRetryAfterStatus = false)
        {
            // Handled outcomes are HttpRequestException; a TaskCanceledException, directly or as
            // an inner exception, whose own token reports no cancellation, so a cancellation
            // requested through that token is not retried; status codes of 500 and above or equal
            // to 408; and Polly timeout rejections, so 500, 502, 503 and 504 are retried. Up to
            // three retries follow the first attempt.
            var policy = Policy.Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500
                    || response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
                .Or<Polly.Timeout.TimeoutRejectedException>()
                .WaitAndRetryAsync(Polly.Contrib.WaitAndRetry.Backoff.DecorrelatedJitterBackoffV2(
                 medianFirstRetryDelay: TimeSpan.FromSeconds(1),
                 retryCount: 3,
                 seed: Environment.TickCount), (result, timeSpan, retryCount, context) =>
                 {
                     // timeSpan is a delay from DecorrelatedJitterBackoffV2: three randomised
                     // delays around a one-second median first delay, seeded from
                     // Environment.TickCount when the policy is built. When an exception triggered
                     // the retry, result.Result is null and the status logs as empty; a null
                     // logger means nothing is logged.
                     logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                     // The callback only logs, so it completes synchronously with an already
                     // finished task.
                     return Task.CompletedTask;
                 });

            // Without the flag, a 429 reply is matched by no policy here and goes straight back to
            // the caller.
            if (supportRetryAfterStatus)
            {
                // The inner policy retries a null response or a 429 up to three times. A null
                // response counts too; GetRetryAfterDuration then finds no header and waits the
                // 10-second default.
                var retryAfterPolicy = Policy.HandleResult<HttpResponseMessage>(
                    response => response == null || response.StatusCode == (HttpStatusCode)429)
                    .WaitAndRetryAsync(
                        3,
                        (retryCount, response, context) =>
                        {
                            // For example, a reply with Retry-After: 5 gives 5 seconds, while a
                            // 429 reply without Retry-After waits 10 seconds.
                            var delay = GetRetryAfterDuration(response);
                            // Rebuilding the TimeSpan from TotalSeconds keeps the same length;
                            // this is the sleep before the next inner attempt.
                            return TimeSpan.FromSeconds(delay.TotalSeconds);
                        },
                        (result, timeSpan, retryCount, context) =>
                        {
                            // Uses the same message format as the outer policy, so both kinds of
                            // retry appear alike in the log.
                            logger?.LogInformation(
                                "Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                                result.Result?.StatusCode,
                                timeSpan.Seconds,
                                retryCount);
                            return Task.CompletedTask;
                        });

                // WrapAsync places the 429 policy inside the transient one, and each outer attempt
                // runs the inner policy with its own three retries. A persistent 429 is returned
                // after four tries, since 429 is not 500 or above. A later 503 makes the outer policy
                // start a fresh inner round, so the worst case is 4 outer × 4 inner = 16 requests.
                return policy.WrapAsync(retryAfterPolicy);
            }

            // Without the flag, only the transient policy is returned.
            return policy;
        }

        /// <summary>
        /// Get the value of retryAfter header if present in response
        /// </summary>
        /// <param name="response"> The response object of the caller function</param>
        /// <returns>TimeSpan object as calculated in seconds</returns>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            // The 10-second default covers a missing response, a reply without Retry-After, and a
            // delta of one second or less.
            TimeSpan duration = TimeSpan.FromSeconds(10);
            // Each null-conditional step stops at the first missing piece, so a null
            // DelegateResult, a null Result or null headers all yield null and lead to the
            // default.
            var retryAfter = response?.Result?.Headers?.RetryAfter;
            if (retryAfter != null)
            {
                if (retryAfter.Date != null)
                {
                    // The date form waits until that moment, measured against the current UTC
                    // time; for example, a date 20 seconds ahead gives about 20 seconds.
                    return retryAfter.Date.Value - DateTime.UtcNow;
                }
                else if (retryAfter.Delta.GetValueOrDefault(duration).TotalSeconds > 1)
                {
                    // Reached only when the delta exceeds one second. Retry-After: 30 returns 30
                    // seconds, while Retry-After: 1 fails the strict test and falls to the default
                    // below. A header with neither a date nor a delta also ends here, because
                    // GetValueOrDefault supplies the 10-second default.
                    return retryAfter.Delta.GetValueOrDefault(duration);
                }
            }
            return duration;
        }

    }
}
