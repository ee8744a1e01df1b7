/*
 * Sends a device's desired-resource request for one tenant and channel to the service as a POST,
 * in blocking and awaitable forms. Each constructor merges settings with the global configuration,
 * builds or accepts the transport clients, installs the default exception factory and attaches a
 * retry policy to the ApiClient. A call checks the request body and fills RequestOptions with
 * headers, the path parameter, the body and an optional access key. It sends them through Client
 * or AsynchronousClient, then passes the response to ExceptionFactory, which decides whether to
 * throw. The retry policy waits with jittered, growing delays on transport failures, timeouts and
 * some server statuses, and can wrap a policy that honours the Retry-After header on 429.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Timeout;
using System.Net;
using System.Net.Http.Headers;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.Events;
namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2.Events {
    /// <summary>
    /// Blocking contract: DeviceDesiredResources discards the response, while the WithHttpInfo form
    /// returns it for callers that need status or headers.
    /// </summary>
    public interface IDrlEventV2Api {
        ApiClient ApiClient {
            get;
            set;
        }
        ExceptionFactory ExceptionFactory {
            get;
            set;
        }
        IReadableConfiguration Configuration {
            get;
        }

        /// <summary>
        /// Returns nothing; any failure reaches the caller as an exception from the WithHttpInfo
        /// call it delegates to.
        /// </summary>
        void DeviceDesiredResources(Guid channelUuid, Guid uemTenantUuid, DeviceDesiredResourcesRequestV2 deviceDesiredResourcesRequestV2);

        ApiResponse<object> DeviceDesiredResourcesWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, DeviceDesiredResourcesRequestV2 deviceDesiredResourcesRequestV2);
    }

    /// <summary>
    /// Awaitable counterpart; both methods take an optional cancellation token that is passed
    /// through to the transport call.
    /// </summary>
    public interface IDrlEventV2ApiAsync {
        ISynchronousClient Client {
            get;
            set;
        }
        IAsynchronousClient AsynchronousClient {
            get;
            set;
        }
        ExceptionFactory ExceptionFactory {
            get;
            set;
        }
        IReadableConfiguration Configuration {
            get;
        }

        Task DeviceDesiredResourcesAsync(Guid channelUuid, Guid uemTenantUuid, DeviceDesiredResourcesRequestV2 deviceDesiredResourcesRequestV2, CancellationToken cancellationToken = default);

        Task<ApiResponse<object>> DeviceDesiredResourcesWithHttpInfoAsync(Guid channelUuid, Guid uemTenantUuid, DeviceDesiredResourcesRequestV2 deviceDesiredResourcesRequestV2, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Implements both contracts on one object, so the sync and async members share the same
    /// Configuration and ExceptionFactory.
    /// </summary>
    public class DrlEventV2Api : IDisposable, IDrlEventV2Api, IDrlEventV2ApiAsync, IApiAccessor {

        /// <summary>
        /// Delegates with a null base path, so the merged configuration decides the final base
        /// path.
        /// </summary>
        public DrlEventV2Api() : this((string)null) {
        }

        /// <summary>
        /// Starts as a factory that never reports an error; every constructor replaces it with the
        /// default factory.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// The base path is wrapped in a fresh Configuration and merged over
        /// GlobalConfiguration.Instance before the ApiClient is built from the merged BasePath.
        /// </summary>
        public DrlEventV2Api(string basePath, ILogger<DrlEventV2Api> logger = null, bool supportRetryAfterStatus = false) {
            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(GlobalConfiguration.Instance, new Client.Configuration { BasePath = basePath });
            ApiClient = new ApiClient(Configuration.BasePath, logger);

            // The same ApiClient serves both transport roles, so the retry policy set below sits
            // on the object used for async calls.
            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;

            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // The logger is passed into the policy so each retry can be logged; with
            // supportRetryAfterStatus false only the backoff policy is used.
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        public DrlEventV2Api(Client.Configuration configuration, ILogger<DrlEventV2Api> logger = null, bool supportRetryAfterStatus = false) {
            // Rejected before any merging, so a null configuration never reaches
            // MergeConfigurations.
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            ApiClient = new ApiClient(Configuration.BasePath, logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;

            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Delegates to the next constructor with a null base path, keeping the caller's HttpClient
        /// and optional handler.
        /// </summary>
        public DrlEventV2Api(HttpClient client, HttpClientHandler handler = null, ILogger<DrlEventV2Api> logger = null, bool supportRetryAfterStatus = false)
            : this(client, (string)null, handler, logger, supportRetryAfterStatus) {
        }

        public DrlEventV2Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<DrlEventV2Api> logger = null, bool supportRetryAfterStatus = false) {
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );

            // This overload builds the ApiClient around the supplied HttpClient and handler
            // instead of creating its own transport.
            ApiClient = new ApiClient(client, Configuration.BasePath, handler, logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;

            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        public DrlEventV2Api(HttpClient client, Client.Configuration configuration, HttpClientHandler handler = null, ILogger<DrlEventV2Api> logger = null, bool supportRetryAfterStatus = false) {
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );

            ApiClient = new ApiClient(client, Configuration.BasePath, handler, logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;

            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Takes transport clients as interfaces and uses the configuration as given, without
        /// merging it with the global one.
        /// </summary>
        public DrlEventV2Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<DrlEventV2Api> logger = null, bool supportRetryAfterStatus = false) {
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // ApiClient is not assigned by this constructor, so it keeps whatever value the
            // property already holds.
            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (ApiClient != null)
                ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        public void Dispose() {
            // ApiClient can be null after the interface-based constructor, so the null-conditional
            // call covers that case; the injected interface clients are not disposed here.
            ApiClient?.Dispose();
        }

        public ApiClient ApiClient {
            get; set;
        }

        public IAsynchronousClient AsynchronousClient { get; set; }

        public ISynchronousClient Client { get; set; }

        public String GetBasePath() {
            return this.Configuration.BasePath;
        }

        public IReadableConfiguration Configuration { get; set; }

        public ExceptionFactory ExceptionFactory {
            get {
                // A multicast delegate would return only its last handler's exception, so reading
                // the property with more than one handler attached throws instead.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1) {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Runs the full request and discards the ApiResponse; errors still surface because the
        /// inner call throws.
        /// </summary>
        public void DeviceDesiredResources(Guid channelUuid, Guid uemTenantUuid, DeviceDesiredResourcesRequestV2 deviceDesiredResourcesRequestV2) {
             DeviceDesiredResourcesWithHttpInfo(channelUuid, uemTenantUuid, deviceDesiredResourcesRequestV2);
        }

        public ApiResponse<Object> DeviceDesiredResourcesWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, DeviceDesiredResourcesRequestV2 deviceDesiredResourcesRequestV2) {
            // Checked before any request is built, so a null body fails locally with status 400
            // and no network call is made.
            if (deviceDesiredResourcesRequestV2 == null)
                throw new ApiException(400, "Missing required parameter 'deviceDesiredResourcesRequestV2' when calling DrlEventV2Api->DeviceDesiredResources");

            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/problem+json"
            };

            // Both selectors receive fixed single-entry lists; a header is added only when the
            // selector returns a value.
            var localVarContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // The key matches the {channel-uuid} placeholder in the request path below, while the
            // tenant id travels as a header instead.
            localVarRequestOptions.PathParameters.Add("channel-uuid", ClientUtils.ParameterToString(channelUuid));
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid));
            localVarRequestOptions.Data = deviceDesiredResourcesRequestV2;
            // The DsmWrite key is sent only when the configuration yields a non-empty value, so an
            // unset key produces no header at all.
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite"))) localVarRequestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));

            ApiResponse<Object> localVarResponse = this.Client.Post<Object>("/v2/channels/{channel-uuid}/events/resources", localVarRequestOptions, this.Configuration);
            // The factory sees every response; it returns null to let the call succeed, or an
            // exception that is thrown here.
            if (ExceptionFactory != null) {
                Exception exception = ExceptionFactory("DeviceDesiredResources", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        public async System.Threading.Tasks.Task DeviceDesiredResourcesAsync(Guid channelUuid, Guid uemTenantUuid, DeviceDesiredResourcesRequestV2 deviceDesiredResourcesRequestV2, CancellationToken cancellationToken = default) {
             // ConfigureAwait(false) avoids resuming on the caller's synchronization context once
             // the request completes.
             await DeviceDesiredResourcesWithHttpInfoAsync(channelUuid, uemTenantUuid, deviceDesiredResourcesRequestV2, cancellationToken).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task<ApiResponse<Object>> DeviceDesiredResourcesWithHttpInfoAsync(Guid channelUuid, Guid uemTenantUuid, DeviceDesiredResourcesRequestV2 deviceDesiredResourcesRequestV2, CancellationToken cancellationToken = default) {
            if (deviceDesiredResourcesRequestV2 == null)
                throw new ApiException(400, "Missing required parameter 'deviceDesiredResourcesRequestV2' when calling DrlEventV2Api->DeviceDesiredResources");

            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/problem+json"
            };

            var localVarContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("channel-uuid", ClientUtils.ParameterToString(channelUuid));
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid));
            localVarRequestOptions.Data = deviceDesiredResourcesRequestV2;
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite"))) localVarRequestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));

            // The cancellation token goes to PostAsync, so cancelling can stop the request and,
            // through the retry predicate, prevents further retries.
            ApiResponse<Object> localVarResponse = await this.AsynchronousClient.PostAsync<Object>("/v2/channels/{channel-uuid}/events/resources", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);
            if (ExceptionFactory != null) {
                Exception exception = ExceptionFactory("DeviceDesiredResources", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false) {
            // Retries on HttpRequestException, on TaskCanceledException (itself or inner) whose
            // token was not cancelled, on TimeoutRejectedException, and on status 408 or 500 and
            // above. A caller's cancellation sets the token, so it is not
            // retried. Three jittered delays grow from a one-second median, seeded by
            // Environment.TickCount.
            var retryPolicy = Policy.Handle<HttpRequestException>().OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested).OrResult<HttpResponseMessage>(response => ((int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout)).Or<TimeoutRejectedException>().WaitAndRetryAsync(Backoff.DecorrelatedJitterBackoffV2(medianFirstRetryDelay: TimeSpan.FromSeconds(1),
                    retryCount: 3, seed: Environment.TickCount), (result, timeSpan, retryCount, context) => {
                        // On exception retries result.Result is null, so the status placeholder
                        // logs empty.
                        logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                        return Task.CompletedTask;
                    });

            if (supportRetryAfterStatus) {
                // Handles a null response or status 429, up to three retries, each waiting the
                // duration computed from the failed response's Retry-After header.
                var retryStatusPolicy = Policy.HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429).WaitAndRetryAsync(3, (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds), (result, timeSpan, retryCount, context) => {
                    logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                    return Task.CompletedTask;
                });

                // retryPolicy is the outer policy; the 429 policy runs inside it, so a final 429
                // is not retried again by the outer one, which does not match that status.
                return retryPolicy.WrapAsync(retryStatusPolicy);
            }
            return retryPolicy;
        }

        /// <summary>
        /// Works out the wait for one 429 retry: a date value gives the time left until that
        /// moment, a delta above one second is used as is, and anything else falls back to ten
        /// seconds.
        /// </summary>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response) {
            TimeSpan defaultWaitTime = TimeSpan.FromSeconds(10);
            // Each step is null-conditional, so a missing result or absent header falls through to
            // the default wait.
            RetryConditionHeaderValue retryAfter = response?.Result?.Headers?.RetryAfter;
            if (retryAfter == null)
                return defaultWaitTime;

            if (retryAfter.Date.HasValue)
                return retryAfter.Date.Value - (DateTimeOffset)DateTime.UtcNow;

            // Example: Retry-After of 30 gives a 30-second delta, which is above 1, so the wait is
            // 30 seconds; a value of 1 is not above 1, so the wait becomes 10 seconds.
            if (retryAfter.Delta.GetValueOrDefault(defaultWaitTime).TotalSeconds > 1) {
                return retryAfter.Delta.GetValueOrDefault(defaultWaitTime);
            }

            return defaultWaitTime;
        }
    }
}
