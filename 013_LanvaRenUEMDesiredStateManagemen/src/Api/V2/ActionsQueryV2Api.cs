/*
 * Sends a tenant-scoped POST to /v2/actions/query and returns the bulk result, through a blocking
 * path and an awaitable path that build the same request. Each constructor either builds one
 * ApiClient from settings merged with GlobalConfiguration.Instance, or stores caller-supplied
 * clients and configuration as given. The ApiClient it builds gets a Polly retry policy made here.
 * That policy retries transport failures, timeouts, 408 and 5xx with jittered backoff, and on
 * request wraps an inner policy that retries 429 or null responses after the server's Retry-After
 * delay. After every call the ExceptionFactory hook decides whether the response is turned into a
 * thrown exception.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;
using System.Net.Http;
using Polly;
using System.Net.Http.Headers;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class ActionsQueryV2Api : IDisposable, IActionsQueryV2Api, IActionsQueryV2ApiAsync, IApiAccessor
    {
        /// <summary>
        /// The initial hook returns null for every response, so nothing would be thrown; every
        /// constructor replaces it with Configuration.DefaultExceptionFactory.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsQueryV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="logger"></param>
        /// <returns></returns>

        public ActionsQueryV2Api() : this((string)null)
        {
        }
        /// <summary>
        /// The parameterless constructor arrives here with a null basePath; the ApiClient is built
        /// from the merged configuration's BasePath, not from the argument directly.
        /// </summary>
        public ActionsQueryV2Api(string basePath, ILogger<ActionsQueryV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );
            this.ApiClient = new Client.ApiClient(this.Configuration.BasePath, logger);
            // One ApiClient instance serves as both the synchronous and the asynchronous client,
            // and Dispose later disposes it.
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // With supportRetryAfterStatus false the client gets only the transient-error policy,
            // and 429 responses are not retried.
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsQueryV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public ActionsQueryV2Api(Client.Configuration configuration, ILogger<ActionsQueryV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // A null configuration is rejected before anything is merged or built.
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new Client.ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsQueryV2Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="handler"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public ActionsQueryV2Api(HttpClient client, HttpClientHandler handler = null, ILogger<ActionsQueryV2Api> logger = null, bool supportRetryAfterStatus = false): this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        public ActionsQueryV2Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<ActionsQueryV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );
            // The caller's HttpClient and optional handler are wrapped rather than a new one
            // created; Dispose still calls ApiClient.Dispose.
            this.ApiClient = new Client.ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsQueryV2Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="handler"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public ActionsQueryV2Api(HttpClient client, Client.Configuration configuration, HttpClientHandler handler = null, ILogger<ActionsQueryV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Configuration is checked before client, so when both are null the exception names
            // configuration.
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new Client.ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsQueryV2Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public ActionsQueryV2Api(
          ISynchronousClient client,
          IAsynchronousClient asyncClient,
          IReadableConfiguration configuration,
          ILogger<ActionsQueryV2Api> logger = null,
          bool supportRetryAfterStatus = false
          )
        {
            // The order of these checks decides which parameter name is reported when several are
            // null.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // The supplied clients and configuration are stored as they are, with no merge with
            // GlobalConfiguration.Instance. ApiClient stays null, so Dispose leaves these clients
            // to the caller.
            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            // Injected clients still get the default exception factory, so error handling matches
            // the other constructors.
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (this.ApiClient != null)
            {
                this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
            }
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            // Null-conditional because the interface-based constructor never sets ApiClient; only
            // a client this class built or wrapped is disposed.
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
            // Reads Configuration, which for most constructors is the merged result rather than
            // the raw basePath argument.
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
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ExceptionFactory ExceptionFactory
        {
            get
            {
                // A multicast delegate would run every handler, but only the last one's returned
                // exception would be seen, so reading such a value throws instead; a null factory
                // is returned as is.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // The setter accepts any value, including null or a multicast delegate; the check runs
            // on each read instead.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Returns output of a list of actions requests
        /// This api returns output of a list of actions requests. Refer notes for usage instructions. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">uuid of the uem tenant</param>
        /// <param name="actionsQueryV2Request"></param>
        /// <returns>ActionsQueryBulkResponseV2Model</returns>
        public ActionsQueryBulkResponseV2Model ActionsQueryV2(Guid uemTenantUuid, ActionsQueryV2Request actionsQueryV2Request)
        {
            // Only Data is returned, so the response's status code and headers are dropped;
            // ActionsQueryV2WithHttpInfo keeps them.
            ApiResponse<ActionsQueryBulkResponseV2Model> localVarResponse = ActionsQueryV2WithHttpInfo(uemTenantUuid, actionsQueryV2Request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Returns output of a list of actions requests
        /// This api returns output of a list of actions requests. Refer notes for usage instructions. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">uuid of the uem tenant</param>
        /// <param name="actionsQueryV2Request"></param>
        /// <returns>ApiResponse of ActionsQueryBulkResponseV2Model</returns>
        public ApiResponse<ActionsQueryBulkResponseV2Model> ActionsQueryV2WithHttpInfo(Guid uemTenantUuid, ActionsQueryV2Request actionsQueryV2Request)
        {
            // verify the required parameter 'actionsQueryV2Request' is set
            if (actionsQueryV2Request == null)
                throw new ApiException(400, "Missing required parameter 'actionsQueryV2Request' when calling ActionsQueryV2Api->ActionsQueryV2");

            // New options are built on every call, so headers from one request never carry over to
            // the next.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
                    "application/json"
                };
            // Both plain JSON and problem+json are offered, so error bodies in problem-details
            // form are also accepted.
            String[] _accepts = new String[] {
                    "application/json"
                    ,"application/problem+json"
                    };

            // to determine the Content-Type header
            String localVarHttpContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            // The header is added only when SelectHeaderContentType returns a value.
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            // to determine the Accept header
            String localVarHttpHeaderAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // The tenant goes in the uem-tenant-uuid header rather than in the path or body,
            // formatted by ParameterToString.
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            // The request model becomes the POST body, which the client serializes.
            localVarRequestOptions.Data = actionsQueryV2Request;
            // The DsmQuery key header is sent only when Configuration yields a non-empty prefixed
            // key; otherwise the request goes without it.
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            ApiResponse<ActionsQueryBulkResponseV2Model> localVarResponse = this.Client.Post<ActionsQueryBulkResponseV2Model>("/v2/actions/query", localVarRequestOptions, this.Configuration);
            // Reading ExceptionFactory throws InvalidOperationException for a multicast delegate.
            // When the factory returns null, the response goes back to the caller unchanged,
            // whatever its status.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("ActionsQueryV2", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Returns output of a list of actions requests
        /// This api returns output of a list of actions requests. Refer notes for usage instructions. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">uuid of the uem tenant</param>
        /// <param name="actionsQueryV2Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ActionsQueryBulkResponseV2Model</returns>
        public async System.Threading.Tasks.Task<ActionsQueryBulkResponseV2Model> ActionsQueryV2Async(Guid uemTenantUuid, ActionsQueryV2Request actionsQueryV2Request, System.Threading.CancellationToken cancellationToken = default)
        {
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context; as in the blocking method, only Data is returned.
            ApiResponse<ActionsQueryBulkResponseV2Model> localVarResponse = await ActionsQueryV2WithHttpInfoAsync(uemTenantUuid, actionsQueryV2Request, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Returns output of a list of actions requests
        /// This api returns output of a list of actions requests. Refer notes for usage instructions. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">uuid of the uem tenant</param>
        /// <param name="actionsQueryV2Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (ActionsQueryBulkResponseV2Model)</returns>
        public async System.Threading.Tasks.Task<ApiResponse<ActionsQueryBulkResponseV2Model>> ActionsQueryV2WithHttpInfoAsync(Guid uemTenantUuid, ActionsQueryV2Request actionsQueryV2Request, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'actionsQueryV2Request' is set
            if (actionsQueryV2Request == null)
                throw new ApiException(400, "Missing required parameter 'actionsQueryV2Request' when calling ActionsQueryV2Api->ActionsQueryV2");

            // Builds the same headers and body as the synchronous method, so the two paths send
            // identical requests.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
                    "application/json"
                };
            String[] _accepts = new String[] {
                    "application/json"
                    ,"application/problem+json"
                    };

            // to determine the Content-Type header
            String localVarHttpContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            // to determine the Accept header
            String localVarHttpHeaderAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = actionsQueryV2Request;
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            ApiResponse<ActionsQueryBulkResponseV2Model> localVarResponse = await this.AsynchronousClient.PostAsync<ActionsQueryBulkResponseV2Model>("/v2/actions/query", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // The cancellationToken has already been passed to PostAsync, and the factory check
            // below is the same as in the synchronous path.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("ActionsQueryV2", localVarResponse);
                if (exception != null) throw exception;
            }

            // The full ApiResponse is returned, keeping status and headers for callers that need
            // them.
            return localVarResponse;
        }
        /// <summary>
        /// Gets the default <see cref="Polly.AsyncPolicy{T}"/> which handles transient http errors:
        /// <br/> <br/> 
        /// Http errors:
        /// <br/>
        /// HttpRequestExceptions that are not caused by user-cancellation of the request.
        /// <br/>
        /// Http responses with status code 408 (Request Timeout)
        /// <br/>
        /// Http responses with status code >= 500
        /// <br/><br/>
        /// Timeouts:
        /// <br/>
        /// Timeouts configured via <see cref="Polly.Timeout.TimeoutPolicy"/>, throwing <see cref="Polly.Timeout.TimeoutRejectedException"/>.  
        /// <br/><br/>
        /// This policy implements a decorrelated jitter backoff delay-and-retry strategy,
        /// with a base delay of 1s, and up to 3 retries (4 attempts).
        /// </summary>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        private static Polly.AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, Boolean supportRetryAfterStatus = false)
        {
            // Four conditions trigger a retry: an HttpRequestException, a TaskCanceledException
            // (also when nested) whose own CancellationToken reports no cancellation request, a
            // 408 or any status of 500 and above, or Polly's TimeoutRejectedException. Delays come
            // from DecorrelatedJitterBackoffV2 with a 1 s median first delay and 3 retries, so at
            // most 4 attempts. Seeding with Environment.TickCount varies the jitter between policy
            // instances.
            var defaultRetryPolicy = Polly.Policy
                    .Handle<HttpRequestException>() // This includes System.Net.Http.HttpRequestException.
                    .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested) // TaskCanceledException (see https://github.com/dotnet/runtime/issues/21965).
                    .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500 || response.StatusCode == System.Net.HttpStatusCode.RequestTimeout) // Error 5xx or 408
                    .Or<Polly.Timeout.TimeoutRejectedException>() // Thrown by Polly's TimeoutPolicy.
                    .WaitAndRetryAsync(
                        Polly.Contrib.WaitAndRetry.Backoff.DecorrelatedJitterBackoffV2(
                            medianFirstRetryDelay: TimeSpan.FromSeconds(1),
                            retryCount: 3,
                            seed: Environment.TickCount
                        ), (result, timeSpan, retryCount, context) =>
                        {
                            // result.Result is null when the failure was an exception, so the
                            // status logs as empty. timeSpan.Seconds is only the whole-seconds
                            // component, so a 1.8 s delay logs as 1.
                            logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                            return Task.CompletedTask;
                        });
            // A 429 is neither 408 nor 5xx, so the default policy never retries it; only this
            // branch adds that handling.
            if (supportRetryAfterStatus)
            {
                // Retries a 429 or a null response up to 3 times, each time waiting as long as
                // GetRetryAfterDuration derives from that attempt's response.
                var retryAfterStatusCodesPolicy = Polly.Policy
                    .HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (System.Net.HttpStatusCode)429) // Error 429
                    .WaitAndRetryAsync(3,
                       (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds), (result, timeSpan, retryCount, context) =>
                       {
                           // The logged wait is the server-derived delay, not a jittered one.
                           logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                           return Task.CompletedTask;
                       });

                // defaultRetryPolicy is the outer policy and the 429 policy the inner one. A 429
                // that persists after 3 inner retries comes back unretried, because the outer
                // policy ignores 429. A 5xx or an exception passes through the inner policy and is
                // retried outside, and that outer attempt starts a fresh inner loop. In the worst
                // case this means 4 outer attempts of 4 inner attempts each, 16 requests.
                return defaultRetryPolicy.WrapAsync(retryAfterStatusCodesPolicy);
            }

            return defaultRetryPolicy;

        }

        /// <summary>
        /// Extracts RetryAfter value from the response headers.
        /// RetryAfter duration as TimeSpan can be calculated by taking the difference of the DateTimeOffset value and UTC Now.
        /// And RetryAfter can also be specified as delta seconds, which returns as response.Result.Headers.RetryAfter.Delta,
        /// that is already a TimeSpan type.
        /// In other cases, we will use default DefaultDelay as fallback.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static TimeSpan GetRetryAfterDuration(Polly.DelegateResult<HttpResponseMessage> response)
        {
            // The 10 s fallback is used when the header is missing, has no date, or gives a delta
            // of 1 s or less.
            TimeSpan defaultDelay = TimeSpan.FromSeconds(10);

            // The null-conditional chain yields null both for an attempt with no response and for
            // a response without Retry-After, and both get the default delay.
            RetryConditionHeaderValue retryPolicy = response?.Result?.Headers?.RetryAfter;
            if (retryPolicy == null)
            {
                return defaultDelay;
            }

            // The HTTP-date form is checked before the delta: the wait is that date minus the
            // current UTC time, so a date 30 s ahead gives about 30 s.
            if (retryPolicy.Date.HasValue)
            {
                return retryPolicy.Date.Value - DateTime.UtcNow;
            }

            // Retry-After: 5 gives 5 s, while 1 or 0 fails the "> 1" test and gets 10 s. A null
            // Delta becomes the 10 s default, which passes the test, so the result is again 10 s.
            if (retryPolicy.Delta.GetValueOrDefault(defaultDelay).TotalSeconds > 1)
            {
                return retryPolicy.Delta.GetValueOrDefault(defaultDelay);
            }

            return defaultDelay;
        }
    }
}
