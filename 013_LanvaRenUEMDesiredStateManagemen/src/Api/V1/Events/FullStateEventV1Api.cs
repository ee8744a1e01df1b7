/*
 * Posts a tenant's full-state event as JSON to /v1/full-state-events, either blocking or async,
 * and then lets a configurable exception factory decide whether the response becomes an exception.
 * Most constructors merge the given settings into the global configuration, build one ApiClient
 * that serves as both the synchronous and the asynchronous client, and install a Polly retry
 * policy on it. Both send paths fill RequestOptions the same way: content type, accept types, the
 * tenant header, the body and, when a key is configured, the DsmWrite header. The retry policy
 * backs off with jitter on transport failures, timeouts and some server statuses, and can add an
 * inner 429 policy that waits as long as the Retry-After header says.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events;

using Polly;
using Polly.Retry;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.Events
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class FullStateEventV1Api : IDisposable, IFullStateEventV1Api, IFullStateEventV1ApiAsync, IApiAccessor
    {
        /// <summary>
        /// Chains to the base-path constructor with a null path, no logger and 429 retries turned
        /// off.
        /// </summary>
        public FullStateEventV1Api() : this((string)null)
        {
        }

        /// <summary>
        /// This default returns null for every response, which means no exception is raised. Every
        /// constructor shown replaces it with Configuration.DefaultExceptionFactory.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="FullStateEventV1Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        public FullStateEventV1Api(string basePath, ILogger<FullStateEventV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Merges the global configuration with one that sets only the base path. The merged
            // result is what GetBasePath and the API-key lookups read later.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Configuration { BasePath = basePath }
            );
            // A single ApiClient backs both Client and AsynchronousClient, so the retry policy set
            // below and the Dispose call apply to both send paths.
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // Installs the retry policy built by GetDefaultPolicy. Whether 429 responses are
            // retried is fixed here by supportRetryAfterStatus.
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FullStateEventV1Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        public FullStateEventV1Api(Configuration configuration, ILogger<FullStateEventV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // The configuration is checked before the merge so that a null value fails right away
            // instead of inside MergeConfigurations.
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="FullStateEventV1Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client"></param>
        /// <param name="handler"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        public FullStateEventV1Api(HttpClient client, HttpClientHandler handler = null, ILogger<FullStateEventV1Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string) null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FullStateEventV1Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client"></param>
        /// <param name="basePath"></param>
        /// <param name="handler"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        public FullStateEventV1Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<FullStateEventV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null)
                throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Configuration { BasePath = basePath }
            );
            // The caller's HttpClient and optional handler go to ApiClient together with the
            // merged base path and the logger.
            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FullStateEventV1Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client"></param>
        /// <param name="configuration"></param>
        /// <param name="handler"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        public FullStateEventV1Api(HttpClient client, Configuration configuration, HttpClientHandler handler = null, ILogger<FullStateEventV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Configuration is checked first and then client, so when both are null the exception
            // names configuration.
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
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FullStateEventV1Api"/> class
        /// </summary>
        /// <returns></returns>
        public FullStateEventV1Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<FullStateEventV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // This constructor takes the given clients and configuration as they are, with no
            // merge against GlobalConfiguration.Instance and no ApiClient built here.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // The policy is assigned only when ApiClient is already non-null.
            if (ApiClient != null)
                ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            // Only ApiClient is disposed. Clients passed in through the interface-based
            // constructor are disposed only if they are also assigned to ApiClient.
            this.ApiClient?.Dispose();
        }

        /// <summary>
        /// Holds the ApiClient if created
        /// </summary>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient ApiClient { get; set; } = null;

        /// <summary>
        /// The client for accessing this underlying API asynchronously.
        /// </summary>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// The client for accessing this underlying API synchronously.
        /// </summary>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ISynchronousClient Client { get; set; }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        /// <value>The base path</value>
        public String GetBasePath()
        {
            // For most constructors this is the merged base path; for the interface-based
            // constructor it is the given configuration's value.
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
                // A multicast delegate is rejected because the call sites use a single returned
                // exception, and invoking a multicast delegate would yield only the last handler's
                // result.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Full State Event
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">UEM Tenant UUID</param>
        /// <param name="fullStateEventRequestV1Model"></param>
        /// <returns></returns>
        public void PostFullStateEvent(Guid uemTenantUuid, FullStateEventRequestV1Model fullStateEventRequestV1Model)
        {
            // Runs the full request and discards the ApiResponse, so failures reach the caller
            // only as exceptions.
            PostFullStateEventWithHttpInfo(uemTenantUuid, fullStateEventRequestV1Model);
        }

        /// <summary>
        /// Full State Event
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">UEM Tenant UUID</param>
        /// <param name="fullStateEventRequestV1Model"></param>
        /// <returns>ApiResponse&lt;object&gt;</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object> PostFullStateEventWithHttpInfo(Guid uemTenantUuid, FullStateEventRequestV1Model fullStateEventRequestV1Model)
        {
            // verify the required parameter 'fullStateEventRequestV1Model' is set
            if (fullStateEventRequestV1Model == null)
                throw new ApiException(400, "Missing required parameter 'fullStateEventRequestV1Model' when calling FullStateEventV1Api->PostFullStateEvent");

            // A fresh RequestOptions per call keeps headers from piling up across requests on the
            // same instance.
            RequestOptions requestOptions = new RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };

            // A header is added only when the selector returns non-null, so an unselectable type
            // leaves the header out rather than adding a null value.
            var contentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", contentType);

            // The accept list offers problem+json next to plain JSON, so error bodies in that
            // format can be negotiated as well.
            var localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null)
                requestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // The tenant GUID travels as a header, not in the path, and is formatted by
            // ParameterToString with no format string.
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid, null));
            // The model becomes the request body, to be serialized by the client as
            // application/json.
            requestOptions.Data = fullStateEventRequestV1Model;
            // authentication (DsmWrite) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                // The prefixed key is looked up a second time here. When it is null or empty the
                // header is left out and the request goes without this credential.
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var responseTask = this.Client.Post<Object>("/v1/full-state-events", requestOptions, this.Configuration);
            // The synchronous Post already returns the finished ApiResponse, so responseTask holds
            // a result, not a task.
            var response = responseTask;
            // If there is an exception factory defined use it to generate the exception.
            // If the exception factory returns null do nothing.
            if (ExceptionFactory != null)
            {
                // The factory receives the operation name and the response. A non-null exception
                // is thrown, while null lets the response go back to the caller.
                Exception exception = ExceptionFactory("PostFullStateEvent", response);
                if (exception != null) throw exception;
            }

            // The ApiResponse is returned only if the factory produced no exception.
            return response;
        }

        /// <summary>
        /// Full State Event
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">UEM Tenant UUID</param>
        /// <param name="fullStateEventRequestV1Model"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task PostFullStateEventAsync(Guid uemTenantUuid, FullStateEventRequestV1Model fullStateEventRequestV1Model, CancellationToken cancellationToken = default)
        {
            // ConfigureAwait(false) lets the continuation run without the caller's synchronization
            // context; the ApiResponse is dropped, as in the synchronous wrapper.
            await PostFullStateEventWithHttpInfoAsync(uemTenantUuid, fullStateEventRequestV1Model, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Full State Event
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">UEM Tenant UUID</param>
        /// <param name="fullStateEventRequestV1Model"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> PostFullStateEventWithHttpInfoAsync(Guid uemTenantUuid, FullStateEventRequestV1Model fullStateEventRequestV1Model, CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'fullStateEventRequestV1Model' is set
            if (fullStateEventRequestV1Model == null)
                throw new ApiException(400, "Missing required parameter 'fullStateEventRequestV1Model' when calling FullStateEventV1Api->PostFullStateEvent");

            // Builds the same headers and body as the synchronous path. Any change to one path has
            // to be mirrored in the other for the two to stay identical.
            RequestOptions requestOptions = new RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };


            // Same rules as the synchronous path: each header is added only when the selector
            // returns non-null.
            var contentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", contentType);

            var localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null)
                requestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid, null));
            requestOptions.Data = fullStateEventRequestV1Model;
            // authentication (DsmWrite) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                // Left out when no DsmWrite key is configured, matching the synchronous behaviour.
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request

            var responseTask = await this.AsynchronousClient.PostAsync<Object>("/v1/full-state-events", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // If there is an exception factory defined use it to generate the exception.
            // If the exception factory returns null do nothing.
            if (ExceptionFactory != null)
            {
                // The exception factory runs only after the awaited call has finished, and with
                // the same operation name as the synchronous path, so one factory serves both.
                Exception exception = ExceptionFactory("PostFullStateEvent", responseTask);
                if (exception != null) throw exception;
            }

            return responseTask;
        }

        /// <summary>
        /// Gets default Async retry policy
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            // TaskCanceledException counts, including as an inner exception, only when its own
            // token was not cancelled. Cancellation the caller requested therefore stops the
            // retries, while other cancellations such as timeouts are retried.
            var exponentialRetryPolicy = Policy.Handle<HttpRequestException>()
                 .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .OrResult<HttpResponseMessage>(response => 
                { 
                    // Status codes of 500 and above are retried, plus 408. For example 500, 502 and
                    // 503 retry, while 404 and 429 go back to the caller unchanged by this
                    // policy.
                    return ((int)response.StatusCode) >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout; 
                })
                .Or<Polly.Timeout.TimeoutRejectedException>()
                .WaitAndRetryAsync(Polly.Contrib.WaitAndRetry.Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), 3, Environment.TickCount),
                    (result, timeSpan, retryCount, context) =>
                    {
                        // TimeSpan.Seconds is only the seconds component, so a 1.7 s delay logs as
                        // 1. For exceptions, result.Result is null and the status logs empty.
                        logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                        return Task.CompletedTask;
                    });

            // When enabled, the 429 policy sits inside the backoff policy. Each backoff attempt
            // can therefore make up to three throttled retries of its own before the outer policy
            // sees the result.
            if (supportRetryAfterStatus)
            {
                // Support throttle with the help of retry policy
                var rateLimitPolicy = Policy.HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                    .WaitAndRetryAsync(3,
                    (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                           (result, timeSpan, retryCount, context) =>
                           {
                               // Same message format as the backoff log, so throttle waits and
                               // backoff waits can be told apart only by the status code and the
                               // delay.
                               logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                               return Task.CompletedTask;
                           });

                // In Polly, outer.WrapAsync(inner) runs inner inside outer, so the rate-limit
                // policy here is the inner one.
                return exponentialRetryPolicy.WrapAsync(rateLimitPolicy);
            }
            else
            {
                return exponentialRetryPolicy;
            }
        }

        /// <summary>
        /// Gets Retry duration
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            // Ten seconds is the fallback whenever the response, its headers or Retry-After is
            // missing.
            var sleepDuration = TimeSpan.FromSeconds(10);
            var retryCondition = response?.Result?.Headers?.RetryAfter;
            if (retryCondition == null)
                return sleepDuration;
            // An absolute Retry-After date becomes the time left from the current UTC time until
            // that date.
            if (retryCondition.Date != null)
                return retryCondition.Date.Value - DateTime.UtcNow;
            // A delta in seconds is used only when it is above one second. For example
            // Retry-After: 30 waits 30 s, while Retry-After: 1 or 0 falls back to 10 s.
            if (retryCondition.Delta != null && retryCondition.Delta.GetValueOrDefault(sleepDuration).TotalSeconds > 1)
                return retryCondition.Delta.GetValueOrDefault(sleepDuration);
            return sleepDuration;
        }
    }
}
