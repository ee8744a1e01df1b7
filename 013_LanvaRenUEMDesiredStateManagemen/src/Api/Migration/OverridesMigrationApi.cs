/*
 * Sends one batch of per-device overrides as a JSON POST to /migrate/overrides. The blocking path
 * goes through Client and the awaitable path through AsynchronousClient. Every constructor settles
 * four things before any request: a configuration, the client objects, the default exception
 * factory and a Polly retry policy from GetDefaultPolicy. Each request checks the body, fills
 * RequestOptions with content headers, the optional tenant header and the DsmWrite key, sends it,
 * and hands the response to ExceptionFactory, which decides whether it becomes a thrown exception.
 * The retry policy backs off with jitter on transport failures and on status codes from 500 up or
 * 408, and can also wait out 429 responses using Retry-After.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Retry;
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.Migration;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.Migration
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class OverridesMigrationApi : IDisposable, IOverridesMigrationApi
    {
        /// <summary>
        /// The initial factory returns null for every response, so nothing would be thrown. Each
        /// constructor replaces it with Configuration.DefaultExceptionFactory before any request
        /// can run.
        /// </summary>
        private LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesMigrationApi"/> class
        /// using Configuration object
        /// </summary>
        public OverridesMigrationApi() : this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesMigrationApi"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="basePath">The base path.</param>
        /// <param name="logger">Instance of ILogger</param>
        /// <param name="supportRetryAfterStatus">
        /// If Default Polly policy to be created with RetryAfter Status Support
        /// Default Polly retry policy will be applied if not passed explicitly through configuration.AsyncRetryPolicy</param>

        public OverridesMigrationApi(string basePath, ILogger<OverridesMigrationApi> logger = null, bool supportRetryAfterStatus = false)
        {
            // BasePath is read back from the merged result, not from the argument, so the
            // ApiClient below is built with whatever base path MergeConfigurations produced from
            // GlobalConfiguration.Instance and the given path.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            // One ApiClient instance fills the ApiClient, Client and AsynchronousClient
            // properties, so both request paths share its settings and Dispose releases it.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // Assigned after the client exists and on every construction, so a client built by
            // this class always carries the default policy. The logger may be null, and then
            // retries happen without log output.
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesMigrationApi"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="logger">Instance of ILogger</param>
        /// <param name="supportRetryAfterStatus">
        /// If Default Polly policy to be created with RetryAfter Status Support
        /// Default Polly retry policy will be applied if not passed explicitly through configuration.AsyncRetryPolicy</param>

        public OverridesMigrationApi(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, ILogger<OverridesMigrationApi> logger = null, bool supportRetryAfterStatus = false)
        {
            // A null configuration is rejected before any merging or client creation.
            if (configuration == null)
                throw new ArgumentNullException("configuration");
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );
            // Same wiring as the base-path constructor, but the merged configuration starts from
            // the caller's object.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesMigrationApi"/> class
        /// using HttpClient and HttpMessageHandler to reduce resource allocation
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional HttpMessageHandler</param>
        /// <param name="logger">Instance of ILogger</param>
        /// <param name="supportRetryAfterStatus">
        /// If Default Polly policy to be created with RetryAfter Status Support
        /// Default Polly retry policy will be applied if not passed explicitly through configuration.AsyncRetryPolicy</param>
        public OverridesMigrationApi(HttpClient client, HttpClientHandler handler = null, ILogger<OverridesMigrationApi> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesMigrationApi"/> class
        /// using HttpClient and HttpMessageHandler to reduce resource allocation
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="basePath">The base path.</param>
        /// <param name="handler">An optional HttpMessageHandler</param>
        /// <param name="logger">Instance of ILogger</param>
        /// <param name="supportRetryAfterStatus">
        /// If Default Polly policy to be created with RetryAfter Status Support
        /// Default Polly retry policy will be applied if not passed explicitly through configuration.AsyncRetryPolicy</param>

        public OverridesMigrationApi(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<OverridesMigrationApi> logger = null, bool supportRetryAfterStatus = false)
        {
            // Only the HttpClient is required; a null handler is passed on to ApiClient as it is.
            if (client == null) throw new ArgumentNullException("client");
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            // ApiClient is built around the caller's HttpClient and optional handler.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesMigrationApi"/> class
        /// using HttpClient and HttpMessageHandler to reduce resource allocation
        /// </summary>
        /// <param name="client">An instance of HttpClient.</param>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="handler">An optional HttpMessageHandler</param>
        /// <param name="logger">Instance of ILogger</param>
        /// <param name="supportRetryAfterStatus">
        /// If Default Polly policy to be created with RetryAfter Status Support
        /// Default Polly retry policy will be applied if not passed explicitly through configuration.AsyncRetryPolicy</param>

        public OverridesMigrationApi(HttpClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, HttpClientHandler handler = null, ILogger<OverridesMigrationApi> logger = null, bool supportRetryAfterStatus = false)
        {
            // Configuration is checked before client, so when both are null the reported parameter
            // is "configuration".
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
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesMigrationApi"/> class
        /// </summary>
        public OverridesMigrationApi(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ISynchronousClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IAsynchronousClient asyncClient, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IReadableConfiguration configuration, ILogger<OverridesMigrationApi> logger = null, bool supportRetryAfterStatus = false)
        {
            // All three dependencies are mandatory. Nothing is merged with GlobalConfiguration
            // here; the supplied configuration is used as given.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // The ApiClient property stays null in this constructor, so Dispose leaves the
            // injected clients alone.
            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // The default retry policy is attached only when the async client is a concrete
            // ApiClient. For any other IAsynchronousClient the logger and supportRetryAfterStatus
            // arguments have no effect.
            if (asyncClient is LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient apiClient)
                apiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            // Disposes whatever ApiClient holds. The constructors set it only when they create the
            // client themselves, hence the null-conditional call.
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
            // Reads from Configuration, not from ApiClient, so the result follows the
            // Configuration property even if ApiClient is later replaced.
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
                // A combined delegate would run every factory but return only the last result, so
                // the getter refuses multicast delegates. The setter accepts them, so the error
                // appears on the next read, which each request performs after its response
                // arrives.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                // Null is allowed and means responses are never turned into exceptions.
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Migrates overrides for a batch of devices
        /// </summary>
        /// <param name="overrideMigrationRequestModel">The request body containing overrides for a batch of devices.</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in the UEM realm database where operation is to be performed (optional)</param>
        public void MigrateOverrides(OverrideMigrationRequestModel overrideMigrationRequestModel, Guid? uemTenantUuid = default(Guid?))
        {
            // Discards the ApiResponse. The caller learns of failures only through exceptions from
            // the parameter check or from ExceptionFactory.
            MigrateOverridesWithHttpInfo(overrideMigrationRequestModel, uemTenantUuid);
        }

        /// <summary>
        /// Migrates overrides for a batch of devices
        /// </summary>
        /// <param name="overrideMigrationRequestModel">The request body containing overrides for a batch of devices.</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in the UEM realm database where operation is to be performed (optional)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<object> MigrateOverridesWithHttpInfo(OverrideMigrationRequestModel overrideMigrationRequestModel, Guid? uemTenantUuid = default(Guid?))
        {
            // verify the required parameter 'overrideMigrationRequestModel' is set
            if (overrideMigrationRequestModel == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'overrideMigrationRequestModel' when calling OverridesMigrationApi->MigrateOverrides");

            // Fresh options on every call, so headers from one request never carry into the next.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions requestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            // The endpoint takes a JSON body and answers errors as problem+json; these lists feed
            // the header selectors below.
            String[] _contentTypes = new String[] {
              "application/json"
            };
            String[] _accepts = new String[] {
              "application/problem+json"
            };

            // A null result from the selector means no Content-Type header is added; the same rule
            // holds for Accept below.
            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
                requestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // The tenant header is sent only when a value is given; with null the request carries
            // no uem-tenant-uuid header at all.
            if (uemTenantUuid != null)
                requestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            // The model is attached as it is; turning it into the request body is left to the
            // client's Post.
            requestOptions.Data = overrideMigrationRequestModel;

            // authentication (apiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                // The write key, with any configured prefix, is sent only when non-empty. Without
                // a configured key the request still goes out, just without the DsmWrite header.
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Post<Object>("/migrate/overrides", requestOptions, this.Configuration);
            // The getter runs here and again on the next line. A multicast factory set earlier
            // throws InvalidOperationException at this point, after the POST has already
            // completed.
            if (ExceptionFactory != null)
            {
                // The operation name is "MigrateOverrides" on both the sync and async paths, so a
                // factory keyed on the name treats them alike.
                Exception exception = ExceptionFactory("MigrateOverrides", localVarResponse);
                if (exception != null) throw exception;
            }

            // Returned whenever the factory yields null, including for non-success responses if
            // the factory lets them through.
            return localVarResponse;
        }

        /// <summary>
        /// Migrates overrides for a batch of devices
        /// </summary>
        /// <param name="overrideMigrationRequestModel">The request body containing overrides for a batch of devices.</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in the UEM realm database where operation is to be performed (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task MigrateOverridesAsync(OverrideMigrationRequestModel overrideMigrationRequestModel, Guid? uemTenantUuid = default(Guid?), System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // Awaits with ConfigureAwait(false), so the continuation does not resume on a captured
            // synchronization context.
            await MigrateOverridesWithHttpInfoAsync(overrideMigrationRequestModel, uemTenantUuid, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Migrates overrides for a batch of devices
        /// </summary>
        /// <param name="overrideMigrationRequestModel">The request body containing overrides for a batch of devices.</param>
        /// <param name="uemTenantUuid">Unique identifier of the tenant in the UEM realm database where operation is to be performed (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (void)</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> MigrateOverridesWithHttpInfoAsync(OverrideMigrationRequestModel overrideMigrationRequestModel, Guid? uemTenantUuid = default(Guid?), System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // verify the required parameter 'overrideMigrationRequestModel' is set
            if (overrideMigrationRequestModel == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'overrideMigrationRequestModel' when calling OverridesMigrationApi->MigrateOverrides");

            // Builds the same headers and body as the synchronous method. The differences are the
            // call to AsynchronousClient.PostAsync and the cancellation token passed to it.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions requestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
              "application/json"
            };
            String[] _accepts = new String[] {
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
                requestOptions.HeaderParameters.Add("Accept", localVarAccept);

            if (uemTenantUuid != null)
                requestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            requestOptions.Data = overrideMigrationRequestModel;

            // authentication (apiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request

            var localVarResponse = await this.AsynchronousClient.PostAsync<Object>("/migrate/overrides", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // Same factory check as the synchronous path; any exception thrown by PostAsync
            // propagates before this point.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("MigrateOverrides", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Builds the policy that ApiClient.AsyncRetryPolicy receives: a backoff policy for
        /// transient faults, optionally wrapped around a policy for 429 responses. With
        /// supportRetryAfterStatus false only the backoff policy is returned.
        /// </summary>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            // Retries on HttpRequestException, on TimeoutRejectedException, and on
            // TaskCanceledException only when its token was not cancelled, so a requested
            // cancellation ends the call instead of retrying. It also retries responses of 500 or
            // above, or equal to 408: 500, 503 and 501 are retried, while 404 and 429 go back to the
            // caller. Delays come from DecorrelatedJitterBackoffV2 with a 1 s median first delay
            // and 3 retries, seeded from Environment.TickCount, giving up to four attempts.
            AsyncPolicy<HttpResponseMessage> httpResponseMessagePolicy = Policy.Handle<HttpRequestException>().OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<Polly.Timeout.TimeoutRejectedException>()
                .WaitAndRetryAsync(Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), 3, Environment.TickCount, false),
                    (result, timeSpan, retryCount, context) =>
                    {
                        // Logging is optional, but the callback must still return a completed task
                        // because Polly awaits it.
                        if (logger == null) return Task.CompletedTask;
                        // result.Result is null when the failure was an exception, so the status
                        // code logs as empty. timeSpan.Seconds is only the seconds component, so a
                        // 1.8 s wait logs as 1.
                        logger.LogInformation(
                            "Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                        return Task.CompletedTask;
                    });

            // Wrapping happens only on request; otherwise 429 responses reach the caller without
            // any wait.
            if (supportRetryAfterStatus)
            {
                // Handles 429 and a null response, with up to 3 retries. Each wait comes from
                // GetRetryAfterDuration for the failed response, so Retry-After: 30 waits 30 s
                // before the next try.
                AsyncRetryPolicy<HttpResponseMessage> httpResponseMessagePolicy429 = Policy.HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                              .WaitAndRetryAsync(
                                                  3,
                                                  (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                                                  (result, timeSpan, retryCount, context) =>
                                                  {
                                                      if (logger == null) return Task.CompletedTask;
                                                      logger.LogInformation(
                                                         "Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                                                      return Task.CompletedTask;
                                                  });

                // The backoff policy is outer and the 429 policy inner. A 429 is retried inside up
                // to 3 times; if it persists, the outer policy sees a status it does not handle
                // and returns it. A transport exception passes through the inner policy to the
                // outer one, which reruns the inner policy with a fresh count, so one call can
                // make up to 4 × 4 = 16 attempts.
                return httpResponseMessagePolicy.WrapAsync(httpResponseMessagePolicy429);
            }

            // Without Retry-After support, the backoff policy is returned unwrapped.
            return httpResponseMessagePolicy;
        }

        /// <summary>
        /// Turns a response's Retry-After header into a wait, falling back to 10 s when the header
        /// is missing or its delta is too small.
        /// </summary>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            TimeSpan retryAfterDefaultDelay = TimeSpan.FromSeconds(10);
            var retryDelay = response?.Result?.Headers?.RetryAfter;
            // Covers a null response, which the 429 policy also handles, and responses without the
            // header.
            if (retryDelay == null) return retryAfterDefaultDelay;

            // The HTTP-date form is turned into the time left until that moment, measured against
            // the current UTC clock.
            var dateDelay = retryDelay.Date - DateTime.UtcNow;
            if (dateDelay.HasValue) return dateDelay.Value;

            // The delta form is used only if it exceeds 1 s: Retry-After: 30 gives 30 s, while 1
            // or 0 gives the 10 s default. A header with neither date nor delta also yields 10 s.
            return (retryDelay.Delta.GetValueOrDefault(retryAfterDefaultDelay).TotalSeconds > 1) ? retryDelay.Delta.GetValueOrDefault(retryAfterDefaultDelay) : retryAfterDefaultDelay;
        }
    }
}
