/*
 * Sends device action and device change events to the desired state management service by posting
 * a JSON body to /v1/channels/{channel-uuid}/events/device-actions, with the tenant id in a
 * header. Each constructor merges the caller's settings onto GlobalConfiguration.Instance, builds
 * or accepts the clients that carry requests, installs the default exception factory and attaches
 * a retry policy to any ApiClient it created. The sync and async entry points build the same
 * request options, post them, and pass the response to ExceptionFactory, which decides whether it
 * becomes a thrown exception. GetDefaultPolicy builds the retry behaviour, optionally wrapping a
 * second policy that honours Retry-After on 429 responses.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.Events;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events;
using Polly;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.Events
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class DeviceActionEventV1Api : IDisposable, IDeviceActionEventV1Api, IDeviceActionEventV1ApiAsync, IApiAccessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV1Api"/> class
        /// using Configuration object
        /// </summary>
        /// <returns></returns>
        public DeviceActionEventV1Api() : this((string) null)
        {
        }

        /// <summary>
        /// Starts as a factory that returns null, so no response would ever raise an exception;
        /// every constructor below replaces it with Configuration.DefaultExceptionFactory.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV1Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="basePath">The base path.</param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">Specifies whether to retry for 429 status code.</param>
        /// <returns></returns>
        public DeviceActionEventV1Api(String basePath, ILogger<DeviceActionEventV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Only BasePath is supplied here; MergeConfigurations combines it with
            // GlobalConfiguration.Instance, so every other setting the request needs, such as API
            // keys, comes from the global instance.
            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );

            // The ApiClient is built from the merged base path, not the raw argument, so it sees
            // whatever the merge produced.
            ApiClient = new Client.ApiClient(Configuration.BasePath, logger);

            // One ApiClient object serves as both the synchronous and the asynchronous client, so
            // both entry points share its settings and its retry policy.
            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // The policy is attached after the ApiClient exists, and GetDefaultPolicy builds a new
            // policy for each instance, so retry settings are not shared between API objects.
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV1Api"/> class
        /// using a Configuration object.
        /// This allows for creating scoped configurations based on the GlobalConfiguration but overridden with given Configuration
        /// </summary>
        /// <param name="configuration">An instance of Configuration overriding the values provided by the GlobalConfiguration</param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">Specifies whether to retry for 429 status code.</param>
        /// <returns></returns>
        public DeviceActionEventV1Api(Client.Configuration configuration, ILogger<DeviceActionEventV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Checked before the merge so a missing configuration fails here with the parameter
            // name rather than inside MergeConfigurations.
            if (configuration == null) throw new ArgumentNullException("configuration");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );

            // As in the base-path constructor, the ApiClient takes the merged BasePath, so a
            // configuration without a base path still gets the global one.
            ApiClient = new Client.ApiClient(Configuration.BasePath, logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV1Api"/> class
        /// using a HttpClient instance
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient.</param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">Specifies whether to retry for 429 status code.</param>
        /// <returns></returns>
        public DeviceActionEventV1Api(HttpClient client, HttpClientHandler handler = null, ILogger<DeviceActionEventV1Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV1Api"/> class
        /// using a HttpClient instance
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="basePath">The base path.</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient.</param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">Specifies whether to retry for 429 status code.</param>
        /// <returns></returns>
        public DeviceActionEventV1Api(HttpClient client, String basePath, HttpClientHandler handler = null, ILogger<DeviceActionEventV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // The HttpClient is required here, while handler, logger and basePath may be null; the
            // basePath-less overload above forwards to this constructor with a null base path.
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );

            // The caller's HttpClient, and the handler if given, are handed to the ApiClient that
            // this object creates and later disposes through Dispose.
            ApiClient = new Client.ApiClient(client, Configuration.BasePath, handler, logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV1Api"/> class
        /// using a HttpClient instance
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="configuration">An instance of Configuration overriding the values provided by the GlobalConfiguration</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient.</param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">Specifies whether to retry for 429 status code.</param>
        /// <returns></returns>
        public DeviceActionEventV1Api(HttpClient client, Client.Configuration configuration, HttpClientHandler handler = null, ILogger<DeviceActionEventV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Configuration is checked first, so when both arguments are null the exception names
            // configuration.
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );

            // Same wiring as the HttpClient-with-base-path constructor, but the base path comes
            // from the merged configuration.
            ApiClient = new Client.ApiClient(client, Configuration.BasePath, handler, logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV1Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client">An instance of ISynchronousClient</param>
        /// <param name="asyncClient">An instance of IAsynchronousClient</param>
        /// <param name="configuration">An instance of IReadableConfiguration</param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">Specifies whether to retry for 429 status code.</param>
        /// <returns></returns>
        public DeviceActionEventV1Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<DeviceActionEventV1Api> logger= null, bool supportRetryAfterStatus = false)
        {
            // All three arguments are required; unlike the other constructors, the configuration
            // is used as given and is not merged with GlobalConfiguration.Instance.
            if(client == null) throw new ArgumentNullException("client");
            if(asyncClient == null) throw new ArgumentNullException("asyncClient");
            if(configuration == null) throw new ArgumentNullException("configuration");

            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (ApiClient != null)
            {
                ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
            }
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            // Disposes whatever ApiClient currently holds; clients passed in as ISynchronousClient
            // or IAsynchronousClient are not referenced by ApiClient and are left to their owner.
            this.ApiClient?.Dispose();
        }

        /// <summary>
        /// Holds the ApiClient if created
        /// </summary>
        public Client.ApiClient ApiClient { get; set; }

        /// <summary>
        /// The client for accessing this underlying API asynchronously.
        /// </summary>
        public Client.IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// The client for accessing this underlying API synchronously.
        /// </summary>
        public Client.ISynchronousClient Client { get; set; }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        /// <value>The base path</value>
        public String GetBasePath()
        {
            // Reads from the current Configuration, so assigning a new Configuration later changes
            // the result.
            return this.Configuration.BasePath;
        }

        /// <summary>
        /// Gets or sets the configuration object
        /// </summary>
        /// <value>An instance of the Configuration</value>
        public Client.IReadableConfiguration Configuration { get; set; }

        /// <summary>
        /// Provides a factory method hook for the creation of exceptions.
        /// </summary>
        public Client.ExceptionFactory ExceptionFactory
        {
            get
            {
                // A multicast delegate is rejected because a single response can produce only one
                // exception to throw; the check runs on every read, so the setter itself never
                // fails.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // Setting null disables the exception check in both entry points, and failed responses
            // are then returned to the caller instead of thrown.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// 81 - Action scheduling changes or 82 - Device changes  The device changes event is sent to the client after there is a change with the device() Sent to client if, Assignments - Device is added to a sample Assignment., Dupliate -  When you create a sample by duplicating another one., Update -   Device/User is removed from samples assignment.,  UpdateAssignment - Update the samples assignment  This event does not follow the standard data model design that other events in this API follow. This design was chosen to give the UEM flexibility to determine what data should be provided to support their application optimizations.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="deviceActionChangeEventRequest"></param>
        /// <returns></returns>
        public void ActionChangeEvent(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequest deviceActionChangeEventRequest)
        {
            // Discards the ApiResponse, so a caller that needs the status code or headers must
            // call ActionChangeEventWithHttpInfo instead.
            ActionChangeEventWithHttpInfo(channelUuid, uemTenantUuid, deviceActionChangeEventRequest);
        }

        /// <summary>
        /// 81 - Action scheduling changes or 82 - Device changes  The device changes event is sent to the client after there is a change with the device() Sent to client if, Assignments - Device is added to a sample Assignment., Dupliate -  When you create a sample by duplicating another one., Update -   Device/User is removed from samples assignment.,  UpdateAssignment - Update the samples assignment  This event does not follow the standard data model design that other events in this API follow. This design was chosen to give the UEM flexibility to determine what data should be provided to support their application optimizations.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="deviceActionChangeEventRequest"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        public Client.ApiResponse<Object> ActionChangeEventWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequest deviceActionChangeEventRequest)
        {
            // verify the required parameter 'deviceActionChangeEventRequest' is set
            if (deviceActionChangeEventRequest == null)
                throw new Client.ApiException(400, "Missing required parameter 'deviceActionChangeEventRequest' when calling DeviceActionEventV1Api->ActionChangeEvent");

            // Only reached with a non-null request body; a null body is rejected above with a
            // client-side ApiException carrying 400, before any network call is made.
            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();

            // The body is sent as JSON, and error replies are expected in problem+json form.
            string[] _contentTypes = new string[] {
                "application/json"
            };
            string[] _accepts = new string[] {
                "application/problem+json"
            };

            // to determine the Content-Type header
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            // The header is added only when the selection returns a value, so a null result sends
            // the request without an explicit Content-Type.
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            // to determine the Accept header
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // set "formParams" to empty
            localVarRequestOptions.PathParameters.Add("channel-uuid", ClientUtils.ParameterToString(channelUuid)); // path parameter
            // The channel id fills the {channel-uuid} placeholder in the path, while the tenant id
            // travels as a header, so both Guids are needed for every event.
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            // The request object becomes the body that the client posts.
            localVarRequestOptions.Data = deviceActionChangeEventRequest;

            // The DsmWrite header is added only when the configuration yields a non-empty key with
            // its prefix; without one the request is still sent, just without that header.
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Post<Object>("/v1/channels/{channel-uuid}/events/device-actions", localVarRequestOptions, this.Configuration);

            // The getter runs after the request has already been posted, so a multicast factory
            // throws InvalidOperationException only once the event has been sent.
            if (ExceptionFactory != null)
            {
                // The factory receives the method name and the response, and a null result means
                // the response is treated as success.
                Exception _exception = ExceptionFactory("ActionChangeEvent", localVarResponse);
                if (_exception != null) throw _exception;
            }

            // Returned only when the factory produced no exception.
            return localVarResponse;
        }

        /// <summary>
        /// 81 - Action scheduling changes or 82 - Device changes  The device changes event is sent to the client after there is a change with the device() Sent to client if, Assignments - Device is added to a sample Assignment., Dupliate -  When you create a sample by duplicating another one., Update -   Device/User is removed from samples assignment.,  UpdateAssignment - Update the samples assignment  This event does not follow the standard data model design that other events in this API follow. This design was chosen to give the UEM flexibility to determine what data should be provided to support their application optimizations.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="deviceActionChangeEventRequest"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task ActionChangeEventAsync(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequest deviceActionChangeEventRequest, System.Threading.CancellationToken cancellationToken = default)
        {
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context, so callers that block on this task do not deadlock on a UI or request
            // context.
            await ActionChangeEventWithHttpInfoAsync(channelUuid, uemTenantUuid, deviceActionChangeEventRequest, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// 81 - Action scheduling changes or 82 - Device changes  The device changes event is sent to the client after there is a change with the device() Sent to client if, Assignments - Device is added to a sample Assignment., Dupliate -  When you create a sample by duplicating another one., Update -   Device/User is removed from samples assignment.,  UpdateAssignment - Update the samples assignment  This event does not follow the standard data model design that other events in this API follow. This design was chosen to give the UEM flexibility to determine what data should be provided to support their application optimizations.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="deviceActionChangeEventRequest"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<Client.ApiResponse<Object>> ActionChangeEventWithHttpInfoAsync(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequest deviceActionChangeEventRequest, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'deviceActionChangeEventRequest' is set
            if (deviceActionChangeEventRequest == null)
                throw new Client.ApiException(400, "Missing required parameter 'deviceActionChangeEventRequest' when calling DeviceActionEventV1Api->ActionChangeEvent");

            // Builds the same request options as the synchronous method; the only differences are
            // the awaited PostAsync and the cancellation token passed through.
            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };
            string[] _accepts = new string[] {
                "application/problem+json"
            };

            // to determine the Content-Type header
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            // As in the sync path, a null content type leaves the header out.
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            // to determine the Accept header
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // set "formParams" to empty
            localVarRequestOptions.PathParameters.Add("channel-uuid", ClientUtils.ParameterToString(channelUuid)); // path parameter
            // Path and header placement match the synchronous call, so both entry points hit the
            // same endpoint with the same tenant header.
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = deviceActionChangeEventRequest;

            // The key lookup runs twice, once for the test and once for the value, exactly as in
            // the synchronous path.
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.PostAsync<Object>("/v1/channels/{channel-uuid}/events/device-actions", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // Checked after the awaited post, so cancellation or transport errors surface from
            // PostAsync before the factory is consulted.
            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("ActionChangeEvent", localVarResponse);
                if (_exception != null) throw _exception;
            }

            // Returned only when the factory produced no exception, matching the synchronous
            // method.
            return localVarResponse;
        }

        /// <summary>
        /// Retries for http request returning the default Http response status codes except 200, 201, 202, 203, 204, 205, 206, 207, 208, 226
        /// </summary>
        /// <returns></returns>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            // Retries network errors, timeouts that did not come from a cancelled token, rejected
            // timeout policies, 408 responses and any status of 500 and above; for example 500, 502,
            // 503 and 504 are retried, while 429 and all 4xx other than 408 are returned at
            // once. Up to three retries follow the first attempt, so at most four calls, with
            // decorrelated jitter delays around a one-second median, seeded from
            // Environment.TickCount.
            var httpRetryPolicy = Policy
                .Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<Polly.Timeout.TimeoutRejectedException>()
                .WaitAndRetryAsync(Polly.Contrib.WaitAndRetry.Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), 3, Environment.TickCount),
                (result, timeSpan, retryCount, context) =>
                {
                    // timeSpan.Seconds is only the seconds component, so a 1.7 second wait logs 1;
                    // when the failure was an exception, result.Result is null and the status is
                    // logged as empty.
                    logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                    return Task.CompletedTask;
                });

            // With the flag off, 429 responses are not retried at all and are returned to the
            // caller.
            if (supportRetryAfterStatus)
            {
                // Treats a null response or status 429 as retryable, up to three retries, with
                // each wait taken from GetRetryAfterDuration for that response.
                var retryAfterPolicy = Policy
                    .HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                    .WaitAndRetryAsync(retryCount: 3,
                        sleepDurationProvider: (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                        onRetryAsync: (result, timeSpan, retryCount, context) =>
                        {
                            // Same logging as the outer policy, including the seconds-component
                            // truncation of the wait.
                            logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                            return Task.CompletedTask;
                        }
                    );

                // The 5xx policy is outer and the 429 policy inner, so throttling is retried
                // first; if an outer retry happens, the inner policy starts again, allowing up to
                // 4 × 4 = 16 calls when 429 and 5xx responses alternate.
                return httpRetryPolicy.WrapAsync(retryAfterPolicy);
            }
            else
            {
                return httpRetryPolicy;
            }
        }

        /// <summary>
        /// Works out how long to wait after a throttled response, using the response's Retry-After
        /// header when present and 10 seconds otherwise.
        /// </summary>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            TimeSpan defaultRetryAfterDuration = TimeSpan.FromSeconds(10);
            // The null-conditional chain yields null for a missing DelegateResult, for a failure
            // that carried an exception instead of a response, or for a response without
            // Retry-After; all three fall back to 10 seconds.
            RetryConditionHeaderValue retryAfter = response?.Result?.Headers?.RetryAfter;

            if (retryAfter == null)
            {
                return defaultRetryAfterDuration;
            }
            // For a date value the wait is that date minus the current UTC time; a date 30 seconds
            // ahead gives about 30 seconds.
            if (retryAfter.Date.HasValue)
            {
                return retryAfter.Date.Value - DateTime.UtcNow;
            }
            // For a delta value, only waits longer than one second are honoured: Retry-After: 5
            // gives 5 seconds, while 1 or 0 fall through to the 10-second default.
            if (retryAfter.Delta.GetValueOrDefault(defaultRetryAfterDuration).TotalSeconds > 1)
            {
                return retryAfter.Delta.GetValueOrDefault(defaultRetryAfterDuration);
            }
            // Also reached when the header has neither a date nor a delta.
            return defaultRetryAfterDuration;
        }
    }
}
