/*
 * Sends the action-plan migration request as a POST to /migrate/actions, in a blocking and an
 * awaitable form, and turns unwanted responses into exceptions. Every constructor settles three
 * pieces of shared state before any call: the merged Configuration, the Client/AsynchronousClient
 * pair (usually one ApiClient serving both), and the ExceptionFactory, and it attaches a retry
 * policy to the ApiClient when one exists. Both request methods build a fresh RequestOptions with
 * JSON content type, problem+json accept, an optional tenant header and the DsmWrite key header.
 * They then send it through the matching client and hand the response to ExceptionFactory. The
 * retry policy covers transport failures, some cancellations, 408 and statuses of 500 and above, and can
 * optionally wrap an inner policy that waits out 429 responses using Retry-After.
 */
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.Migration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Retry;
using Polly.Timeout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.Migration
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class ActionsMigrationApi : IDisposable, IActionsMigrationApi, IActionsMigrationApiAsync, IApiAccessor
    {
        /// <summary>
        /// The field starts as a delegate that always returns null, so nothing is thrown for any
        /// response. Every constructor then replaces it with Configuration.DefaultExceptionFactory.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsMigrationApi"/> class
        /// using Configuration object
        /// </summary>
        /// <returns></returns>
        public ActionsMigrationApi() : this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsMigrationApi"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        public ActionsMigrationApi(String basePath, ILogger<ActionsMigrationApi> logger = null, Boolean supportRetryAfterStatus = false)
        {
            // Combines the process-wide GlobalConfiguration.Instance with a configuration that
            // carries only the given base path. The merged BasePath, not the raw argument, is what
            // the ApiClient below is built with.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            // The ApiClient gets the logger typed for this class, so its log entries and the retry
            // messages share one category.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(this.Configuration.BasePath, logger);
            // One ApiClient instance serves both the blocking and the awaitable path, so both
            // requests share its settings and retry policy, and Dispose releases it once.
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // The policy is built per instance, so each ActionsMigrationApi carries its own jitter
            // seed and its own choice of Retry-After handling.
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsMigrationApi"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        public ActionsMigrationApi(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, ILogger<ActionsMigrationApi> logger = null, Boolean supportRetryAfterStatus = false)
        {
            // Checked before merging, so a null configuration fails here with the parameter name
            // rather than inside MergeConfigurations.
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );
            // Unlike the HttpClient constructors, this builds the ApiClient from the base path
            // alone, so the ApiClient constructor decides how the HTTP connection is created.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsMigrationApi"/> class
        /// using HttpClient.
        /// </summary>
        /// <returns></returns>
        public ActionsMigrationApi(HttpClient client, HttpClientHandler handler = null, ILogger<ActionsMigrationApi> logger = null, Boolean supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsMigrationApi"/> class
        /// using HttpClient.
        /// </summary>
        /// <returns></returns>
        public ActionsMigrationApi(HttpClient client, String basePath, HttpClientHandler handler = null, ILogger<ActionsMigrationApi> logger = null, Boolean supportRetryAfterStatus = false)
        {
            // Only the client is checked here; a null basePath is passed on to the merge like the
            // parameterless constructor's null.
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            // The caller's HttpClient and optional handler go to the ApiClient together with the
            // merged base path, and the logger and retry policy are attached the same way as in
            // the other constructors.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsMigrationApi"/> class
        /// using HttpClient.
        /// </summary>
        /// <returns></returns>
        public ActionsMigrationApi(HttpClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, HttpClientHandler handler = null, ILogger<ActionsMigrationApi> logger = null, Boolean supportRetryAfterStatus = false)
        {
            // Configuration is checked before client, so when both are null the exception names
            // configuration.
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
        /// Initializes a new instance of the <see cref="ActionsMigrationApi"/> class
        /// using the given client instances.
        /// </summary>
        /// <returns></returns>
        public ActionsMigrationApi(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ISynchronousClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IAsynchronousClient asyncClient, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IReadableConfiguration configuration,  ILogger<ActionsMigrationApi> logger = null, Boolean supportRetryAfterStatus = false)
        {
            // All three dependencies are required because the request methods read Configuration
            // for the API key and use Client or AsynchronousClient to send.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // The injected clients are used directly and ApiClient stays null, so no retry policy
            // is attached by this class and Dispose leaves these caller-supplied clients alone.
            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (this.ApiClient != null)
                this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            // The null-conditional call makes Dispose a no-op when ApiClient was never set, as
            // with the constructor taking client interfaces.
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
            // Reads from the merged Configuration, so it reflects the global default whenever that
            // supplied the base path.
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
                // GetInvocationList on a combined delegate has more than one entry, and only a
                // single factory's result could be used, so a multicast factory is rejected each
                // time the property is read. This includes the reads inside both request methods.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // The setter accepts null; the request methods then skip the exception check and
            // return whatever response came back.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Migrate Action Plans from one EventGridCore to another EventGridCore. Limitation:   - One event grid instance can be migrated at a time
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="actionMigrationRequestModel">
        /// The request payload, which has the event grid configurations to configure sender and the event grid core instances for migration. 
        ///  Authorizations:   - DsmWrite 
        ///  Uris:   - DsmWrite -> /lanvaren/device-service/migration/user/dsm/v1/migrate/actions 
        /// </param>
        /// <param name="uemTenantUuid">The current EvviNo UEM customer environment identifier (optional)</param>
        /// <returns></returns>
        public void MigrateActions(ActionMigrationRequestModel actionMigrationRequestModel, Guid? uemTenantUuid = default(Guid?))
        {
             // The ApiResponse is discarded, so callers of this overload learn of failure only
             // through exceptions thrown by the null check, the client or ExceptionFactory.
             MigrateActionsWithHttpInfo(actionMigrationRequestModel, uemTenantUuid);
        }

        /// <summary>
        /// Migrate Action Plans from one EventGridCore to another EventGridCore. Limitation:   - One event grid instance can be migrated at a time
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="actionMigrationRequestModel">
        /// The request payload, which has the event grid configurations to configure sender and the event grid core instances for migration. 
        ///  Authorizations:   - DsmWrite 
        ///  Uris:   - DsmWrite -> /lanvaren/device-service/migration/user/dsm/v1/migrate/actions 
        /// </param>
        /// <param name="uemTenantUuid">The current EvviNo UEM customer environment identifier (optional)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<object> MigrateActionsWithHttpInfo(ActionMigrationRequestModel actionMigrationRequestModel, Guid? uemTenantUuid = default(Guid?))
        {
            // verify the required parameter 'actionMigrationRequestModel' is set
            if (actionMigrationRequestModel == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'actionMigrationRequestModel' when calling ActionsMigrationApi->MigrateActions");

            // A new RequestOptions per call keeps headers and body from one request from carrying
            // into the next.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions requestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            // The body is offered only as JSON; the selector below turns this list into the
            // Content-Type value.
            String[] _contentTypes = new String[] {
                "application/json"
            };
            // Only problem+json is advertised, so success bodies are not expected; the result type
            // is object.
            String[] _accepts = new String[] {
                "application/problem+json"
            };

            // to determine the Content-Type header
            String _contentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            // The header is added only when the selector returns a value, so a null result sends
            // the request without a Content-Type header.
            if (_contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", _contentType);

            // to determine the Accept header
            String _accept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (_accept != null)
                requestOptions.HeaderParameters.Add("Accept", _accept);

            // The tenant header is sent only when a Guid is supplied. With no Guid the request
            // carries no tenant header at all, rather than an empty one.
            if (uemTenantUuid != null)
                requestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            // make the HTTP request (Http POST) 
            requestOptions.Data = actionMigrationRequestModel;

            // authentication (ApiKeyHeader) required
		    if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
		    {
			    // The key is sent under a header named DsmWrite, with any configured prefix
			    // already applied. When no key is configured the check above skips it and the
			    // request goes out unauthenticated.
			    requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
		    }

            // The path is relative and is resolved against the configured base path by the client.
            // The body is the request model placed in requestOptions.Data.
            var response = this.Client.Post<Object>("/migrate/actions", requestOptions, this.Configuration);

            // Reading ExceptionFactory here can itself throw InvalidOperationException if a
            // multicast delegate was assigned.
            if (ExceptionFactory != null)
            {
                // The operation name "MigrateActions" and the full response let the factory decide
                // whether this status counts as an error. A null result means the response is
                // accepted.
                Exception exception = ExceptionFactory("MigrateActions", response);
                if (exception != null) throw exception;
            }

            // Reached only when the factory returned null or was unset, so the caller gets the raw
            // ApiResponse, including its status code and headers.
            return response;
        }

        /// <summary>
        /// Migrate Action Plans from one EventGridCore to another EventGridCore. Limitation:   - One event grid instance can be migrated at a time
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="actionMigrationRequestModel">
        /// The request payload, which has the event grid configurations to configure sender and the event grid core instances for migration. 
        ///  Authorizations:   - DsmWrite 
        ///  Uris:   - DsmWrite -> /lanvaren/device-service/migration/user/dsm/v1/migrate/actions 
        /// </param>
        /// <param name="uemTenantUuid">The current EvviNo UEM customer environment identifier (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task MigrateActionsAsync(ActionMigrationRequestModel actionMigrationRequestModel, Guid? uemTenantUuid = default(Guid?), System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
             // ConfigureAwait(false) lets the continuation run without the caller's
             // synchronization context. The ApiResponse is dropped, as in the blocking overload.
             await MigrateActionsWithHttpInfoAsync(actionMigrationRequestModel, uemTenantUuid, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Migrate Action Plans from one EventGridCore to another EventGridCore. Limitation:   - One event grid instance can be migrated at a time
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="actionMigrationRequestModel">
        /// The request payload, which has the event grid configurations to configure sender and the event grid core instances for migration. 
        ///  Authorizations:   - DsmWrite 
        ///  Uris:   - DsmWrite -> /lanvaren/device-service/migration/user/dsm/v1/migrate/actions 
        /// </param>
        /// <param name="uemTenantUuid">The current EvviNo UEM customer environment identifier (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (void)</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<object>> MigrateActionsWithHttpInfoAsync(ActionMigrationRequestModel actionMigrationRequestModel, Guid? uemTenantUuid = default(Guid?), System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // verify the required parameter 'actionMigrationRequestModel' is set
            if (actionMigrationRequestModel == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'actionMigrationRequestModel' when calling ActionsMigrationApi->MigrateActions");

            // Same request construction as the blocking method, so any header change must be made
            // in both places to keep the two paths identical.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions requestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/problem+json"
            };

            // to determine the Content-Type header
            String _contentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (_contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", _contentType);

            // to determine the Accept header
            String _accept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (_accept != null)
                requestOptions.HeaderParameters.Add("Accept", _accept);

            // As in the blocking path, the tenant header appears only when a Guid is given.
            if (uemTenantUuid != null)
                requestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            // make the HTTP request (Http POST) 
            requestOptions.Data = actionMigrationRequestModel;

            // authentication (ApiKeyHeader) required
		    if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
		    {
			    requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
		    }

            // The caller's cancellation token is passed into the asynchronous client along with
            // the same relative path, options and configuration.
            var response = await this.AsynchronousClient.PostAsync<Object>("/migrate/actions", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // The same factory check as the blocking path, applied after the awaited response
            // arrives.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("MigrateActions", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        ///  Return default policy 
        /// </summary>
        /// <returns>Policy</returns>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            // The outer policy retries on HttpRequestException, on TaskCanceledException (also
            // when wrapped as an inner exception) whose token reports no cancellation request, on
            // TimeoutRejectedException, and on responses with status 408 or of 500 and above, so
            // 500, 502, 503 and 504 are retried. DecorrelatedJitterBackoffV2 gives
            // three randomized waits around a one-second median, so a call makes at most four
            // attempts. With fastFirst false, even the first retry waits. Seeding from
            // Environment.TickCount varies the jitter between instances.
            var asyncPolicy = Policy
                .Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>(ex => ex.CancellationToken.IsCancellationRequested == false)
                .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<TimeoutRejectedException>()
                .WaitAndRetryAsync(
                    Backoff.DecorrelatedJitterBackoffV2(
                        medianFirstRetryDelay: TimeSpan.FromSeconds(1),
                        retryCount: 3,
                        seed: Environment.TickCount,
                        fastFirst: false
                    ),
                    onRetryAsync: (result, timeSpan, retryCount, context) =>
                    {
                        // result.Result is null when the attempt ended in an exception, so the
                        // status placeholder logs empty in that case. timeSpan.Seconds is the
                        // whole-seconds component, so a 1.7 s wait is logged as 1.
                        logger?.LogInformation(
                            "Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                            result.Result?.StatusCode,
                            timeSpan.Seconds,
                            retryCount
                        );
                        return Task.CompletedTask;
                    }
                );

            // Without this flag a 429 response is returned to the caller untouched, because 429 is
            // neither 408 nor 500 or above.
            if (supportRetryAfterStatus)
            {
                // The inner policy retries up to three times on a 429 or a null response. Each
                // wait comes from GetRetryAfterDuration, which reads the failed response's
                // Retry-After header.
                var completePolicy = Policy
                    .HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                    .WaitAndRetryAsync(3, sleepDurationProvider: (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                    onRetryAsync: (result, timeSpan, retryCount, context) =>
                    {
                        logger?.LogInformation(
                            "Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                            result.Result?.StatusCode,
                            timeSpan.Seconds,
                            retryCount
                        );
                        return Task.CompletedTask;
                    });

                // WrapAsync makes the jitter policy the outer one. Each outer attempt runs the
                // inner 429 loop, allowing up to four sends, before the outer predicate sees the
                // final result. A 429 that outlasts the inner retries is returned, since the outer
                // policy does not handle it. Exceptions pass straight through the inner policy to
                // the outer one.
                return asyncPolicy.WrapAsync(completePolicy);
            }

            // Without the flag, only the outer jitter policy is attached.
            return asyncPolicy;

        }

        /// <summary>
        /// Returns TimeSpan based on the value of RetryAfter header
        /// </summary>
        /// <param name="response"></param>
        /// <returns>TimeSpan</returns>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            // The fallback wait of ten seconds is used when there is no Retry-After header and
            // when the header gives a delta of one second or less.
            var timeToWaitBeforeRetry = TimeSpan.FromSeconds(10);
            // The header is read through null-conditionals, so a null DelegateResult, an exception
            // outcome with no response, or a missing header all end at the fallback. For example,
            // Retry-After: 5 yields 5 s, while Retry-After: 1 or 0 fails the more-than-one-second
            // test and yields 10 s. A date form yields the gap to the current UTC time, which is
            // zero or negative once that date has passed.
            var retryAfterDelta = response?.Result?.Headers?.RetryAfter;

            // A missing header returns the fallback before either the date or the delta form is
            // examined.
            if (retryAfterDelta == null)
            {
                return timeToWaitBeforeRetry;
            }

            // If retry-after value is defined as a date, retry at that date
            if (retryAfterDelta.Date.HasValue)
                return retryAfterDelta.Date!.Value - DateTime.UtcNow;

            // Otherwise, use retry after value defined in seconds by default
            if (retryAfterDelta.Delta.GetValueOrDefault(timeToWaitBeforeRetry).TotalSeconds > 1)
                return retryAfterDelta.Delta.GetValueOrDefault(timeToWaitBeforeRetry);

            // Arbitrary default in case of external API misbehavior
            return timeToWaitBeforeRetry;
        }
    }
}
