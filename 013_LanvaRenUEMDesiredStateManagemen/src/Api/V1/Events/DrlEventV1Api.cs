/*
 * Sends a device's desired-resources report for one tenant and channel to the state-management
 * service as a JSON POST, either blocking or asynchronous. Each constructor sets up the state that
 * the calls share: the configuration (base path and API keys), the blocking and asynchronous
 * clients, and the exception factory that decides whether a response becomes a thrown error. The
 * constructors that build their own ApiClient also attach a Polly policy from GetDefaultPolicy.
 * That policy retries transient failures with jittered backoff and, if the flag is set, retries
 * 429 responses after the server's Retry-After wait. Every request builds a fresh RequestOptions,
 * so the instance keeps no per-request state.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Retry;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.Events;

/// <summary>
/// Implements both the blocking and the task-based interface over the same clients, so dispose it
/// to release any ApiClient it created.
/// </summary>
public class DrlEventV1Api : IDisposable, IDrlEventV1Api, IDrlEventV1ApiAsync, Client.IApiAccessor
{
    /// <summary>
    /// Starts as a factory that returns null for every response, so nothing is thrown until a
    /// constructor or caller assigns another one.
    /// </summary>
    private Client.ExceptionFactory _exceptionFactory = (name, response) => null;

    /// <summary>
    /// Delegates with no base path, no logger and 429 retries switched off.
    /// </summary>
    public DrlEventV1Api() : this((string?)null)
    {
    }

    public DrlEventV1Api(string? basePath, ILogger<DrlEventV1Api>? logger = null, bool supportRetryAfterStatus = false)
    {
        // The merged result becomes Configuration, not the argument itself, and the base path read
        // on the next line comes from it.
        Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
            new Client.Configuration { BasePath = basePath });
        ApiClient = new Client.ApiClient(Configuration.BasePath, logger);
        // One ApiClient serves both blocking and asynchronous calls, so the retry policy set below
        // is attached to the instance both of them use.
        Client = ApiClient;
        AsynchronousClient = ApiClient;
        ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
        // Set last, once the ApiClient exists; the flag decides whether 429 responses are retried
        // as well.
        ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
    }

    public DrlEventV1Api(Client.Configuration configuration, ILogger<DrlEventV1Api>? logger = null, bool supportRetryAfterStatus = false)
    {
        if (configuration == null)
            throw new ArgumentNullException(nameof(configuration));

        Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
            configuration
        );
        ApiClient = new Client.ApiClient(Configuration.BasePath, logger);
        Client = ApiClient;
        AsynchronousClient = ApiClient;
        ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
        ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
    }

    /// <summary>
    /// Forwards with a null base path to the overload that takes an HttpClient and a base path.
    /// </summary>
    public DrlEventV1Api(HttpClient client, HttpClientHandler? handler = null, ILogger<DrlEventV1Api>? logger = null, bool supportRetryAfterStatus = false) : this(client, (string?)null, handler, logger, supportRetryAfterStatus)
    {
    }

    public DrlEventV1Api(HttpClient client, string? basePath, HttpClientHandler? handler = null, ILogger<DrlEventV1Api>? logger = null, bool supportRetryAfterStatus = false)
    {
        if (client == null) throw new ArgumentNullException(nameof(client));

        Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
            new Client.Configuration { BasePath = basePath }
        );
        // Wraps the caller's HttpClient and optional handler instead of creating new ones.
        ApiClient = new Client.ApiClient(client, Configuration.BasePath, handler, logger);
        Client = ApiClient;
        AsynchronousClient = ApiClient;
        ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
        ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
    }

    public DrlEventV1Api(HttpClient client, Client.Configuration configuration, HttpClientHandler? handler = null, ILogger<DrlEventV1Api>? logger = null, bool supportRetryAfterStatus = false)
    {
        // Configuration is checked before client, so a call with both null reports configuration.
        if (configuration == null) throw new ArgumentNullException(nameof(configuration));
        if (client == null) throw new ArgumentNullException(nameof(client));

        Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
            configuration
        );
        ApiClient = new Client.ApiClient(client, Configuration.BasePath, handler, logger);
        Client = ApiClient;
        AsynchronousClient = ApiClient;
        ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
        ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
    }

    /// <summary>
    /// Takes clients that are already built and stores the configuration as given, without merging
    /// it with the global one.
    /// </summary>
    public DrlEventV1Api(Client.ISynchronousClient client, Client.IAsynchronousClient asyncClient, Client.IReadableConfiguration configuration, ILogger<DrlEventV1Api>? logger = null, bool supportRetryAfterStatus = false)
    {
        if (client == null) throw new ArgumentNullException(nameof(client));
        if (asyncClient == null) throw new ArgumentNullException(nameof(asyncClient));
        if (configuration == null) throw new ArgumentNullException(nameof(configuration));

        // The injected clients may be different objects: blocking requests go through Client and
        // asynchronous ones through AsynchronousClient.
        Client = client;
        AsynchronousClient = asyncClient;
        Configuration = configuration;
        ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
        if (ApiClient != null)
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
    }

    /// <summary>
    /// Disposes resources if they were created by us
    /// </summary>
    public void Dispose()
    {
        // Only ApiClient is released; clients passed in through the interface constructor are not
        // disposed here.
        ApiClient?.Dispose();
    }


    /// <summary>
    /// The client for accessing this underlying API asynchronously.
    /// </summary>
    public Client.ApiClient ApiClient { get; set; }

    /// <summary>
    /// Gets the base path of the API client.
    /// </summary>
    /// <value>The base path</value>
    public String GetBasePath()
    {
        // Reads from Configuration, which for most constructors is the merge of the global
        // configuration and the one passed in.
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
            // A multicast delegate would return only its last handler's result, so reading one
            // throws; this check runs on every get, including the two in each request method.
            if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
            {
                throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
            }
            return _exceptionFactory;
        }
        // Null is accepted; the request methods then skip the exception check and return the
        // response whatever its status.
        set { _exceptionFactory = value; }
    }

    /// <summary>
    /// The client for accessing this underlying API asynchronously.
    /// </summary>
    public Client.IAsynchronousClient AsynchronousClient { get; set; }

    /// <summary>
    /// The client for accessing this underlying API synchronously.
    /// </summary>
    public Client.ISynchronousClient Client { get; set; }
    /// <summary>
    /// Devices have reported their desired resources and store status in DESIRED_STATE_MANAGEMENT_SERVICE

    /// </summary>
    /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
    public void DeviceDesiredResources(Guid channelUuid, Guid uemTenantUuid, Model.V1.Events.DeviceDesiredResourcesRequest deviceDesiredResourcesRequest)
    {
        // Discards the ApiResponse; any failure reaches the caller as an exception from the call
        // below.
        DeviceDesiredResourcesWithHttpInfo(channelUuid, uemTenantUuid, deviceDesiredResourcesRequest);
    }

    /// <summary>
    /// Devices have reported their desired resources and store status in DESIRED_STATE_MANAGEMENT_SERVICE

    /// </summary>
    /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
    /// <returns>ApiResponse of Object(void)</returns>
    public Client.ApiResponse<Object> DeviceDesiredResourcesWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, Model.V1.Events.DeviceDesiredResourcesRequest deviceDesiredResourcesRequest)
    {
        // verify the required parameter 'deviceDesiredResourcesRequest' is set
        if (deviceDesiredResourcesRequest == null)
            throw new Client.ApiException(400, "Missing required parameter 'deviceDesiredResourcesRequest' when calling DrlEventV1Api->DeviceDesiredResources");

        // Created fresh for each call so that headers and parameters never carry over between
        // requests.
        Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();

        string[] _contentTypes = new string[] {
            "application/json"
        };
        // The only listed response type is problem+json, the format the service uses for error
        // bodies.
        string[] _accepts = new string[] {
            "application/problem+json"
        };

        var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
        // SelectHeaderContentType may return null, and then no Content-Type header is added.
        if (localVarContentType != null)
            localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

        var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
        if (localVarAccept != null)
            localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

        // The GUID is turned to text and replaces the {channel-uuid} placeholder in the route
        // passed to Post below.
        localVarRequestOptions.PathParameters.Add("channel-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(channelUuid)); // path parameter
        // The tenant is sent as a request header, not in the path.
        localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
        localVarRequestOptions.Data = deviceDesiredResourcesRequest;

        // The DsmWrite key, with any prefix configured for it, is attached only when non-empty;
        // otherwise the request goes out without that header.
        if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            localVarRequestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));

        // make the HTTP request
        var localVarResponse = this.Client.Post<Object>("/v1/channels/{channel-uuid}/events/resources", localVarRequestOptions, this.Configuration);
        if (ExceptionFactory != null)
        {
            // The factory gets the operation name and the raw response; a non-null result is
            // thrown and a null result lets the response be returned.
            Exception? exception = ExceptionFactory("DeviceDesiredResources", localVarResponse);
            if (exception != null) throw exception;
        }

        // Reached only when the factory produced no exception, so the caller gets status, headers
        // and data as received.
        return localVarResponse;
    }

    /// <summary>
    /// Devices have reported their desired resources and store status in DESIRED_STATE_MANAGEMENT_SERVICE

    /// </summary>
    /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
    /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
    public async System.Threading.Tasks.Task DeviceDesiredResourcesAsync(Guid channelUuid, Guid uemTenantUuid, Model.V1.Events.DeviceDesiredResourcesRequest deviceDesiredResourcesRequest, System.Threading.CancellationToken cancellationToken = default)
    {
        // ConfigureAwait(false) keeps the continuation off the caller's synchronization context.
        await DeviceDesiredResourcesWithHttpInfoAsync(channelUuid, uemTenantUuid, deviceDesiredResourcesRequest, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Devices have reported their desired resources and store status in DESIRED_STATE_MANAGEMENT_SERVICE

    /// </summary>
    /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
    /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
    /// <returns>Task of ApiResponse</returns>
    public async System.Threading.Tasks.Task<Client.ApiResponse<Object>> DeviceDesiredResourcesWithHttpInfoAsync(Guid channelUuid, Guid uemTenantUuid, Model.V1.Events.DeviceDesiredResourcesRequest deviceDesiredResourcesRequest, System.Threading.CancellationToken cancellationToken = default)
    {
        // verify the required parameter 'deviceDesiredResourcesRequest' is set
        if (deviceDesiredResourcesRequest == null)
            throw new Client.ApiException(400, "Missing required parameter 'deviceDesiredResourcesRequest' when calling DrlEventV1Api->DeviceDesiredResources");

        // Builds the request exactly as the blocking version does; keep the two in step when
        // changing headers, keys or the route.
        Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();

        string[] _contentTypes = new string[] {
            "application/json"
        };
        string[] _accepts = new string[] {
            "application/problem+json"
        };

        var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
        if (localVarContentType != null)
            localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

        var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
        if (localVarAccept != null)
            localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

        localVarRequestOptions.PathParameters.Add("channel-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(channelUuid)); // path parameter
        localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
        localVarRequestOptions.Data = deviceDesiredResourcesRequest;

        // The key is looked up on each call, so a change to Configuration takes effect on the next
        // request.
        if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            localVarRequestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));

        // make the HTTP request
        var localVarResponse = await this.AsynchronousClient.PostAsync<Object>("/v1/channels/{channel-uuid}/events/resources", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

        // The cancellationToken was passed to PostAsync above; only the exception check follows
        // here.
        if (ExceptionFactory != null)
        {
            // Uses the same operation name as the blocking call, so a factory cannot tell the two
            // apart by name.
            Exception? exception = ExceptionFactory("DeviceDesiredResources", localVarResponse);
            if (exception != null) throw exception;
        }

        return localVarResponse;
    }

    /// <summary>
    /// Gets the default policy using Polly
    /// This policy provides a combination of retry after(429) and wait and retry policies
    /// </summary>
    /// <param name="supportRetryAfterStatus"></param>
    private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger? logger, bool supportRetryAfterStatus = false)
    {
        // Outer policy: up to 3 retries for HttpRequestException, for a TaskCanceledException
        // whose token was not cancelled (a caller's own cancellation is not retried), for status
        // codes 500 and above, for 408 and for Polly timeouts. Delays
        // come from DecorrelatedJitterBackoffV2: three waits that grow roughly exponentially from
        // a one-second median, with jitter seeded from Environment.TickCount.
        AsyncRetryPolicy<HttpResponseMessage> httpRetryPolicy = Policy
            .Handle<HttpRequestException>()
            .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
            .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout)
            .Or<Polly.Timeout.TimeoutRejectedException>()
            .WaitAndRetryAsync(
                Backoff.DecorrelatedJitterBackoffV2(medianFirstRetryDelay: TimeSpan.FromSeconds(1), retryCount: 3, Environment.TickCount),
                (result, timeSpan, retryCount, context) =>
                {
                    // The status code is null when the failure was an exception rather than a
                    // response.
                    logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                    return Task.CompletedTask;
                });

        // Without the flag, 429 is not in the handled set above, so a rate-limited response goes
        // back to the caller after its first attempt.
        if (supportRetryAfterStatus)
        {
            // Inner policy: retries a null response or a 429 up to 3 times, each time waiting the
            // duration GetRetryAfterDuration reads from that particular response.
            AsyncRetryPolicy<HttpResponseMessage> httpRetryAfterPolicy =
                Policy
                .HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                .WaitAndRetryAsync(
                // number of retries
                3,
                // calculate delay times for each retry
                (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                onRetryAsync: (result, timeSpan, retryCount, context) =>
                {
                    logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                    return Task.CompletedTask;
                });
            // WrapAsync makes httpRetryPolicy the outer policy, so each outer attempt runs the
            // inner 429 policy in full. Example: three 429s followed by a 503 use four inner
            // attempts; the 503 passes out, the outer policy waits and starts the inner policy
            // again, so up to 4 × 4 = 16 requests can be sent.
            return httpRetryPolicy.WrapAsync(httpRetryAfterPolicy);
        }

        // Without the flag only the transient-failure policy applies.
        return httpRetryPolicy;
    }

    /// <summary>
    /// Parses the Retry-After header from the response and returns a TimeSpan object representing the time to wait
    /// </summary>
    /// <param name="response"></param>
    private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
    {
        // by default, wait for 10 seconds
        TimeSpan defaultWaitDuration = TimeSpan.FromSeconds(10);

        // The null-conditional chain sends both a result that is an exception and a response
        // without the header to the 10-second default.
        RetryConditionHeaderValue? retryAfter = response?.Result?.Headers?.RetryAfter;
        if (retryAfter == null)
        {
            // default wait duration when Retry-Afer header is not provided
            return defaultWaitDuration;
        }

        //if retry after contains the date when to reattemp, return the difference between ot and now
        if (retryAfter.Date.HasValue)
        {
            // HTTP-date form: the wait is the time left until that moment, measured against UTC.
            return retryAfter.Date.Value - DateTime.UtcNow;
        }
        // if retry has number of seconds to wait, return that duration
        if (retryAfter.Delta.GetValueOrDefault(defaultWaitDuration).TotalSeconds > 1)
        {
            // Delta-seconds form: a value above one second is used as it is, so Retry-After: 30
            // waits 30 seconds, while 0 or 1 falls through to the 10-second default.
            return retryAfter.Delta.GetValueOrDefault(defaultWaitDuration);
        }
        // if no usable header value, return the default wait duration
        return defaultWaitDuration;
    }
}
