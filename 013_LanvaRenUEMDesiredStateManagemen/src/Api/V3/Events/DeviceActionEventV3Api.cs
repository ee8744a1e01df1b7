/*
 * Sends device action change events for one channel to the service, as a POST to
 * /v3/channels/{channel-uuid}/events/device-actions, in a blocking form and an async form that
 * build identical requests. Every constructor resolves a configuration, stores the clients used
 * for both call paths and installs the default exception factory; the constructors that build an
 * ApiClient also attach a Polly retry policy to it. Each call checks the request body, adds
 * content negotiation headers, the tenant header and an optional write key header, then hands the
 * request to the client and maps the response to an exception through ExceptionFactory. The retry
 * policy retries transport failures, 408 and status codes of 500 and above with jittered backoff, and can
 * wrap an inner policy that waits on 429 replies as the server's Retry-After header directs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;

using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V3.Events;
using Microsoft.Extensions.Logging;
using System.Net.Http.Headers;
using System.Reflection;
using Polly;
using Polly.Contrib.WaitAndRetry;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V3.Events
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class DeviceActionEventV3Api : IDisposable, IDeviceActionEventV3Api, IDeviceActionEventV3ApiAsync, IApiAccessor
    {
        /// <summary>
        /// Placeholder that yields no exception for any response; every constructor replaces it
        /// with the configuration's default factory.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV3Api"/> class
        /// using the default configuration
        /// </summary>
        /// <returns></returns>
        public DeviceActionEventV3Api()
            :this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV3Api"/> class
        /// using a base path
        /// </summary>
        /// <param name="basePath">The base path</param>
        /// <param name="logger">An instance of logger</param>
        /// <param name="supportRetryAfterStatus">Enable 429 status handling in default policy</param>
        /// <returns></returns>
        public DeviceActionEventV3Api(String basePath, ILogger<DeviceActionEventV3Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Combines GlobalConfiguration.Instance with a configuration that sets only the base
            // path; the merged result is what every request and GetBasePath read.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );

            // The ApiClient is created from the merged base path, not the raw argument, and one
            // instance serves as both Client and AsynchronousClient, so Dispose releases the
            // client behind both call paths.
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // The retry policy is attached last, once the client exists; supportRetryAfterStatus
            // decides whether the 429 policy is wrapped in (see GetDefaultPolicy).
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV3Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger">An instance of logger</param>
        /// <param name="supportRetryAfterStatus">Enable 429 status handling in default policy</param>
        /// <returns></returns>
        public DeviceActionEventV3Api(Configuration configuration, ILogger<DeviceActionEventV3Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // A null configuration fails with ArgumentNullException before anything is merged or
            // built.
            if (configuration == null) throw new ArgumentNullException("configuration");
            
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );

            // Same wiring as the base-path constructor, now fed from the merged form of the
            // caller's configuration.
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV3Api"/> class
        /// using a client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="logger">An instance of logger</param>
        /// <param name="supportRetryAfterStatus">Enable 429 status handling in default policy</param>
        /// <returns></returns>
        public DeviceActionEventV3Api(HttpClient client, HttpClientHandler handler = null, ILogger<DeviceActionEventV3Api> logger = null, bool supportRetryAfterStatus = false)
            :this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV3Api"/> class
        /// using a base path and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="basePath">The base path</param>
        /// <param name="logger">An instance of logger</param>
        /// <param name="supportRetryAfterStatus">Enable 429 status handling in default policy</param>
        /// <returns></returns>
        public DeviceActionEventV3Api(HttpClient client, String basePath, HttpClientHandler handler = null, ILogger<DeviceActionEventV3Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // The caller's HttpClient is required; handler may stay null and is passed on to
            // ApiClient as given.
            if (client == null) throw new ArgumentNullException("client");
            
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );

            // Wraps the supplied HttpClient instead of creating one; when reached from the
            // overload without basePath, the argument is null and the merged configuration decides
            // the base path used.
            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV3Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        /// <param name="logger">An instance of logger</param>
        /// <param name="supportRetryAfterStatus">Enable 429 status handling in default policy</param>
        /// <returns></returns>
        public DeviceActionEventV3Api(HttpClient client, Configuration configuration, HttpClientHandler handler = null, ILogger<DeviceActionEventV3Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Both checks run before any state is set, so a failed construction leaves nothing
            // half wired.
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");
            
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );

            // Same ApiClient wiring as above, built around the caller's HttpClient and merged
            // configuration.
            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceActionEventV3Api"/> class
        /// using a client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        /// <param name="logger">An instance of logger</param>
        /// <param name="supportRetryAfterStatus">Enable 429 status handling in default policy</param>
        /// <returns></returns>
        public DeviceActionEventV3Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<DeviceActionEventV3Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // All three collaborators are required, and they are stored as given, without merging
            // with GlobalConfiguration.Instance.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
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
            // Only the ApiClient is disposed; the null-conditional call lets instances built from
            // separate client interfaces, where this constructor path assigns no ApiClient,
            // dispose without error.
            this.ApiClient?.Dispose();
        }

        /// <summary>
        /// Gets the API client.
        /// </summary>
        /// <value>An instance of the ApiClient</value>
        public ApiClient ApiClient { get; set; }
        /// <summary>
        /// Gets the Asynchronous API client.
        /// </summary>
        /// <value>An instance of the AsynchronousClient</value>
        public IAsynchronousClient AsynchronousClient { get; set; }
        /// <summary>
        /// Gets the synchronous client.
        /// </summary>
        /// <value>An instance of the ISynchronousClient</value>
        public ISynchronousClient Client { get; set; }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        /// <value>The base path</value>
        public String GetBasePath()
        {
            // Reads from Configuration, which is the merged configuration for most constructors
            // and the caller's own object for the interface-based one.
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
                // A multicast delegate built with += would run every target and return only the
                // last result, so it is rejected on read, which happens on every API call; a null
                // factory passes through.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // The setter accepts any delegate, including multicast or null; the check is left to
            // the getter.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Method for ActionChangeEvent
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="deviceActionChangeEventRequestV3"></param>
        /// <returns></returns>
        public void ActionChangeEvent(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV3 deviceActionChangeEventRequestV3)
        {
            // Discards the ApiResponse; failures still surface as exceptions from
            // ActionChangeEventWithHttpInfo.
            ActionChangeEventWithHttpInfo(channelUuid, uemTenantUuid, deviceActionChangeEventRequestV3);
        }

        /// <summary>
        /// Method for ActionChangeEvent
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="deviceActionChangeEventRequestV3"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<object> ActionChangeEventWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV3 deviceActionChangeEventRequestV3)
        {
            // verify the required parameter 'deviceActionChangeEventRequestV3' is set
            if (deviceActionChangeEventRequestV3 == null)
            {
                // A null body is reported as an ApiException with code 400 before any request is
                // built or sent; the Guid arguments are value types and need no check.
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'deviceActionChangeEventRequestV3' when calling DeviceActionEventV3Api->ActionChangeEvent");
            }

            // Collects headers, the path parameter and the body for this one call; a fresh
            // instance per call keeps concurrent calls from sharing headers.
            var localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/problem+json"
            };

            // The service takes a JSON body; the Content-Type header is only added when the
            // selection yields a value.
            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
            {
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);
            }

            // Replies are asked for as problem+json; Accept is likewise set only when a value is
            // selected.
            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
            {
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);
            }

            // The key matches the {channel-uuid} placeholder in the request path, and
            // ParameterToString turns the Guid into text.
            localVarRequestOptions.PathParameters.Add("channel-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(channelUuid)); // path parameter
            // The tenant travels as a uem-tenant-uuid header rather than in the path.
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = deviceActionChangeEventRequestV3;
            // The DsmWrite header is sent only when the configuration yields a non-empty prefixed
            // key; otherwise the request goes out without it.
            if(!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Post<object>("/v3/channels/{channel-uuid}/events/device-actions", localVarRequestOptions, this.Configuration);
            
            // Reading ExceptionFactory can itself throw InvalidOperationException for a multicast
            // delegate; a non-null factory maps the operation name and response to an exception,
            // and a null result lets the response be returned.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("ActionChangeEvent", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Method for ActionChangeEvent
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="deviceActionChangeEventRequestV3"></param>
        /// <param name="cancellationToken">Token that enables callers to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task ActionChangeEventAsync(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV3 deviceActionChangeEventRequestV3, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // ConfigureAwait(false) avoids resuming on the caller's synchronisation context; the
            // response is discarded as in ActionChangeEvent.
            await ActionChangeEventWithHttpInfoAsync(channelUuid, uemTenantUuid, deviceActionChangeEventRequestV3, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Method for ActionChangeEvent
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="deviceActionChangeEventRequestV3"></param>
        /// <param name="cancellationToken">Token that enables callers to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<object>> ActionChangeEventWithHttpInfoAsync(Guid channelUuid, Guid uemTenantUuid, DeviceActionChangeEventRequestV3 deviceActionChangeEventRequestV3, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // verify the required parameter 'deviceActionChangeEventRequestV3' is set
            if (deviceActionChangeEventRequestV3 == null)
            {
                // Same validation as the synchronous method: a null body throws before any request
                // is built or sent.
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'deviceActionChangeEventRequestV3' when calling DeviceActionEventV3Api->ActionChangeEvent");
            }

            // Request building below mirrors ActionChangeEventWithHttpInfo step for step, so a
            // change to headers or parameters must be made in both methods.
            var localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
            {
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);
            }

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
            {
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);
            }

            localVarRequestOptions.PathParameters.Add("channel-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(channelUuid)); // path parameter
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = deviceActionChangeEventRequestV3;
            // Same optional DsmWrite header rule as the synchronous path.
            if(!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.PostAsync<object>("/v3/channels/{channel-uuid}/events/device-actions", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // The same exception mapping as the synchronous path runs on the awaited response.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("ActionChangeEvent", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Builds the policy assigned to ApiClient.AsyncRetryPolicy. Transport errors, timeouts not
        /// caused by the caller's token, TimeoutRejectedException, 408 and any status of 500 and
        /// above are retried, while 4xx replies other than 408 are returned as they are.
        /// DecorrelatedJitterBackoffV2 with a one second median first delay and a count of 3 yields
        /// three waits, so at most four attempts, and it is seeded from Environment.TickCount so
        /// instances spread their retries differently.
        /// </summary>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            var defaultPolicy = Policy.Handle<HttpRequestException>()
            .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
            .OrResult<HttpResponseMessage>(response =>
                (int)response.StatusCode >= 500 ||
                response.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<Polly.Timeout.TimeoutRejectedException>()
            .WaitAndRetryAsync(Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1),3,Environment.TickCount),
                (result, timeSpan, retryCount, context) =>
                {
                    // result.Result is null when the attempt threw, so for exception-driven
                    // retries the logged status is empty.
                    logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                    return Task.CompletedTask;
                });

            if(supportRetryAfterStatus)
            {
                // A null response also counts as retryable here, and the wait before each of up to
                // three retries comes from GetRetryAfterDuration.
                var defaultPolicyALongWithRetryAfter = Policy.HandleResult<HttpResponseMessage>(static response =>
                {
                    return response == null || response.StatusCode == (HttpStatusCode)429;
                }).WaitAndRetryAsync(3, static (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                (result, timeSpan, retryCount, context) =>
                {
                    logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                    return Task.CompletedTask;
                });
                
                // WrapAsync makes defaultPolicy the outer policy, so each outer attempt runs the
                // whole inner 429 loop. Example: replies 429, 429, 503 make the inner policy wait
                // twice and then return the 503, which it does not handle, so the outer policy
                // backs off and starts the inner loop afresh; a fourth 429 after three inner
                // retries goes back to the caller, since the outer policy ignores 429.
                return defaultPolicy.WrapAsync(defaultPolicyALongWithRetryAfter);
            }

            // Without the flag, 429 replies come back unretried, as the default policy does not
            // handle them.
            return defaultPolicy;
        }   

        /// <summary>
        /// Turns a 429 reply's Retry-After header into a wait, falling back to 10 seconds when
        /// there is no response, no header or too small a delay.
        /// </summary>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            TimeSpan fallbackResult = TimeSpan.FromSeconds(10);
            // Each step is null-conditional, so a missing outcome, response or header ends at the
            // fallback.
            RetryConditionHeaderValue? retryValue = response?.Result?.Headers?.RetryAfter;
            if (retryValue is null)
            {
                return fallbackResult;
            }

            // An absolute date takes precedence over a delta; the wait is the time left until that
            // moment.
            if (retryValue.Date.HasValue)
            {
                return retryValue.Date.Value - DateTime.UtcNow;
            }

            // Only a delta above one second is used. Example: Retry-After: 30 gives 30 seconds,
            // while Retry-After: 1 or 0 fails the test and gives the 10 second fallback; an absent
            // delta defaults to 10 seconds and so also returns 10.
            if (retryValue.Delta.GetValueOrDefault(fallbackResult).TotalSeconds > 1)
            {
                return retryValue.Delta.GetValueOrDefault(fallbackResult);
            }

            return fallbackResult;
        }

    }
}
