/*
 * Posts device action change events to one channel's device-actions endpoint and holds the HTTP
 * clients, configuration and retry policy that the call needs. Every constructor sets three shared
 * pieces before any call is made: the configuration, the synchronous and asynchronous clients, and
 * the exception factory. The constructors that build their own ApiClient also attach a retry
 * policy to it. The sync and async send methods build the same request options (content and accept
 * headers, channel path value, tenant header, body, optional write key), post them through the
 * matching client, and pass the response to the exception factory, which may turn it into a thrown
 * exception. The retry policy retries transport failures, client-side timeouts and some server
 * errors with jittered backoff, and can wrap an inner policy that retries too-many-requests
 * replies after the server's Retry-After delay.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using Polly.Retry;
using Polly.Contrib.WaitAndRetry;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.Events;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2.Events
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class DeviceActionEventV2Api : IDisposable, IDeviceActionEventV2Api, IDeviceActionEventV2ApiAsync, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        /// <summary>
        /// Starts as a delegate that returns null for any response, so no exception is raised until
        /// something replaces it; every constructor here swaps in the configuration's default
        /// factory.
        /// </summary>
        private LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV2Api"/> class
        /// using <see cref="Configuration"/>.
        /// </summary>
        /// <returns></returns>
        public DeviceActionEventV2Api() : this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV2Api"/> class
        /// using Configuration object.
        /// </summary>
        /// <param name="basePath">The baseURL</param>
        /// <param name="logger">The logger</param>
        /// <param name="supportRetryAfterStatus">Support RetryAfter Status. By Default support for retry after status is false</param>
        /// <returns></returns>
        public DeviceActionEventV2Api(String basePath, ILogger<DeviceActionEventV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Combines the global configuration instance with a fresh configuration that carries
            // only the given base path; the ApiClient below is built from the merged result's base
            // path, so a null argument is handed to the merge rather than used directly.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            // One ApiClient is created here and assigned to both the synchronous and asynchronous
            // client slots, so sync and async calls share it, and Dispose releases it because this
            // instance created it.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;

            // The retry policy is attached once the client exists; supportRetryAfterStatus decides
            // whether too-many-requests replies get their own inner retry layer.
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV2Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="logger">The logger</param>
        /// <param name="supportRetryAfterStatus">Support RetryAfter Status. By Default support for retry after status is false</param>
        /// <returns></returns>
        public DeviceActionEventV2Api(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, ILogger<DeviceActionEventV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Rejected up front, so a null configuration never reaches the merge.
            if (configuration == null) throw new ArgumentNullException("configuration");

            // The caller's configuration is merged with the global instance, and the merged
            // result, not the argument, is what Configuration holds and what the base path is read
            // from.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );
            // Apart from where the configuration comes from, the setup from here on matches the
            // base-path constructor.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;

            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV2Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="client">An instance of HttpClient.</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient.</param>
        /// <param name="logger">The logger</param>
        /// <param name="supportRetryAfterStatus">Support RetryAfter Status. By Default support for retry after status is false</param>
        /// <returns></returns>
        public DeviceActionEventV2Api(System.Net.Http.HttpClient client, System.Net.Http.HttpClientHandler handler = null, ILogger<DeviceActionEventV2Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV2Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="client">An instance of HttpClient.</param>
        /// <param name="basePath">The baseURL</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient.</param>
        /// <param name="logger">The logger</param>
        /// <param name="supportRetryAfterStatus">Support RetryAfter Status. By Default support for retry after status is false</param>
        /// <returns></returns>
        public DeviceActionEventV2Api(System.Net.Http.HttpClient client, String basePath, System.Net.Http.HttpClientHandler handler = null, ILogger<DeviceActionEventV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // The given HttpClient is required, while the handler may stay null and is passed on
            // as it is.
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            // This ApiClient is built around the caller's HttpClient and optional handler instead
            // of creating its own, and it is still stored in ApiClient, so Dispose reaches it.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;

            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV2Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="client">An instance of HttpClient.</param>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient.</param>
        /// <param name="logger">The logger</param>
        /// <param name="supportRetryAfterStatus">Support RetryAfter Status. By Default support for retry after status is false</param>
        /// <returns></returns>
        public DeviceActionEventV2Api(System.Net.Http.HttpClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, System.Net.Http.HttpClientHandler handler = null, ILogger<DeviceActionEventV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Both arguments are checked before anything is merged or built; the configuration is
            // checked first, so when both are null the error names it.
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );
            // Same as the HttpClient-and-base-path constructor, except that the base path comes
            // from the merged caller configuration.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;

            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV2Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="client">An instance of HttpClient.</param>
        /// <param name="asyncClient">An instance of IAsynchronousClient.</param>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="logger">The logger</param>
        /// <param name="supportRetryAfterStatus">Support RetryAfter Status. By Default support for retry after status is false</param>
        /// <returns></returns>
        public DeviceActionEventV2Api(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ISynchronousClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IAsynchronousClient asyncClient, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IReadableConfiguration configuration, ILogger<DeviceActionEventV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // All three dependencies are required because every send path reads Configuration and
            // one of the two clients.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // The supplied clients and configuration are used as given, with no merge against the
            // global configuration and no ApiClient created, so ApiClient stays null and Dispose
            // does nothing unless the property is set later.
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
            // Null-conditional, because only the constructors that build an ApiClient set it;
            // clients passed in from outside are left for their owner to release.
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
            // Reads from Configuration rather than ApiClient, so it reports the merged base path,
            // or, for the injected-clients constructor, the base path of the supplied
            // configuration.
            return this.Configuration.BasePath;
        }

        /// <summary>
        /// Gets or sets the configuration object
        /// </summary>
        /// <value>An instance of the Configuration</value>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IReadableConfiguration Configuration { get; set; }

        /// <summary>
        /// Provides a factory method hook for the creation of exceptions.
        /// </summary>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ExceptionFactory ExceptionFactory
        {
            get
            {
                // A multicast delegate would run every handler but return only the last one's
                // result, so one handler's exception could be lost. The getter refuses such a
                // delegate, which makes each send method throw InvalidOperationException at its
                // factory check after the request has already been posted.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // The setter accepts null and multicast values alike; with null, the send methods skip
            // the exception check and return every response unchanged.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Receive actions performed on device change events from the Digital Twin Service (DTS) and send DeviceActionStatus events to the Endpoint Manager 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">the uuid of the channel</param>
        /// <param name="uemTenantUuid">ID of the tenant originating the API request. Automatically populated by the API gateway (optional, default to 00000000-0000-0000-0000-000000000000)</param>
        /// <param name="deviceActionChangeEventRequestV2"></param>
        /// <returns></returns>
        public void ActionChangeEvent(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV2 deviceActionChangeEventRequestV2)
        {
             // Delegates to the WithHttpInfo variant and drops the ApiResponse, so callers learn
             // of a failure only through a thrown exception.
             ActionChangeEventWithHttpInfo(channelUuid, uemTenantUuid, deviceActionChangeEventRequestV2);
        }

        /// <summary>
        /// Receive actions performed on device change events from the Digital Twin Service (DTS) and send DeviceActionStatus events to the Endpoint Manager 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">the uuid of the channel</param>
        /// <param name="uemTenantUuid">ID of the tenant originating the API request. Automatically populated by the API gateway (optional, default to 00000000-0000-0000-0000-000000000000)</param>
        /// <param name="deviceActionChangeEventRequestV2"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<object> ActionChangeEventWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV2 deviceActionChangeEventRequestV2)
        {
            // verify the required parameter 'deviceActionChangeEventRequestV2' is set
            if (deviceActionChangeEventRequestV2 == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'deviceActionChangeEventRequestV2' when calling DeviceActionEventV2Api->ActionChangeEvent");

            // Reached only with a non-null request model, because a null one is rejected above
            // with an ApiException carrying 400 before anything is sent. A fresh RequestOptions
            // per call keeps headers and path values from carrying over between calls that share
            // this instance.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions requestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/problem+json"
            };

            // The selector may return null, and the header is then left off rather than sent
            // empty; the same holds for Accept below.
            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) requestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) requestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // The key must match the {channel-uuid} placeholder in the path posted below; the GUID
            // is turned to text with no format string.
            requestOptions.PathParameters.Add("channel-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(channelUuid, null)); // path parameter
            // The tenant travels as a header, not in the path, and is always added, since a Guid
            // cannot be null.
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid, null)); // header parameter
            // The request model becomes the body data of the post.
            requestOptions.Data = deviceActionChangeEventRequestV2;
            // authentication (DsmWrite) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                // The prefixed key is fetched twice, once for the test and once for the value;
                // with no key configured, the request goes out with no DsmWrite header at all.
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var apiResponse = this.Client.Post<Object>("/v2/channels/{channel-uuid}/events/device-actions", requestOptions, this.Configuration);
            // The factory is read through its getter, which can throw for a multicast delegate. A
            // non-null exception it returns for the ActionChangeEvent name is thrown; otherwise
            // the response is returned whatever its status.
            if (this.ExceptionFactory != null)
            {
                Exception exception0 = this.ExceptionFactory("ActionChangeEvent", apiResponse);
                if (exception0 != null) throw exception0;
            }
            return apiResponse;
        }

        /// <summary>
        /// Receive actions performed on device change events from the Digital Twin Service (DTS) and send DeviceActionStatus events to the Endpoint Manager 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">the uuid of the channel</param>
        /// <param name="uemTenantUuid">ID of the tenant originating the API request. Automatically populated by the API gateway (optional, default to 00000000-0000-0000-0000-000000000000)</param>
        /// <param name="deviceActionChangeEventRequestV2"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task ActionChangeEventAsync(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV2 deviceActionChangeEventRequestV2, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
             // Awaits the WithHttpInfo variant with ConfigureAwait(false), so the continuation
             // need not resume on the caller's synchronization context, and discards the response.
             await ActionChangeEventWithHttpInfoAsync(channelUuid, uemTenantUuid, deviceActionChangeEventRequestV2, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Receive actions performed on device change events from the Digital Twin Service (DTS) and send DeviceActionStatus events to the Endpoint Manager 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">the uuid of the channel</param>
        /// <param name="uemTenantUuid">ID of the tenant originating the API request. Automatically populated by the API gateway (optional, default to 00000000-0000-0000-0000-000000000000)</param>
        /// <param name="deviceActionChangeEventRequestV2"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (void)</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<object>> ActionChangeEventWithHttpInfoAsync(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV2 deviceActionChangeEventRequestV2, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // verify the required parameter 'deviceActionChangeEventRequestV2' is set
            if (deviceActionChangeEventRequestV2 == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'deviceActionChangeEventRequestV2' when calling DeviceActionEventV2Api->ActionChangeEvent");

            // From here the request is built exactly as in the synchronous variant; only the
            // client, the awaited PostAsync and the cancellation token passed to it differ.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions requestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) requestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) requestOptions.HeaderParameters.Add("Accept", localVarAccept);

            requestOptions.PathParameters.Add("channel-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(channelUuid, null)); // path parameter
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid, null)); // header parameter
            requestOptions.Data = deviceActionChangeEventRequestV2;
            // authentication (DsmWrite) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var apiResponse = await this.AsynchronousClient.PostAsync<Object>("/v2/channels/{channel-uuid}/events/device-actions", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);
            // Same exception check as the synchronous path, with the same ActionChangeEvent name,
            // so a factory cannot tell sync and async calls apart by name.
            if (this.ExceptionFactory != null)
            {
                Exception exception0 = this.ExceptionFactory("ActionChangeEvent", apiResponse);
                if (exception0 != null) throw exception0;
            }
            return apiResponse;
        }

        /// <summary>
        /// Default Wait and Retry Policy
        /// </summary>
        /// <returns></returns>
        private static AsyncPolicy<System.Net.Http.HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            // The outer policy treats these as failures: HttpRequestException; a
            // TaskCanceledException, thrown alone or as an inner exception, whose token was not
            // cancelled, which tells an HttpClient timeout apart from cancellation requested
            // through the token; responses with status 500 and above, so 500, 502 or 503 are
            // retried; 408 Request Timeout; and Polly's TimeoutRejectedException.
            AsyncRetryPolicy<System.Net.Http.HttpResponseMessage> timeoutPolicy = Policy.Handle<System.Net.Http.HttpRequestException>()
            .OrInner<TaskCanceledException>(ex => ex.CancellationToken.IsCancellationRequested == false)
            .OrResult<System.Net.Http.HttpResponseMessage>(response => (int)response.StatusCode >= 500 || response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
            .Or<Polly.Timeout.TimeoutRejectedException>()
#pragma warning disable CA2000 // Dispose objects before losing scope
            .WaitAndRetryAsync
#pragma warning restore CA2000 // Dispose objects before losing scope
            (
                Backoff.DecorrelatedJitterBackoffV2(medianFirstRetryDelay: TimeSpan.FromSeconds(1), retryCount: 3, seed: Environment.TickCount),
                onRetryAsync: (result, timeSpan, retryCount, context) =>
                {
                    // Logs the status code, which is null when the attempt threw instead of
                    // returning, and the delay's Seconds component, so a 1.5 second delay is
                    // logged as 1.
                    logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                    return System.Threading.Tasks.Task.CompletedTask;
                }
            );

            // Without Retry-After support, the jittered policy is returned alone: up to three
            // retries, four attempts in all, with delays drawn from decorrelated jitter around a
            // one-second median. The jitter is seeded from Environment.TickCount, so instances
            // built at different moments get different sequences.
            if (supportRetryAfterStatus is false)
            {
                return timeoutPolicy;
            }

            // The inner policy retries a null response or a 429 Too Many Requests up to three
            // times, each time waiting whatever GetRetryAfterDuration derives from that response.
            AsyncRetryPolicy<System.Net.Http.HttpResponseMessage> transientStatusPolicy = Policy.HandleResult<System.Net.Http.HttpResponseMessage>(response => response == null || response.StatusCode == (System.Net.HttpStatusCode)429)
          .WaitAndRetryAsync
          (
              3,
              (retryCount, response, context) => System.TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                onRetryAsync: (result, timeSpan, retryCount, context) =>
                {
                    // Same log line as the outer policy, so entries from the two layers look alike
                    // and show only the status code, the delay's Seconds component and the attempt
                    // count.
                    logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                    return System.Threading.Tasks.Task.CompletedTask;
                }
          );

            // timeoutPolicy.WrapAsync(transientStatusPolicy) makes the jittered policy the outer
            // layer and the 429 policy the inner one, so each outer attempt gets up to four tries
            // against 429s. A 429 that outlasts them reaches the outer layer, which does not
            // handle 429, and is returned. Exceptions and statuses of 500 and above pass through the
            // inner layer and are retried outside, for at most 16 sends in all.
            return timeoutPolicy.WrapAsync(transientStatusPolicy);
        }

        /// <summary>
        /// Turns a Retry-After header into a wait, defaulting to 10 seconds when the header is
        /// missing or too short; an attempt that threw rather than returned has no Result and also
        /// gets the default.
        /// </summary>
        private static System.TimeSpan GetRetryAfterDuration(DelegateResult<System.Net.Http.HttpResponseMessage> response)
        {
            var backOffDefaultDuration = TimeSpan.FromSeconds(10);
            // Each step is null-conditional, so a null outcome, a null response message or a
            // missing header all end as null here.
            var retryCondition = response?.Result?.Headers?.RetryAfter;

            if (retryCondition is null)
            {
                return backOffDefaultDuration;
            }

            // An absolute date takes priority over a delta: the wait is that date minus the
            // current UTC time, so a date 30 seconds ahead yields about 30 seconds.
            if (retryCondition.Date is not null)
            {
                return retryCondition.Date.Value - DateTime.UtcNow;
            }

            // A delta is used only when it is longer than one second: 120 gives 120 seconds, while
            // 1 or 0 fall through to the 10-second default. GetValueOrDefault also maps a header
            // with neither date nor delta to the default.
            if (retryCondition.Delta.GetValueOrDefault(backOffDefaultDuration).TotalSeconds > 1)
            {
                return retryCondition.Delta.GetValueOrDefault(backOffDefaultDuration);
            }

            return backOffDefaultDuration;
        }
    }
}
