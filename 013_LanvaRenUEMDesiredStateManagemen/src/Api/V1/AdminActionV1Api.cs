using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

using System.Net;
using System.Net.Http;
using Polly;

using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class AdminActionV1Api : IDisposable, IAdminActionV1Api, IAdminActionV1ApiAsync, IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV1Api"/> class
        /// using Configuration.Default and ApiClient
        /// </summary>
        public AdminActionV1Api() : this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV1Api"/> class
        /// using Configuration.Default and ApiClient
        /// </summary>
        ///
        /// <param name="basePath">Base path of the Desired state management </param>
        /// <param name="logger">ILogger<AdminActionV1Api></param>
        /// <param name="supportRetryAfterStatus">configurable to support RetryAfter Middleware when set to true (defaults to false)</param>

        public AdminActionV1Api(
            string basePath,
            ILogger<AdminActionV1Api> logger = null,
            bool supportRetryAfterStatus = false
        )
        {
            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration {BasePath = basePath}
            );

            ApiClient = new ApiClient(Configuration.BasePath, logger);
            Client = this.ApiClient;
            AsynchronousClient = this.ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV1Api"/> class
        /// </summary>
        public AdminActionV1Api(
            Client.Configuration configuration,
            ILogger<AdminActionV1Api> logger = null,
            bool supportRetryAfterStatus = false
        )
        {
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );

            ApiClient = new ApiClient(Configuration.BasePath, logger);

            Client = ApiClient;
            AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="handler">HttpClientHandler</param>
        /// <param name="logger">ILogger<AdminActionV1Api></param>
        /// <param name="supportRetryAfterStatus">configurable to support RetryAfter Middleware when set to true (defaults to false)</param>
        public AdminActionV1Api(
            System.Net.Http.HttpClient client,
            System.Net.Http.HttpClientHandler handler = null,
            ILogger<AdminActionV1Api> logger = null,
            bool supportRetryAfterStatus = false
        ): this(client, (string) null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="basePath">Base path of the Desired state management </param>
        /// <param name="handler">HttpClientHandler</param>
        /// <param name="logger">ILogger<AdminActionV1Api></param>
        /// <param name="supportRetryAfterStatus">configurable to support RetryAfter Middleware when set to true (defaults to false)</param>
        public AdminActionV1Api(
            System.Net.Http.HttpClient client,
            string basePath,
            System.Net.Http.HttpClientHandler handler = null,
            ILogger<AdminActionV1Api> logger = null,
            bool supportRetryAfterStatus = false
        )
        {
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration {BasePath = basePath}
            );

            ApiClient = new ApiClient(client, Configuration.BasePath, handler, logger);

            Client = ApiClient;
            AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="handler">HttpClientHandler</param>
        /// <param name="configuration">The configuration object.</param>
        /// <param name="logger">ILogger<AdminActionV1Api></param>
        /// <param name="supportRetryAfterStatus">configurable to support RetryAfter Middleware when set to true (defaults to false)</param>
        public AdminActionV1Api(
            System.Net.Http.HttpClient client,
            Client.Configuration configuration,
            System.Net.Http.HttpClientHandler handler = null,
            ILogger<AdminActionV1Api> logger = null,
            bool supportRetryAfterStatus = false
        )
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );

            ApiClient = new ApiClient(client, Configuration.BasePath, handler, logger);

            Client = ApiClient;
            AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        /// <param name="logger">ILogger<AdminActionV1Api></param>
        /// <param name="supportRetryAfterStatus">configurable to support RetryAfter Middleware when set to true (defaults to false)</param>
        public AdminActionV1Api(
            Client.ISynchronousClient client,
            Client.IAsynchronousClient asyncClient,
            Client.IReadableConfiguration configuration,
            ILogger<AdminActionV1Api> logger = null,
            bool supportRetryAfterStatus = false
        )
        {
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            Client = client;
            AsynchronousClient = asyncClient;
            Configuration = configuration;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (client is ApiClient apiClient) apiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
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
        public ApiClient ApiClient { get; set; } = null;

        /// <summary>
        /// Gets an instance of an ApiClient for this module
        /// </summary>
        public Client.IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// Gets an instance of the ApiClient for this module
        /// </summary>
        public Client.ISynchronousClient Client { get; set; }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        /// <value>The base path</value>
        public String GetBasePath()
        {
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
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Posts admin actions for the tenant.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="adminActionsRequestV1Model"> (optional)</param>
        public void SaveAdminActions(Guid uemTenantUuid, AdminActionsRequestV1Model adminActionsRequestV1Model = null)
        {
            SaveAdminActionsWithHttpInfo(uemTenantUuid, adminActionsRequestV1Model);
        }

        /// <summary>
        /// Posts admin actions for the tenant.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="adminActionsRequestV1Model"> (optional)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public Client.ApiResponse<Object> SaveAdminActionsWithHttpInfo(Guid uemTenantUuid, AdminActionsRequestV1Model adminActionsRequestV1Model = null)
        {
            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json-patch+json; version=1.0",
                "application/json; version=1.0",
                "text/json; version=1.0",
                "application/_*+json; version=1.0"
            };

            string[] _accepts = new string[] {
                "application/json"
            };


            var localVarContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = adminActionsRequestV1Model;

            // make the HTTP request
            var localVarResponse = this.Client.Post<Object>("/admin-actions", localVarRequestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("SaveAdminActions", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Posts admin actions for the tenant.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="adminActionsRequestV1Model"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task SaveAdminActionsAsync(Guid uemTenantUuid, AdminActionsRequestV1Model adminActionsRequestV1Model = null, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            await SaveAdminActionsWithHttpInfoAsync(uemTenantUuid, adminActionsRequestV1Model, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts admin actions for the tenant.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="adminActionsRequestV1Model"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<Client.ApiResponse<Object>> SaveAdminActionsWithHttpInfoAsync(Guid uemTenantUuid, AdminActionsRequestV1Model adminActionsRequestV1Model = null, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json-patch+json; version=1.0",
                "application/json; version=1.0",
                "text/json; version=1.0",
                "application/_*+json; version=1.0"
            };

            string[] _accepts = new string[] {
                "application/json"
            };


            var localVarContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = adminActionsRequestV1Model;

            // make the HTTP request

            var localVarResponse = await this.AsynchronousClient.PostAsync<Object>("/admin-actions", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("SaveAdminActions", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        private static Polly.AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            var policy = Policy.Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>
                    (ex => !ex.CancellationToken.IsCancellationRequested)  // Handling network timeout (as opposed to request timeout)
                .OrResult<HttpResponseMessage>(response =>
                    {
                        return ((int)response.StatusCode >= 500
                        || response.StatusCode == HttpStatusCode.RequestTimeout);
                    })
                .Or<Polly.Timeout.TimeoutRejectedException>()
                .WaitAndRetryAsync(Polly.Contrib.WaitAndRetry.Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), 3, Environment.TickCount), (result, timeSpan, retryCount, context) =>
                {
                    logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                        result.Result?.StatusCode, timeSpan.Seconds, retryCount);

                    return Task.CompletedTask;
                });

            if (supportRetryAfterStatus)
            {
                var rateLimitWaitAndRetryPolicy = Policy
                    .HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                    .WaitAndRetryAsync(3,
                    onRetryAsync: (result, timeSpan, retryCount, context) =>
                    {
                        logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                        result.Result?.StatusCode, timeSpan.Seconds, retryCount);

                        return Task.CompletedTask;
                    },
                    sleepDurationProvider: (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds));

                return policy.WrapAsync(rateLimitWaitAndRetryPolicy);
            }

            return policy;
        }

        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            var defaultRetryDuration = TimeSpan.FromSeconds(10);
            var retryAfter = response?.Result?.Headers?.RetryAfter;
            if (retryAfter == null) return defaultRetryDuration;

            if (retryAfter.Date != null)
            {
                return (DateTimeOffset)retryAfter.Date - DateTime.UtcNow;
            }
            else if(retryAfter.Delta.GetValueOrDefault(defaultRetryDuration).TotalSeconds > 1)
            {
                return retryAfter.Delta.GetValueOrDefault(defaultRetryDuration);
            }
            return defaultRetryDuration;
        }
    }
}
