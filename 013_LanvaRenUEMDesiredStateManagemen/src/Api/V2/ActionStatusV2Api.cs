/*
 * Sends a device action status report to the management service as an HTTP PATCH scoped to one
 * tenant, in blocking and awaitable forms. Each constructor combines the global configuration with
 * the caller's settings, builds or accepts the clients that carry the request, and installs the
 * default exception factory. When the instance builds its own ApiClient, the constructor also
 * attaches a Polly retry policy to it. The request methods check the body, put headers and payload
 * into RequestOptions, send them through Client or AsynchronousClient, and then hand the response
 * to ExceptionFactory, which either turns it into a thrown exception or lets it through. The retry
 * policy retries transient failures with jittered backoff and can also honour Retry-After on 429
 * responses.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;
using Polly;
using Polly.Retry;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{   
    /// <inheritdoc />
    public class ActionStatusV2Api : IDisposable, IActionStatusV2Api, IActionStatusV2ApiAsync, IApiAccessor
    {
        /// <inheritdoc />
        public ActionStatusV2Api() : this((string)null)
        {
        }

        /// <summary>
        /// The field initializer runs before any constructor body. This placeholder returns null
        /// for every response, and every constructor overwrites it with DefaultExceptionFactory.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;
        
        /// <summary>
        /// The parameterless constructor chains here with a null basePath. Only BasePath is set on
        /// the fresh Configuration; every other setting comes from GlobalConfiguration.Instance
        /// through the merge.
        /// </summary>
        public ActionStatusV2Api(string basePath, ILogger<ActionStatusV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );

            // The ApiClient is built from the merged BasePath, not the raw argument. The same
            // instance then serves as both the sync and the async client, so Dispose releases it.
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // The policy is attached only after the ApiClient exists. supportRetryAfterStatus
            // decides whether 429 handling is layered on top of the default retries.
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionStatusV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger">The logger object</param>
        /// <returns></returns>
        public ActionStatusV2Api(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, ILogger<ActionStatusV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // The null check runs before the merge, so a missing configuration is rejected with
            // the parameter name and nothing is assigned.
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );

            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionStatusV2Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="handler">HttpClientHandler instance.</param>
        /// <param name="logger">The logger object</param>
        /// <returns></returns>
        public ActionStatusV2Api(HttpClient client, HttpClientHandler handler = null, ILogger<ActionStatusV2Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionStatusV2Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="basePath">The base path.</param>
        /// <param name="handler">HttpClientHandler instance.</param>
        /// <param name="logger">The logger object</param>
        /// <returns></returns>
        public ActionStatusV2Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<ActionStatusV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // The caller-supplied HttpClient is handed to ApiClient instead of a new one being
            // created; basePath may be null here.
            if (client == null)
                throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );

            // handler may be null and is passed to ApiClient together with the external
            // HttpClient.
            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionStatusV2Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="handler">HttpClientHandler instance.</param>
        /// <param name="logger">The logger object</param>
        /// <returns></returns>
        public ActionStatusV2Api(HttpClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, HttpClientHandler handler = null, ILogger<ActionStatusV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Both arguments are checked before any property is assigned, so a failed call leaves
            // no partly built instance.
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            if (client == null)
                throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );

            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionStatusV2Api"/> class
        /// using a client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        public ActionStatusV2Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<ActionStatusV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Unlike the other constructors, this one stores the configuration as given, with no
            // merge against GlobalConfiguration.Instance. The sync and async clients may also be
            // different objects.
            if (client == null)
                throw new ArgumentNullException("client");

            if (asyncClient == null)
                throw new ArgumentNullException("asyncClient");

            if (configuration == null)
                throw new ArgumentNullException("configuration");

            // ApiClient is not assigned on this path, so requests go only through the two supplied
            // interfaces.
            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (this.ApiClient != null)
                this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            // Only an ApiClient is disposed. Clients passed through the interface-based
            // constructor are left untouched, so their owner must release them.
            this.ApiClient?.Dispose();
        }

        /// <summary>
        /// Gets the API client.
        /// </summary>
        /// <value>An instance of the ApiClient</value>
        public ApiClient ApiClient { get; set; }

        /// <summary>
        /// Gets the Asynchronous client
        /// </summary>
        /// <value>An instance of the IAsynchronousClient</value>
        public IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// Gets the synchronous client
        /// </summary>
        /// <value>An instance of the ISynchronousClient</value>
        public ISynchronousClient Client { get; set; }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        /// <value>The base path</value>
        [Obsolete("Use Configuration.GetFromServerConfiguration()")]
        public String GetBasePath()
        {
            // This reads from whichever configuration the constructor stored: merged with the
            // global settings on most paths, or taken as given on the interface-based path.
            return this.Configuration.BasePath;
        }

        /// <summary>
        /// Gets or sets the configuration object
        /// </summary>
        /// <value>An instance of the IReadableConfiguration</value>
        public IReadableConfiguration Configuration { get; set; }

        /// <summary>
        /// Provides a factory method hook for the creation of exceptions.
        /// </summary>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ExceptionFactory ExceptionFactory
        {
            get
            {
                // A multicast delegate would run every handler but return only the last result,
                // losing any earlier exception. The check runs on every read, so a combined
                // delegate fails at the next API call rather than when it is assigned.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // Null is accepted here. The request methods then skip the error check and return
            // every response unchanged.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Receive a device action status response Updates the records with actionStatus.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Unique identifier for the UEM tenant UUID Horizontal Security</param>
        /// <param name="actionStatusUpdateRequestV2Model">JSON object containing action status requests from v2 devices</param>
        /// <returns></returns>
        public void UpdateActionStatusV2(Guid uemTenantUuid, ActionStatusUpdateRequestV2Model actionStatusUpdateRequestV2Model)
        {
             // The ApiResponse is discarded, so failures surface only as exceptions raised from
             // the request path.
             UpdateActionStatusV2WithHttpInfo(uemTenantUuid, actionStatusUpdateRequestV2Model);
        }

        /// <summary>
        /// Receive a device action status response Updates the records with actionStatus.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Unique identifier for the UEM tenant UUID Horizontal Security</param>
        /// <param name="actionStatusUpdateRequestV2Model">JSON object containing action status requests from v2 devices</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<Object> UpdateActionStatusV2WithHttpInfo(Guid uemTenantUuid, ActionStatusUpdateRequestV2Model actionStatusUpdateRequestV2Model)
        {
            // verify the required parameter 'actionStatusUpdateRequestV2Model' is set
            if (actionStatusUpdateRequestV2Model == null)
                throw new ApiException(400, "Missing required parameter 'actionStatusUpdateRequestV2Model' when calling ActionStatusV2Api->UpdateActionStatusV2");

            // Headers and body are gathered into these options first; nothing is sent until the
            // Patch call below. A null model is rejected with a 400-coded ApiException before this
            // point, while the tenant Guid is a value type and needs no check.
            var localVarRequestOptions = new RequestOptions();

            // Only a JSON body is offered. The Accept list also allows problem+json, so
            // problem-details error bodies are accepted alongside normal JSON.
            string[] _contentTypes = new string[] {
                "application/json"
            };
            string[] _accepts = new string[] {
                "application/json", 
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            // SelectHeaderContentType may return null; in that case no Content-Type header is
            // added.
            if (localVarContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // The tenant identifier travels as a request header, not in the path, and
            // ParameterToString formats the Guid for it.
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            // Data holds the model object itself; the client turns it into the request body when
            // sending.
            localVarRequestOptions.Data = actionStatusUpdateRequestV2Model;

            // The DsmWrite header is added only when a key, with its prefix, is configured; with
            // none set the request goes out without it. The lookup is done twice, once to test and
            // once to add.
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Patch<Object>("/v2/devices/actions-status", localVarRequestOptions, this.Configuration);

            // The factory receives the operation name and the response. It returns an exception to
            // throw, or null to let the response through to the caller.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("UpdateActionStatusV2", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Receive a device action status response Updates the records with actionStatus.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Unique identifier for the UEM tenant UUID Horizontal Security</param>
        /// <param name="actionStatusUpdateRequestV2Model">JSON object containing action status requests from v2 devices</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task UpdateActionStatusV2Async(Guid uemTenantUuid, ActionStatusUpdateRequestV2Model actionStatusUpdateRequestV2Model, CancellationToken cancellationToken = default(CancellationToken))
        {
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context, which avoids deadlocks when a caller blocks on the returned task.
            await UpdateActionStatusV2WithHttpInfoAsync(uemTenantUuid, actionStatusUpdateRequestV2Model, cancellationToken).ConfigureAwait(false);

        }

        /// <summary>
        /// Receive a device action status response Updates the records with actionStatus.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Unique identifier for the UEM tenant UUID Horizontal Security</param>
        /// <param name="actionStatusUpdateRequestV2Model">JSON object containing action status requests from v2 devices</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<ApiResponse<Object>> UpdateActionStatusV2WithHttpInfoAsync(Guid uemTenantUuid, ActionStatusUpdateRequestV2Model actionStatusUpdateRequestV2Model, CancellationToken cancellationToken = default(CancellationToken))
        {
            // verify the required parameter 'actionStatusUpdateRequestV2Model' is set
            if (actionStatusUpdateRequestV2Model == null)
                throw new ApiException(400, "Missing required parameter 'actionStatusUpdateRequestV2Model' when calling ActionStatusV2Api->UpdateActionStatusV2");


            // This builds the same headers and body as UpdateActionStatusV2WithHttpInfo, so any
            // change to one must be mirrored in the other.
            var localVarRequestOptions = new RequestOptions();

            // Same content types as the blocking path: JSON out, JSON or problem+json back.
            string[] _contentTypes = new string[] {
                "application/json"
            };
            string[] _accepts = new string[] {
                "application/json", 
                "application/problem+json"
            };


            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // Same tenant header as the blocking path. The cancellation token is passed only to
            // PatchAsync; header assembly cannot be cancelled.
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = actionStatusUpdateRequestV2Model;

            // As in the blocking path, DsmWrite is sent only when a non-empty prefixed key is
            // configured.
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }


            // make the HTTP request

            var localVarResponse = await this.AsynchronousClient.PatchAsync<Object>("/v2/devices/actions-status", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // Same error check as the blocking path, using the same operation name, so both paths
            // yield the same exception for the same response.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("UpdateActionStatusV2", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        ///  The default policy in case there is no retry policy being feed to the Api
        /// </summary>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            // Retries on a thrown HttpRequestException, on a TaskCanceledException whose own token
            // was not cancelled, on a Polly timeout rejection, or on a response with status 408 or
            // 500 and above. OrInner also matches the exception when it is wrapped inside
            // another. Checking the token means a caller's deliberate cancellation is not retried,
            // while timeouts are. DecorrelatedJitterBackoffV2 gives three randomized delays around
            // a one-second median, seeded from Environment.TickCount, so one call makes at most
            // four attempts.
            var defaultHttpRetryPolicy = Policy
                .Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .OrResult<HttpResponseMessage>(response => ((int)response.StatusCode) >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<Polly.Timeout.TimeoutRejectedException>()
                .WaitAndRetryAsync(Polly.Contrib.WaitAndRetry.Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), 3, Environment.TickCount),
                (result, timeSpan, retryCount, context) =>
                {
                    // The status is null when an exception rather than a response triggered the
                    // retry. retryCount starts at 1 for the first retry.
                    logger?.LogInformation(
                        "Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                        result.Result?.StatusCode,
                        timeSpan.Seconds,
                        retryCount);
                    return Task.CompletedTask;
                });

            // Without this flag, 429 responses are not retried at all, since neither 408 nor the
            // 500-and-above rule matches them.
            if (supportRetryAfterStatus)
            {
                // Handles a 429 response or a null response, up to three retries. Each delay comes
                // from GetRetryAfterDuration, which reads the failed response's Retry-After
                // header.
                var retryAfterHttpRetryPolicy = Policy
                    .HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                    .WaitAndRetryAsync(3, (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                    (result, timeSpan, retryCount, context) =>
                    {
                        logger?.LogInformation(
                            "Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                            result.Result?.StatusCode,
                            timeSpan.Seconds,
                            retryCount);
                        return Task.CompletedTask;
                    });

                // The default policy is the outer one and wraps the Retry-After policy. Each outer
                // attempt therefore runs the inner policy, which retries 429s up to three times.
                // For example, four consecutive 429s exhaust the inner policy, and the outer one
                // returns that 429 without retrying. A 503 passes through the inner policy and is
                // retried by the outer one, so a single call can reach at most sixteen requests.
                return defaultHttpRetryPolicy.WrapAsync(retryAfterHttpRetryPolicy);
            }

            // With the flag off, only the default transient-failure retries apply.
            return defaultHttpRetryPolicy;
        }

        /// <summary>
        /// Get the retryAfter timespan to wait before retrying
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            // Ten seconds is the fallback whenever the server gives no usable delay.
            var defaultRetryAfterValue = TimeSpan.FromSeconds(10);
            // Any missing link yields null here: no result (an exception case), no headers, or no
            // Retry-After header.
            var retryAfter = response?.Result?.Headers?.RetryAfter;

            if (retryAfter == null)
            {
                return defaultRetryAfterValue;
            }

            // The date form gives an absolute time, so the wait is its distance from now. A date
            // already in the past yields a negative span.
            if (retryAfter.Date.HasValue)
            {
                return retryAfter.Date.Value - DateTime.UtcNow;
            }

            // The seconds form is used only when it exceeds one second; otherwise the ten-second
            // fallback applies. For example, Retry-After: 30 waits 30 s, while Retry-After: 1 or 0
            // waits 10 s. A header with neither date nor delta also gives 10 s.
            return retryAfter.Delta.GetValueOrDefault(defaultRetryAfterValue).TotalSeconds > 1
                ? retryAfter.Delta.GetValueOrDefault(defaultRetryAfterValue)
                : defaultRetryAfterValue;
        }
    }
}
