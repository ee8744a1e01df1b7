#nullable enable
#pragma warning disable CS0612, CS0618, CS1573, CS1591, CS8073, CS8603

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Polly;
using System.Net.Http.Headers;
using Polly.Contrib.WaitAndRetry;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class PingApi : IDisposable, IPingApi, IPingApiAsync, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        private LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="PingApi"/> class
        /// using Configuration.Default
        /// </summary>
        public PingApi() : this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PingApi"/> class
        /// using Configuration.Default
        /// </summary>
        /// <param name="logger">logger.</param>
        /// <param name="supportRetryAfterStatus">Whether the service throttles with 429 responses and uses the `Retry-After` header indicating how long to wait before retrying.</param>
        public PingApi(String basePath, ILogger<PingApi> logger = null, bool supportRetryAfterStatus = false)
        {
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(this.Configuration.BasePath, logger);

            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;

            ApiClient.AsyncRetryPolicy = PingApi.GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PingApi"/> class
        /// </summary>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="logger">logger.</param>
        /// <param name="supportRetryAfterStatus">Whether the service throttles with 429 responses and uses the `Retry-After` header indicating how long to wait before retrying.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public PingApi(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, ILogger<PingApi> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(this.Configuration.BasePath, logger);

            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;

            ApiClient.AsyncRetryPolicy = PingApi.GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PingApi"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="handler">The HttpClientHandler.</param>
        /// <param name="logger">logger.</param>
        /// <param name="supportRetryAfterStatus">Whether the service throttles with 429 responses and uses the `Retry-After` header indicating how long to wait before retrying.</param>
        public PingApi(HttpClient client, HttpClientHandler handler = null, ILogger<PingApi> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PingApi"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="basePath">The base path.</param>
        /// <param name="handler">The HttpClientHandler.</param>
        /// <param name="logger">logger.</param>
        /// <param name="supportRetryAfterStatus">Whether the service throttles with 429 responses and uses the `Retry-After` header indicating how long to wait before retrying.</param>
        public PingApi(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<PingApi> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(client, this.Configuration.BasePath, handler, logger);

            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;

            ApiClient.AsyncRetryPolicy = PingApi.GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PingApi"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="handler">The HttpClientHandler.</param>
        /// <param name="logger">logger.</param>
        /// <param name="supportRetryAfterStatus">Whether the service throttles with 429 responses and uses the `Retry-After` header indicating how long to wait before retrying.</param>
        public PingApi(HttpClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, HttpClientHandler handler = null, ILogger<PingApi> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(client, this.Configuration.BasePath, handler, logger);

            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = PingApi.GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PingApi"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        /// <param name="logger">logger.</param>
        /// <param name="supportRetryAfterStatus">Whether the service throttles with 429 responses and uses the `Retry-After` header indicating how long to wait before retrying.</param>
        public PingApi(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ISynchronousClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IAsynchronousClient asyncClient, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IReadableConfiguration configuration, ILogger<PingApi> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (ApiClient != null)
            {
                ApiClient.AsyncRetryPolicy = PingApi.GetDefaultPolicy(logger, supportRetryAfterStatus);
            }
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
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
            return this.Configuration.BasePath;
        }

        /// <summary>
        /// Gets the configuration object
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
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Checks the status of agent management.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>DateTime</returns>
        public DateTime PingGet()
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<DateTime> localVarResponse = PingGetWithHttpInfo();
            return localVarResponse.Data;
        }

        /// <summary>
        /// Checks the status of agent management.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of DateTime</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse< DateTime > PingGetWithHttpInfo()
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
            };

            // to determine the Content-Type header
            String localVarHttpContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String[] _accepts = new String[] {
                "application/json"
            };

            // to determine the Accept header
            String localVarHttpHeaderAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // make the HTTP request
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<DateTime> localVarResponse = this.Client.Get<DateTime>("/ping", localVarRequestOptions, this.Configuration);
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("PingGet", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Checks the status of agent management.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of DateTime</returns>
        public async System.Threading.Tasks.Task<DateTime> PingGetAsync(global::System.Threading.CancellationToken cancellationToken = default)
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<DateTime> localVarResponse = await PingGetWithHttpInfoAsync(cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Checks the status of agent management.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (DateTime)</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<DateTime>> PingGetWithHttpInfoAsync(global::System.Threading.CancellationToken cancellationToken = default)
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
            };

            // to determine the Content-Type header
            String localVarHttpContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String[] _accepts = new String[] {
                "application/json"
            };

            // to determine the Accept header
            String localVarHttpHeaderAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // make the HTTP request

            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<DateTime> localVarResponse = await this.AsynchronousClient.GetAsync<DateTime>("/ping", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("PingGet", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;

        }
        private static Polly.AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            var retryForeverAPIPolicy = Policy
                .Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested) // timeout // HACK: https://stackoverflow.com/a/14220483
                .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<Polly.Timeout.TimeoutRejectedException>()
                .WaitAndRetryAsync(
                    Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), 3, seed: Environment.TickCount, fastFirst: false), // Exponential back-off plus some jitter
                    onRetryAsync: (result, timeSpan, retryCount, context) =>
                    {
                        logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                        return Task.CompletedTask;
                    }
                );

            if (supportRetryAfterStatus)
            {
                var rateLimitAPIPolicy = Policy
                    .HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429) // HACK: https://stackoverflow.com/a/44906420
                    .WaitAndRetryAsync(
                        retryCount: 3,
                        sleepDurationProvider: (retryCount, response, context) => TimeSpan.FromSeconds(PingApi.GetRetryAfterDuration(response).TotalSeconds), // NOTE: no jitter is used here as this has been specifically set
                        onRetryAsync: (result, timeSpan, retryCount, context) =>
                        {
                            logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                            return Task.CompletedTask;
                        }
                    );
                // Use both RetryAfter and Retry Forever policies; order matters!
                return retryForeverAPIPolicy.WrapAsync(rateLimitAPIPolicy);
            }
            else
            {
                return retryForeverAPIPolicy;
            }
        }

        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            var defaultBackoffDuration = TimeSpan.FromSeconds(10);
            RetryConditionHeaderValue retryAfterData = response?.Result?.Headers?.RetryAfter;
            if (retryAfterData == null)
            {
                return defaultBackoffDuration;
            }
            else if (retryAfterData.Date.HasValue)
            {
                return retryAfterData.Date.Value - DateTime.UtcNow;
            }
            else if (retryAfterData.Delta.GetValueOrDefault(defaultBackoffDuration).TotalSeconds > 1)
            {
                return retryAfterData.Delta.GetValueOrDefault(defaultBackoffDuration);
            }
            return defaultBackoffDuration;
        }
    }
}
