/*
 * Sends a POST to the pending-actions endpoint for one user's device and returns the deserialized
 * response, either synchronously through Client or asynchronously through AsynchronousClient.
 * Every constructor except the injected-client one merges the global configuration with the
 * caller's settings, builds one ApiClient that serves as both the sync and async client, and
 * attaches a Polly retry policy to that ApiClient. The request methods share one sequence: build
 * the RequestOptions, add the headers, path values and body, post, then pass the response through
 * ExceptionFactory, which may turn it into a thrown exception. The retry policy always retries on
 * transport failures and server errors, and it adds retries on 429 replies when
 * supportRetryAfterStatus is true.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Retry;
using Polly.Contrib.WaitAndRetry;
using Newtonsoft.Json;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2 {
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class PendingActionsV2Api : IDisposable, IPendingActionsV2Api, IPendingActionsV2ApiAsync, IApiAccessor
    {
        /// <summary>
        /// Until a constructor runs, the factory returns null for every response, so no response
        /// would ever become an exception. Every constructor replaces it with
        /// Configuration.DefaultExceptionFactory.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="PendingActionsV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <returns></returns>
        public PendingActionsV2Api() : this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PendingActionsV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="basePath">The target service's base path in URL format.</param>
        /// <returns></returns>
        public PendingActionsV2Api(string basePath, ILogger<PendingActionsV2Api> logger = null, bool supportRetryAfterStatus=false)
        {
            // The new Configuration carries only BasePath, so every other setting comes from
            // GlobalConfiguration.Instance. The parameterless constructor passes a null base path
            // here.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            // A single ApiClient is created from the merged base path and assigned to both Client
            // and AsynchronousClient, so sync and async calls share it and Dispose releases it
            // once.
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // GetDefaultPolicy is static but builds a new policy on every call, so each instance
            // gets its own jitter seed and logger.
            this.ApiClient.AsyncRetryPolicy= GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PendingActionsV2Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        /// <returns></returns>
        public PendingActionsV2Api(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, ILogger<PendingActionsV2Api> logger = null, bool supportRetryAfterStatus=false)
        {
            // The null check runs before the merge so that the error names the argument.
            if (configuration == null) throw new System.ArgumentNullException("configuration");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy= GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PendingActionsV2Api"/> class
        /// using HttpClient
        /// </summary>
        /// <param name="client">An instance of HttpClient.</param>
        /// <param name="handler">An optional instance of HttpClientHandler.</param>
        /// <returns></returns>
        public PendingActionsV2Api(HttpClient client, HttpClientHandler handler = null, ILogger<PendingActionsV2Api> logger = null, bool supportRetryAfterStatus=false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Here ApiClient wraps the caller's HttpClient and the optional handler instead of
        /// creating its own connection. The base path still comes from the merged configuration.
        /// </summary>
        public PendingActionsV2Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<PendingActionsV2Api> logger = null, bool supportRetryAfterStatus=false)
        {
            if (client == null) throw new System.ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PendingActionsV2Api"/> class using HttpClient and Configuration object
        /// </summary>
        /// <param name="client">An instance of HttpClient.</param>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="handler">An optional instance of HttpClientHandler.</param>
        /// <returns></returns>
        public PendingActionsV2Api(HttpClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, HttpClientHandler handler = null, ILogger<PendingActionsV2Api> logger = null, bool supportRetryAfterStatus=false)
        {
            // Both arguments are checked before any state is set, so a failed call leaves no
            // partly built instance.
            if (configuration == null) throw new System.ArgumentNullException("configuration");
            if (client == null) throw new System.ArgumentNullException("client");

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
        /// Initializes a new instance of the <see cref="PendingActionsV2Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        public PendingActionsV2Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<PendingActionsV2Api> logger = null, bool supportRetryAfterStatus=false)
        {
            if (client == null) throw new System.ArgumentNullException("client");
            if (asyncClient == null) throw new System.ArgumentNullException("asyncClient");
            if (configuration == null) throw new System.ArgumentNullException("configuration");

            // This constructor uses the supplied clients and configuration as they are, without
            // merging with the global configuration and without creating an ApiClient. ApiClient
            // stays null unless a caller assigns it, so Dispose does nothing for the injected
            // clients.
            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (this.ApiClient != null)
                this.ApiClient.AsyncRetryPolicy= GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            // Only the ApiClient this class created, or one assigned later, is disposed. The
            // null-conditional call makes Dispose a no-op when there is none.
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
            // For the injected-client constructor this is whatever base path the supplied
            // configuration reports, not a merged value.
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
                // A multicast delegate would run every handler but return only the last handler's
                // exception, so a factory made of more than one delegate is rejected each time the
                // property is read.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Get the V2 pending actions. Endpoint that allows a client to get our V2 pending actions by providing the device&#39;s UUID.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">account UUID of user</param>
        /// <param name="deviceUuid">device UUID of device</param>
        /// <param name="uemTenantUuid">UEM Tenant Uuid</param>
        /// <param name="pendingActionsV2Request">request payload for Pending Actions</param>
        /// <returns>PendingActionResponseV2Model</returns>
        public PendingActionResponseV2Model GetPendingActions(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, PendingActionsV2Request pendingActionsV2Request)
        {
            // The sync wrapper keeps only the deserialized body; status code and headers are
            // dropped. Use GetPendingActionsWithHttpInfo when those are needed.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<PendingActionResponseV2Model> localVarResponse = GetPendingActionsWithHttpInfo(userUuid, deviceUuid, uemTenantUuid, pendingActionsV2Request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// A null request body is rejected locally with an ApiException carrying status 400, before
        /// any header is built or any request is sent. The Guid arguments need no check because
        /// they cannot be null.
        /// </summary>
        public ApiResponse<PendingActionResponseV2Model> GetPendingActionsWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, PendingActionsV2Request pendingActionsV2Request)
        {
            // verify the required parameter 'pendingActionsV2Request' is set
            if (pendingActionsV2Request == null)
                throw new ApiException(400, "Missing required parameter 'pendingActionsV2Request' when calling PendingActionsV2Api->GetPendingActions");

            // A new RequestOptions per call keeps headers and path values from leaking between
            // concurrent requests on the same instance.
            RequestOptions localVarRequestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            // Both plain JSON and problem+json are offered, so error bodies in the problem-details
            // format can be returned as well as normal results.
            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            // The Content-Type header is added only when the selector returns a value, so a null
            // result sends the request without one.
            var localVarContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // The keys must match the placeholders in the URL template passed to Post,
            // "{user-uuid}" and "{device-uuid}", or the template is left unfilled.
            localVarRequestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid)); // path parameter
            localVarRequestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid)); // path parameter
            // The tenant id is sent as a header, not in the path, using the same string conversion
            // as the path values.
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            // The request model is handed over as Data and becomes the POST body.
            localVarRequestOptions.Data = pendingActionsV2Request;

            // add default header, if any
            if(!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));

            // make the HTTP request
            var localVarResponse = this.Client.Post<PendingActionResponseV2Model>("/v2/users/{user-uuid}/devices/{device-uuid}/pending-actions", localVarRequestOptions, this.Configuration);
            // The ExceptionFactory getter is read twice here, and each read repeats the multicast
            // check. A factory that returns null lets the response through unchanged to the
            // caller.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetPendingActions", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Get the V2 pending actions. Endpoint that allows a client to get our V2 pending actions by providing the device&#39;s UUID.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">account UUID of user</param>
        /// <param name="deviceUuid">device UUID of device</param>
        /// <param name="uemTenantUuid">UEM Tenant Uuid</param>
        /// <param name="pendingActionsV2Request">request payload for Pending Actions</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of PendingActionResponseV2Model</returns>
        public async System.Threading.Tasks.Task<PendingActionResponseV2Model> GetPendingActionsAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, PendingActionsV2Request pendingActionsV2Request, System.Threading.CancellationToken cancellationToken = default)
        {
            // ConfigureAwait(false) avoids resuming on the caller's synchronization context. The
            // cancellation token is passed on unchanged.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<PendingActionResponseV2Model> localVarResponse = await GetPendingActionsWithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, pendingActionsV2Request, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Get the V2 pending actions. Endpoint that allows a client to get our V2 pending actions by providing the device&#39;s UUID.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">account UUID of user</param>
        /// <param name="deviceUuid">device UUID of device</param>
        /// <param name="uemTenantUuid">UEM Tenant Uuid</param>
        /// <param name="pendingActionsV2Request">request payload for Pending Actions</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (PendingActionResponseV2Model)</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<PendingActionResponseV2Model>> GetPendingActionsWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, PendingActionsV2Request pendingActionsV2Request, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'pendingActionsV2Request' is set
            if (pendingActionsV2Request == null)
                throw new ApiException(400, "Missing required parameter 'pendingActionsV2Request' when calling PendingActionsV2Api->GetPendingActions");

            // This mirrors the sync method step for step. The only differences are the call to
            // AsynchronousClient.PostAsync and the cancellation token, so a change to headers or
            // path values must be made in both methods.
            RequestOptions localVarRequestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            // The header selection here is the same as in the sync method, so the two paths send
            // identical headers.
            var localVarContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid)); // path parameter
            localVarRequestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid)); // path parameter
            // The tenant id travels as a header here too, matching the sync request.
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = pendingActionsV2Request;

            // add default header, if any
            if(!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.PostAsync<PendingActionResponseV2Model>("/v2/users/{user-uuid}/devices/{device-uuid}/pending-actions", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // The async response passes through the same ExceptionFactory check as the sync one,
            // so both paths raise errors the same way.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetPendingActions", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Builds the policy that ApiClient.AsyncRetryPolicy receives. Its outer layer covers
        /// transport errors, server errors and timeouts. An inner layer for 429 replies is added
        /// only when supportRetryAfterStatus is true.
        /// </summary>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus=false)
        {
            // A TaskCanceledException is retried only when its own token was not cancelled, so an
            // HttpClient timeout is retried but a caller's cancellation is not. Status codes 500
            // and above and 408 are retried; other 4xx replies are returned as they are.
            // DecorrelatedJitterBackoffV2 gives three randomized delays that grow from a median of
            // about one second, so a call runs at most four times. Seeding from
            // Environment.TickCount makes instances created at different moments produce different
            // delays.
            var timeoutPolicy = Policy.Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500
                                                          || response.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<Polly.Timeout.TimeoutRejectedException>()
               .WaitAndRetryAsync(
                    Backoff.DecorrelatedJitterBackoffV2(medianFirstRetryDelay: TimeSpan.FromSeconds(1), retryCount: 3, seed: Environment.TickCount),
                    onRetryAsync: (result, timeSpan, retryCount, context) =>
                    {
                      // result.Result is null when the failure was an exception, so the status is
                      // then logged as empty. timeSpan.Seconds is only the whole-seconds part of
                      // the delay, so a 1.8-second wait is logged as 1.
                      logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                      return Task.CompletedTask;
                    }
                );
            // When enabled, the 429 policy sits inside the outer one. A 429 is retried up to three
            // times in the inner layer, and if it persists it passes through the outer layer
            // untouched, since 429 is not 500 or above. A 503 passes through the inner layer and
            // makes the outer layer re-run it, so the worst case is 4 outer × 4 inner = 16
            // attempts.
            if(supportRetryAfterStatus)
            {
                // A null response is treated like a 429 and retried, and its delay falls back to
                // the 10-second default in GetRetryAfterDuration.
                AsyncRetryPolicy<HttpResponseMessage> retryAfterPolicy = Policy
                        .HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                            .WaitAndRetryAsync(
                                3,
                                (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                                onRetryAsync: (result, timeSpan, retryCount, context) =>
                                {
                                    // This logs in the same format as the outer policy, so both
                                    // kinds of retry appear alike in the logs.
                                    logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                                    return Task.CompletedTask;
                                }
                            );
                return timeoutPolicy.WrapAsync(retryAfterPolicy);
            }
            return timeoutPolicy;
        }

        /// <summary>
        /// Reads the delay from the Retry-After header of the handled response. A missing response,
        /// missing header or too-short delta all fall back to 10 seconds.
        /// </summary>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response){
            TimeSpan ResponseTimeOut = TimeSpan.FromSeconds(10);
            // The null-conditional chain turns a null result, null response or missing headers
            // into a null header value, which then takes the default branch.
            var ResponseRetryAfter = response?.Result?.Headers?.RetryAfter;
            if(ResponseRetryAfter==null)
            {
                return ResponseTimeOut;
            }
            else if(ResponseRetryAfter.Date!=null)
            {
                // An absolute date gives the time left until that date measured from UTC now. The
                // result is zero or negative when the date has already passed.
                return ResponseRetryAfter.Date.Value-DateTime.UtcNow;
            }
            else if(ResponseRetryAfter.Delta.GetValueOrDefault(ResponseTimeOut).TotalSeconds>1)
            {
                // A delta above one second is used as sent: "Retry-After: 30" waits 30 seconds.
                // "Retry-After: 1" or 0 fails the test and falls through to the 10-second default.
                // When neither Date nor Delta is set, GetValueOrDefault yields 10 seconds, which
                // passes the test and returns 10 seconds here.
                return  ResponseRetryAfter.Delta.GetValueOrDefault(ResponseTimeOut);
            }
            else
            {
                return ResponseTimeOut;
            }
        }
    }
}
