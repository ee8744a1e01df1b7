/*
 * Sends a single POST that asks the service to override-sync one user's device within a tenant,
 * offering it in blocking and task-based forms that build the same request and differ only in
 * which client sends it. Every constructor except the one taking ready-made client interfaces does
 * the same setup. It merges the caller's settings with the global configuration, creates one
 * ApiClient that serves as both the synchronous and the asynchronous client, and stores a retry
 * policy built by GetDefaultPolicy on it. Each call fills a RequestOptions with headers, path
 * values, body and an optional DsmWrite key, sends it, then passes the response to the exception
 * factory, which may turn it into a thrown exception. The retry policy retries transient failures
 * with jittered backoff and, when asked, wraps an inner policy that waits out 429 responses using
 * the Retry-After header.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

using Microsoft.Extensions.Logging;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Retry;
using Polly.Timeout;

using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class OverrideSyncV1Api : IDisposable, IOverrideSyncV1Api, IOverrideSyncV1ApiAsync, IApiAccessor
    {
        /// <summary>
        /// Starts as a delegate that always returns null, so no response would become an exception;
        /// every constructor replaces it with the default factory from Configuration.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideSyncV1Api"/> class
        /// using Configuration object
        /// </summary>
        public OverrideSyncV1Api() : this((string) null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideSyncV1Api"/> class
        /// using basePath, logger object and backoff policy configuration
        /// </summary>
        /// <param name="basePath">The base path</param>
        /// <param name="logger">Logger object to log information</param>
        /// <param name="supportRetryAfterStatus">If true, backoff policy will use retry-after header in 429 response to calculate delay duration</param>
        public OverrideSyncV1Api(string basePath, ILogger<OverrideSyncV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // A configuration holding only the base path is merged with the shared global
            // configuration; with the parameterless constructor the base path handed in is null,
            // and the outcome is left to MergeConfigurations.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Configuration { BasePath = basePath }
            );
            // The ApiClient is built from the merged base path, not the raw argument, and the one
            // instance is used as both the synchronous and the asynchronous client, which is why
            // Dispose releases it.
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // The retry policy is built per instance and stored on the ApiClient's
            // AsyncRetryPolicy; with a null logger the policy still retries and only skips its log
            // lines.
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger,supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideSyncV1Api"/> class
        /// using Configuration object and backoff policy configuration
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger">Logger object to log information</param>
        /// <param name="supportRetryAfterStatus">If true, backoff policy will use retry-after header in 429 response to calculate delay duration</param>
        public OverrideSyncV1Api(Client.Configuration configuration, ILogger<OverrideSyncV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Unlike the base-path constructor, a configuration is mandatory here, and its values
            // are merged with the global configuration rather than used directly.
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            // Same wiring as the base-path constructor: one ApiClient for both synchronous and
            // asynchronous use, plus a fresh retry policy.
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            AsynchronousClient = this.ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger,supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideSyncV1Api"/> class
        /// using HttpClient and HttpClientHandler
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler</param>
        /// <param name="logger">Logger object to log information</param>
        /// <param name="supportRetryAfterStatus">If true, backoff policy will use retry-after header in 429 response to calculate delay duration</param>
        [Obsolete("This constructor will remove in future versions, We recommend using singleton HttpClient to create ApiClient; go to https://learn.microsoft.com/en-us/aspnet/core/fundamentals/http-requests?view=aspnetcore-6.0#httpclient-lifetimes for more details.")]
        public OverrideSyncV1Api(HttpClient client, HttpClientHandler handler = null, ILogger<OverrideSyncV1Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string) null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideSyncV1Api"/> class
        /// using HttpClient, base path, HttpClientHandler, logger object and backoff policy configuration
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="basePath">The base path</param>
        /// <param name="handler">An optional instance of HttpClientHandler</param>
        /// <param name="logger">Logger object to log information</param>
        /// <param name="supportRetryAfterStatus">If true, backoff policy will use retry-after header in 429 response to calculate delay duration</param>
        [Obsolete("This constructor will remove in future versions, We recommend using singleton HttpClient to create ApiClient; go to https://learn.microsoft.com/en-us/aspnet/core/fundamentals/http-requests?view=aspnetcore-6.0#httpclient-lifetimes for more details.")]
        public OverrideSyncV1Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<OverrideSyncV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // The HttpClient is required while the handler may stay null; both are passed on to
            // the new ApiClient.
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Configuration { BasePath = basePath }
            );

            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            AsynchronousClient = this.ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger,supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideSyncV1Api"/> class
        /// using HttpClient, Configuration object, HttpClientHandler, logger object and backoff policy configuration
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="handler">An optional instance of HttpClientHandler</param>
        /// <param name="logger">Logger object to log information</param>
        /// <param name="supportRetryAfterStatus">If true, backoff policy will use retry-after header in 429 response to calculate delay duration</param>
        public OverrideSyncV1Api(HttpClient client, Client.Configuration configuration, HttpClientHandler handler = null, ILogger<OverrideSyncV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Configuration is checked before client, so when both are null the exception names
            // configuration.
            if(configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );

            // The caller's HttpClient and optional handler are handed to the new ApiClient
            // together with the merged base path.
            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            AsynchronousClient = this.ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger,supportRetryAfterStatus);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideSyncV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        /// <param name="logger">Logger object to log information</param>
        /// <param name="supportRetryAfterStatus">If true, backoff policy will use retry-after header in 429 response to calculate delay duration</param>
        public OverrideSyncV1Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<OverrideSyncV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // All three arguments are mandatory and are stored as given, without merging with the
            // global configuration, so the caller's configuration alone supplies the base path and
            // API keys used by the calls.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // No ApiClient is created here, so unless ApiClient is assigned later this instance
            // owns no client and Dispose leaves the supplied clients to their caller.
            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (ApiClient != null)
            {
                ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger,supportRetryAfterStatus);
            }
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            // Only a client this object created, or one assigned to ApiClient afterwards, is
            // disposed; with the interface-based constructor the property is null and nothing
            // happens.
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
            // Reads from Configuration, which for most constructors is the merged result rather
            // than the raw argument.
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
                // A multicast delegate would run every factory and yield only the last result, so
                // the getter refuses it; the check runs on every read, and each API call reads the
                // property twice, once for the null test and once to invoke it.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // The setter accepts anything, including null, which makes the calls return responses
            // without any factory check; a multicast value is only rejected on the next read.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// API Method
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Unique identifier of user</param>
        /// <param name="deviceUuid">Unique identifier of device</param>
        /// <param name="uemTenantUuid">Unique identifier of tenant</param>
        /// <param name="overrideSyncRequest">The override sync request</param>
        /// <returns>OverrideSyncResponse</returns>
        public OverrideSyncResponse PostOverrideSync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, OverrideSyncRequest overrideSyncRequest)
        {
            // Delegates to the WithHttpInfo variant and keeps only the deserialized body, dropping
            // status code and headers; exceptions from the request or the factory propagate
            // unchanged.
            ApiResponse<OverrideSyncResponse> localVarResponse = PostOverrideSyncWithHttpInfo(userUuid, deviceUuid, uemTenantUuid, overrideSyncRequest);
            return localVarResponse.Data;
        }

        /// <summary>
        /// API Method
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Unique identifier of user</param>
        /// <param name="deviceUuid">Unique identifier of device</param>
        /// <param name="uemTenantUuid">Unique identifier of tenant</param>
        /// <param name="overrideSyncRequest">The override sync request</param>
        /// <returns>ApiResponse of OverrideSyncResponse</returns>
        public ApiResponse<OverrideSyncResponse> PostOverrideSyncWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, OverrideSyncRequest overrideSyncRequest)
        {
            // verify the required parameter 'overrideSyncRequest' is set
            if (overrideSyncRequest == null)
                throw new ApiException(400, "Missing required parameter 'overrideSyncRequest' when calling OverrideSyncV1Api->PostOverrideSync");

            // A fresh RequestOptions per call keeps headers and path values of one request out of
            // the next.
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };

            // The helpers pick the header value to send from each list, and a header is only added
            // when the helper returns non-null.
            var localVarContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // The two ids fill the {user-uuid} and {device-uuid} placeholders of the route used
            // below, so these keys must match the template; the tenant id travels as a header
            // instead.
            localVarRequestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid));
            localVarRequestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid));
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid));
            // The request object is attached as the body; it was checked for null above, so Data
            // is never null here.
            localVarRequestOptions.Data = overrideSyncRequest;

			// The DsmWrite key, with any configured prefix, is looked up twice; when the
			// configuration yields null or an empty string for it, the header is simply omitted.
			if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
			{
			  localVarRequestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
			}
            // The synchronous client receives the route template, the filled options and the
            // configuration, and returns the typed response.
            var localVarResponse = this.Client.Post<OverrideSyncResponse>("/v1/users/{user-uuid}/devices/{device-uuid}/override-sync", localVarRequestOptions, this.Configuration);
            // The factory sees every response, successful or not, and decides by returning an
            // exception to throw or null to return the response unchanged; the operation name
            // tells it which call produced the response.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("PostOverrideSync", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// API Method
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Unique identifier of user</param>
        /// <param name="deviceUuid">Unique identifier of device</param>
        /// <param name="uemTenantUuid">Unique identifier of tenant</param>
        /// <param name="overrideSyncRequest">The override sync request</param>
        /// <param name="cancellationToken">Token that enables callers to cancel the request.</param>
        /// <returns>Task of OverrideSyncResponse</returns>
        public async System.Threading.Tasks.Task<OverrideSyncResponse> PostOverrideSyncAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, OverrideSyncRequest overrideSyncRequest, System.Threading.CancellationToken cancellationToken = default)
        {
            // ConfigureAwait(false) avoids resuming on the caller's synchronization context, so
            // blocking on this task from such a context does not deadlock on the continuation.
            ApiResponse<OverrideSyncResponse> localVarResponse = await PostOverrideSyncWithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, overrideSyncRequest, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// API Method
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Unique identifier of user</param>
        /// <param name="deviceUuid">Unique identifier of device</param>
        /// <param name="uemTenantUuid">Unique identifier of tenant</param>
        /// <param name="overrideSyncRequest">The override sync request</param>
        /// <param name="cancellationToken">Token that enables callers to cancel the request.</param>
        /// <returns>Task of ApiResponse (OverrideSyncResponse)</returns>
        public async System.Threading.Tasks.Task<ApiResponse<OverrideSyncResponse>> PostOverrideSyncWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, OverrideSyncRequest overrideSyncRequest, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'overrideSyncRequest' is set
            if (overrideSyncRequest == null)
                throw new ApiException(400, "Missing required parameter 'overrideSyncRequest' when calling OverrideSyncV1Api->PostOverrideSync");

            // Built exactly like the synchronous request; any change to headers, path values or
            // the key must be made in both methods.
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid));
            localVarRequestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid));
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid));
            localVarRequestOptions.Data = overrideSyncRequest;

			if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
			{
			  localVarRequestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
			}
            // The cancellation token goes to the asynchronous client; the retry policy's
            // TaskCanceledException rule excludes exceptions whose token was cancelled, so a
            // caller's cancellation is not treated as a transient failure.
            var localVarResponse = await this.AsynchronousClient.PostAsync<OverrideSyncResponse>("/v1/users/{user-uuid}/devices/{device-uuid}/override-sync", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);
            // Same factory check as the synchronous call, applied once the awaited response
            // arrives.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("PostOverrideSync", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Builds the per-instance retry policy. The outer policy allows up to three retries, four
        /// attempts in all, with delays from DecorrelatedJitterBackoffV2 around a one-second median
        /// first delay that grow with each retry. Seeding from Environment.TickCount gives
        /// instances created at different moments different delay sequences, and fastFirst false
        /// means even the first retry waits. With supportRetryAfterStatus it also wraps an inner
        /// 429 policy.
        /// </summary>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger,bool supportRetryAfterStatus = false)
        {
          // Retried outcomes are four. HttpRequestException. A TaskCanceledException, top-level or
          // inner, whose own token was not cancelled, as when an HttpClient timeout fires. Any
          // response of 500 or above, such as 500, 502 or 503, or 408 Request Timeout. And Polly's
          // TimeoutRejectedException. A 429 or any 4xx other than 408 is returned without retry by
          // this policy.
          AsyncRetryPolicy<HttpResponseMessage> defaultPolicy = Polly.Policy.Handle<HttpRequestException>()
              .OrInner<System.Threading.Tasks.TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
              .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500 || response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
              .Or<TimeoutRejectedException>()
              .WaitAndRetryAsync(Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), 3, Environment.TickCount, false),
                                (result, timeSpan, retryCount, context) =>
                                {
                                    // The logger is optional; result.Result is null when the
                                    // failure was an exception, so the status logs as empty, and
                                    // timeSpan.Seconds logs only the whole-seconds component, so a
                                    // 1.7-second delay logs as 1.
                                    if(logger != null){
                                      logger.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                                    }
                                    // Nothing asynchronous happens on retry, so an already
                                    // completed task is returned.
                                    return System.Threading.Tasks.Task.CompletedTask;
                                });

          // Only with the flag does 429 get handling of its own.
          if (supportRetryAfterStatus)
          {
              // The inner policy retries a null response or 429 Too Many Requests up to three
              // times, each wait taken from the Retry-After header of the response that triggered
              // it; exceptions are not handled here and pass straight to the outer policy.
              AsyncRetryPolicy<HttpResponseMessage> retryAfterPolicy = Polly.Policy.HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (System.Net.HttpStatusCode)429)
                  .WaitAndRetryAsync(retryCount: 3,
                                    sleepDurationProvider: (retryCount, response, context) =>
                                    {
                                       // GetRetryAfterDuration reads the header of the failed
                                       // response passed in by Polly; with no header the wait is
                                       // ten seconds, so three 429s without hints add thirty
                                       // seconds before the last response comes back.
                                       System.TimeSpan sleepDuration = GetRetryAfterDuration(response);
                                       return System.TimeSpan.FromSeconds(sleepDuration.TotalSeconds);
                                    },
                                    onRetryAsync: (result, timeSpan, retryCount, context) => 
                                    {
                                        if(logger != null){
                                          logger.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                                        }
                                        return System.Threading.Tasks.Task.CompletedTask;
                                    });

              // The default policy is outer and the 429 policy inner. Each outer attempt runs the
              // whole inner loop, so one call can make up to 4 × 4 = 16 requests. A 429 still
              // present after the inner retries is returned to the caller, since the outer policy
              // does not match it.
              return defaultPolicy.WrapAsync(retryAfterPolicy);
          }

          // Without the flag a 429 reaches the caller on the first response.
          return defaultPolicy;
        }

        /// <summary>
        /// Turns the Retry-After header of a failed response into a wait; a missing response,
        /// result or header all fall back to ten seconds.
        /// </summary>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            TimeSpan defaultWaitDuration = TimeSpan.FromSeconds(10); //If retry after does not exist, api will retry after every 10 seconds until retry count exceed     
            // The null-conditional chain covers a null delegate result, a null response, which is
            // one of the inner policy's match cases, and missing headers.
            RetryConditionHeaderValue retryAfter = response?.Result?.Headers?.RetryAfter;

            if (retryAfter == null)
            {
                return defaultWaitDuration;
            }

            // The date form is checked before the delta form and is compared with the current UTC
            // time.
            if (retryAfter.Date != null)
            {
                // For a header date 30 seconds in the future the wait is about 30 seconds; a date
                // already past gives a negative span, clamped to zero so the retry is immediate.
                TimeSpan untilDate = retryAfter.Date.Value - DateTime.UtcNow;
                return untilDate > TimeSpan.Zero ? untilDate : TimeSpan.Zero;
            }

            // Only a delta strictly above one second is honoured: Retry-After: 5 waits 5 seconds,
            // while Retry-After: 1 or 0 falls through to the ten-second default.
            if (retryAfter.Delta?.TotalSeconds > 1)
            {
                // Delta is known to have a value here, so the default argument is never used.
                return retryAfter.Delta.GetValueOrDefault(defaultWaitDuration);
            }

            // Reached when the header has neither a date nor a delta above one second.
            return defaultWaitDuration;
        }

   }
}
