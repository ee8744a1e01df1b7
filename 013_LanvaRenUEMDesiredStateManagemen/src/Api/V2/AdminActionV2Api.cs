/*
 * Sends batches of admin actions for one tenant as a POST to /v2/admin-actions, in synchronous and
 * asynchronous forms. Each constructor settles the Configuration first, then the clients, then the
 * exception factory and a Polly retry policy, in that order. Each request builds fresh
 * RequestOptions with content headers, the tenant header, the body and an optional key header,
 * posts them, and passes the response to ExceptionFactory, which decides whether to throw. The
 * async form also checks the audit source against the SourceType values before sending. The retry
 * policy backs off with jittered waits on transient failures and can wrap an inner policy that
 * honours Retry-After on 429.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Retry;
using Polly.Timeout;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class AdminActionV2Api : IDisposable, IAdminActionV2Api, IAdminActionV2ApiAsync, IApiAccessor
    {
        /// <summary>
        /// Placeholder until a constructor replaces it: it returns null for every response, so
        /// nothing would be thrown by the factory check.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <returns></returns>
        public AdminActionV2Api() : this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="basePath">The base path</param>
        /// <param name="logger">The logger</param>
        /// <param name="supportRetryAfterStatus">Whether policy should support response header Retry-After</param>
        /// <returns></returns>
        public AdminActionV2Api(String basePath, ILogger<AdminActionV2Api> logger = null, Boolean supportRetryAfterStatus = false)
        {
            // The per-instance settings are merged with GlobalConfiguration.Instance, and
            // everything after reads the merged Configuration, so it must be assigned before the
            // ApiClient is built from its BasePath.
            Configuration = DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            // This ApiClient is created and owned by this instance and is released by Dispose.
            ApiClient = new ApiClient(Configuration.BasePath, logger);
            // One ApiClient serves as both the synchronous and the asynchronous client, so both
            // call paths share the same base path, logger and retry policy.
            Client = ApiClient;
            AsynchronousClient = ApiClient;
            // Replaces the always-null placeholder, so every response is checked for errors.
            ExceptionFactory = DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // Needs the ApiClient built above. The policy is chosen once here from
            // supportRetryAfterStatus; changing it later means assigning AsyncRetryPolicy again.
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV2Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger">The logger</param>
        /// <param name="supportRetryAfterStatus">Whether policy should support response header Retry-After</param>
        /// <returns></returns>
        public AdminActionV2Api(DesiredStateManagement.APIClient.Client.Configuration configuration, ILogger<AdminActionV2Api> logger = null, Boolean supportRetryAfterStatus = false)
        {
            // A null configuration fails fast with ArgumentNullException before anything is merged
            // or created.
            if (configuration == null) throw new ArgumentNullException("configuration");

            Configuration = DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            // Uses the merged BasePath, not configuration.BasePath directly.
            ApiClient = new ApiClient(Configuration.BasePath, logger);
            Client = ApiClient;
            AsynchronousClient = ApiClient;
            ExceptionFactory = DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV2Api"/> class
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <param name="logger">The logger</param>
        /// <param name="supportRetryAfterStatus">Whether policy should support response header Retry-After</param>
        /// <returns></returns>
        public AdminActionV2Api(HttpClient client, HttpClientHandler handler = null, ILogger<AdminActionV2Api> logger = null, Boolean supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV2Api"/> class
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="basePath">The base path</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <param name="logger">The logger</param>
        /// <param name="supportRetryAfterStatus">Whether policy should support response header Retry-After</param>
        /// <returns></returns>
        public AdminActionV2Api(HttpClient client, String basePath, HttpClientHandler handler = null, ILogger<AdminActionV2Api> logger = null, Boolean supportRetryAfterStatus = false)
        {
            // Only the HttpClient is required; a null basePath or handler is passed on as given.
            if (client == null) throw new ArgumentNullException("client");

            Configuration = DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            // Wraps the caller's HttpClient and optional handler instead of creating its own, with
            // the merged base path and the given logger.
            ApiClient = new ApiClient(client, Configuration.BasePath, handler, logger);
            Client = ApiClient;
            AsynchronousClient = ApiClient;
            ExceptionFactory = DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV2Api"/> class
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <param name="logger">The logger</param>
        /// <param name="supportRetryAfterStatus">Whether policy should support response header Retry-After</param>
        /// <returns></returns>
        public AdminActionV2Api(HttpClient client, DesiredStateManagement.APIClient.Client.Configuration configuration, HttpClientHandler handler = null, ILogger<AdminActionV2Api> logger = null, Boolean supportRetryAfterStatus = false)
        {
            // Configuration is checked first, so when both arguments are null the exception names
            // configuration.
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            Configuration = DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            // As in the other HttpClient constructor, the caller's HttpClient and handler are
            // wrapped together with the merged base path.
            ApiClient = new ApiClient(client, Configuration.BasePath, handler, logger);
            Client = ApiClient;
            AsynchronousClient = ApiClient;
            ExceptionFactory = DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdminActionV2Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client">An instance of Client</param>
        /// <param name="asyncClient">An instance of Async Client</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger">The logger</param>
        /// <param name="supportRetryAfterStatus">Whether policy should support response header Retry-After</param>
        /// <returns></returns>
        public AdminActionV2Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<AdminActionV2Api> logger = null, Boolean supportRetryAfterStatus = false)
        {
            // Here the caller supplies ready-made clients and configuration. They are used as
            // given, with no merge against GlobalConfiguration.Instance and no ApiClient created.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // The two clients may be different objects, so the sync and async paths can reach
            // different transports.
            Client = client;
            AsynchronousClient = asyncClient;
            Configuration = configuration;
            ExceptionFactory = DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (ApiClient != null) ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            // Only an ApiClient held by this instance is disposed. It is null when the instance
            // was built from caller-supplied clients and none was assigned through the property,
            // so then nothing is released.
            ApiClient?.Dispose();
        }

        /// <summary>
        /// Holds the ApiClient if created
        /// </summary>
        public ApiClient ApiClient { get; set; } = null;

        /// <summary>
        /// The client for accessing this underlying API asynchronously.
        /// </summary>
        public IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// The client for accessing this underlying API synchronously.
        /// </summary>
        public ISynchronousClient Client { get; set; }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        /// <value>The base path</value>
        public String GetBasePath()
        {
            // Reads whatever Configuration currently holds, which the settable property may have
            // replaced after construction.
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
        public DesiredStateManagement.APIClient.Client.ExceptionFactory ExceptionFactory
        {
            get
            {
                // A multicast delegate would run every factory but return only the last one's
                // result, so an exception from an earlier factory could be lost. Both request
                // paths read this getter after the request is sent, so such a delegate makes them
                // throw InvalidOperationException before the response is checked.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // Null is accepted and turns the error check off in both request paths.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Any admin actions against device in DSM should be persisted to stagged schema against tenantID.&lt;br&gt;The payload will contain the Tenant information, admin details, the action type which indicates whether this is an add,modify or remove action &lt;br&gt; The additional details for such admin action events are populated in eventPayload attribute.&lt;br&gt;Example events are device/app telecom changes &lt;br&gt; Idempotency determines the behavior when the same action is sent more than once.  No Idempotency-Key means that all event requests in this API are processed (without duplication concerns) &lt;br&gt;&lt;br&gt;Idempotency-Key must be a unique string up to 128 characters.  When a new Idempotency-Key is received, the request is processed, status and response body are stored against the Idempotency Key.  If a subsequent request is received with the same key, the stored response is returned without reprocessing the request. &lt;br&gt;&lt;br&gt;On a failed request where the server returns a 500, the Idempotency-Key is discarded (expired) - the request can or cannot be retried with the same key. When retrying a failed request, if minor modifications to the payload are made an error response will be returned indicating the client is out of compliance.  To resolve this, the retry should use a unique key. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Tenant UUID of the LanvaRen tenant the request is being made on behalf of </param>
        /// <param name="adminActionsRequestV2Model">List of admin actions to be saved to stagging</param>
        /// <returns></returns>
        public void SaveAdminActionsV2(Guid uemTenantUuid, AdminActionsRequestV2Model adminActionsRequestV2Model = null)
        {
             // The response is discarded. Failures surface only as exceptions from the client or
             // from the factory check.
             SaveAdminActionsV2WithHttpInfo(uemTenantUuid, adminActionsRequestV2Model);
        }

        /// <summary>
        /// Any admin actions against device in DSM should be persisted to stagged schema against tenantID.&lt;br&gt;The payload will contain the Tenant information, admin details, the action type which indicates whether this is an add,modify or remove action &lt;br&gt; The additional details for such admin action events are populated in eventPayload attribute.&lt;br&gt;Example events are device/app telecom changes &lt;br&gt; Idempotency determines the behavior when the same action is sent more than once.  No Idempotency-Key means that all event requests in this API are processed (without duplication concerns) &lt;br&gt;&lt;br&gt;Idempotency-Key must be a unique string up to 128 characters.  When a new Idempotency-Key is received, the request is processed, status and response body are stored against the Idempotency Key.  If a subsequent request is received with the same key, the stored response is returned without reprocessing the request. &lt;br&gt;&lt;br&gt;On a failed request where the server returns a 500, the Idempotency-Key is discarded (expired) - the request can or cannot be retried with the same key. When retrying a failed request, if minor modifications to the payload are made an error response will be returned indicating the client is out of compliance.  To resolve this, the retry should use a unique key. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Tenant UUID of the LanvaRen tenant the request is being made on behalf of </param>
        /// <param name="adminActionsRequestV2Model">List of admin actions to be saved to stagging</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<object> SaveAdminActionsV2WithHttpInfo(Guid uemTenantUuid, AdminActionsRequestV2Model adminActionsRequestV2Model = null)
        {
            // Fresh options for each call, so headers and body are never carried over between
            // requests.
            RequestOptions requestOptions = new RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };

            // to determine the Content-Type header
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            // Content-Type is added only when ClientUtils picks one from the list.
            if (localVarHttpContentType != null) requestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            // Both plain JSON and problem+json are offered, so error bodies in problem-details
            // form can be accepted as well as normal ones.
            string[] _accepts = new string[] {
                "application/json", 
                "application/problem+json"
            };

            // to determine the Accept header
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) requestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);
            // The tenant travels as the uem-tenant-uuid header, not in the path or body, formatted
            // by ClientUtils.ParameterToString.
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            // The model becomes the request body, and a null model is passed on unchanged. After
            // this, a DsmWrite header is added only when Configuration yields a non-empty prefixed
            // key for that name, and the POST goes through the synchronous Client.
            requestOptions.Data = adminActionsRequestV2Model;

            // For uri `/v2/admin-actions`
            if (!string.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
                requestOptions.HeaderParameters.Add("DsmWrite", Configuration.GetApiKeyWithPrefix("DsmWrite"));

            // make the HTTP request
            var response = this.Client.Post<Object>("/v2/admin-actions", requestOptions, this.Configuration);

            // Reading the getter may throw for a multicast factory. Otherwise the factory decides
            // from the operation name and the response whether the call failed, and a null result
            // means success.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("SaveAdminActionsV2", response);
                if (exception != null) throw exception;
            }

            // Returned whole, so callers of the WithHttpInfo form can inspect status and headers.
            return response;
        }

        /// <summary>
        /// Any admin actions against device in DSM should be persisted to stagged schema against tenantID.&lt;br&gt;The payload will contain the Tenant information, admin details, the action type which indicates whether this is an add,modify or remove action &lt;br&gt; The additional details for such admin action events are populated in eventPayload attribute.&lt;br&gt;Example events are device/app telecom changes &lt;br&gt; Idempotency determines the behavior when the same action is sent more than once.  No Idempotency-Key means that all event requests in this API are processed (without duplication concerns) &lt;br&gt;&lt;br&gt;Idempotency-Key must be a unique string up to 128 characters.  When a new Idempotency-Key is received, the request is processed, status and response body are stored against the Idempotency Key.  If a subsequent request is received with the same key, the stored response is returned without reprocessing the request. &lt;br&gt;&lt;br&gt;On a failed request where the server returns a 500, the Idempotency-Key is discarded (expired) - the request can or cannot be retried with the same key. When retrying a failed request, if minor modifications to the payload are made an error response will be returned indicating the client is out of compliance.  To resolve this, the retry should use a unique key. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Tenant UUID of the LanvaRen tenant the request is being made on behalf of </param>
        /// <param name="adminActionsRequestV2Model">List of admin actions to be saved to stagging</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task SaveAdminActionsV2Async(Guid uemTenantUuid, AdminActionsRequestV2Model adminActionsRequestV2Model = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // ConfigureAwait(false) resumes without the caller's synchronization context. The
            // response is dropped, as in the synchronous form.
            await SaveAdminActionsV2WithHttpInfoAsync(uemTenantUuid, adminActionsRequestV2Model, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Any admin actions against device in DSM should be persisted to stagged schema against tenantID.&lt;br&gt;The payload will contain the Tenant information, admin details, the action type which indicates whether this is an add,modify or remove action &lt;br&gt; The additional details for such admin action events are populated in eventPayload attribute.&lt;br&gt;Example events are device/app telecom changes &lt;br&gt; Idempotency determines the behavior when the same action is sent more than once.  No Idempotency-Key means that all event requests in this API are processed (without duplication concerns) &lt;br&gt;&lt;br&gt;Idempotency-Key must be a unique string up to 128 characters.  When a new Idempotency-Key is received, the request is processed, status and response body are stored against the Idempotency Key.  If a subsequent request is received with the same key, the stored response is returned without reprocessing the request. &lt;br&gt;&lt;br&gt;On a failed request where the server returns a 500, the Idempotency-Key is discarded (expired) - the request can or cannot be retried with the same key. When retrying a failed request, if minor modifications to the payload are made an error response will be returned indicating the client is out of compliance.  To resolve this, the retry should use a unique key. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Tenant UUID of the LanvaRen tenant the request is being made on behalf of </param>
        /// <param name="adminActionsRequestV2Model">List of admin actions to be saved to stagging</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<ApiResponse<Object>> SaveAdminActionsV2WithHttpInfoAsync(Guid uemTenantUuid, AdminActionsRequestV2Model adminActionsRequestV2Model = null, CancellationToken cancellationToken = default(CancellationToken))
        {

            // Builds the same headers and body as the synchronous path. Unlike that path, it also
            // validates the audit source before sending.
            RequestOptions requestOptions = new RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };

            // to determine the Content-Type header
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            // Same Content-Type choice as the synchronous path.
            if (localVarHttpContentType != null) requestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            string[] _accepts = new string[] {
                "application/json", 
                "application/problem+json"
            };

            // to determine the Accept header
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            // Same Accept choice as the synchronous path, offering JSON and problem+json.
            if (localVarHttpHeaderAccept != null) requestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            // Assigned before validation, but nothing is sent until the source check below passes.
            requestOptions.Data = adminActionsRequestV2Model;
            // Lazily lists the allowed source strings: for each SourceType member, the Value of
            // its EnumMember attribute when present, otherwise the member name. The query is not
            // cached, so the reflection runs each time it is enumerated: once for Contains, and
            // again for the error message.
            IEnumerable<string> sourceOptions = Enum.GetValues(typeof(SourceType)).Cast<SourceType>().Select(e =>
            {
            // GetMember looks the member up by its name. First cannot fail, because the name comes
            // from Enum.GetValues of the same type.
            EnumMemberAttribute attribute = typeof(SourceType).GetMember(e.ToString()).First().GetCustomAttributes(typeof(EnumMemberAttribute), false).FirstOrDefault() as EnumMemberAttribute;
                // Example: a member Abc marked [EnumMember(Value = "abc-x")] contributes "abc-x",
                // while a member Def with no attribute contributes "Def".
                return attribute?.Value ?? e.ToString();
           });
            // Skipped when there is no model. Otherwise the match ignores case, so "def" is
            // accepted for the member Def above. It runs before the key lookup and the network
            // call, so an invalid source never produces a request.
            if(adminActionsRequestV2Model != null && !sourceOptions.Contains(adminActionsRequestV2Model.AuditContext.Source, StringComparer.OrdinalIgnoreCase))
            {
                // Thrown as a DataAnnotations ValidationException, not ApiException, so callers
                // that catch only ApiException will miss it. The message lists every allowed
                // value, joined with commas.
                throw new System.ComponentModel.DataAnnotations.ValidationException($"Invalid value for Source: {adminActionsRequestV2Model.AuditContext.Source}. Allowed values: " + string.Join(", ", sourceOptions));
            }

            // For uri `/v2/admin-actions`
            if (!string.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
                requestOptions.HeaderParameters.Add("DsmWrite", Configuration.GetApiKeyWithPrefix("DsmWrite"));

            // make the HTTP request
            var response = await this.AsynchronousClient.PostAsync<Object>("/v2/admin-actions", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // Same factory check as the synchronous path, applied to the awaited response.
            if (ExceptionFactory != null)
            {
                // The operation name is the same as in the synchronous path, so a factory cannot
                // tell the two forms apart by name.
                Exception exception = ExceptionFactory("SaveAdminActionsV2", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Gets the retry policy with provided configuration
        /// </summary>
        /// <param name="logger">The logger</param>
        /// <param name="supportRetryAfterStatus">Whether policy should support response header Retry-After</param>
        /// <returns>The defined policy</returns>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            // Handles HttpRequestException; a TaskCanceledException, alone or as an inner
            // exception, whose token was not cancelled, so a timeout is retried but a caller's
            // cancellation is not; TimeoutRejectedException; and responses of 500 and above or
            // exactly 408. Other 4xx codes return at once. It waits three times by
            // decorrelated jitter, with a one-second median first delay and growing randomized
            // delays after, seeded from Environment.TickCount, so at most four attempts are made.
            var exponentialRetryPolicy = Policy.Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= (int)HttpStatusCode.InternalServerError || response.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<TimeoutRejectedException>()
                .WaitAndRetryAsync(
                    Backoff.DecorrelatedJitterBackoffV2(medianFirstRetryDelay: TimeSpan.FromSeconds(1), retryCount: 3, seed: Environment.TickCount, fastFirst: false),
                    onRetryAsync: (result, timeSpan, retryCount, context) =>
                    {
                        // Runs before each wait. The logger is optional, and without one the retry
                        // still happens.
                        if (logger != null)
                        {
                            // For an exception outcome, result.Result is null, so the status
                            // placeholder is logged empty.
                            logger.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                        }

                        // Nothing is awaited here, so a completed task is returned and the wait
                        // starts at once.
                        return System.Threading.Tasks.Task.CompletedTask;
                    });
            // Without this flag no policy handles 429, and such a response reaches the caller
            // after the first attempt.
            if (supportRetryAfterStatus == true)
            {
                // Inner policy: retries a null response or 429 Too Many Requests up to three
                // times, each time sleeping for the interval worked out from the Retry-After
                // header.
                var retryAfterPolicy = Policy.HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                .WaitAndRetryAsync(
                    3, // retry count
                    (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds), // sleep for retry after interval
                    onRetryAsync: (result, timeSpan, retryCount, context) =>
                    {
                        // Same message format as the outer policy, so entries from the two loops
                        // differ only in the status and wait logged.
                        if (logger != null)
                        {
                            logger.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                        }

                        return System.Threading.Tasks.Task.CompletedTask;
                    });

                // Wrapping puts the Retry-After policy inside, so every outer attempt runs the
                // inner loop afresh. A 429 is retried only by the inner policy; once that policy
                // gives up, the outer one does not handle 429 and returns it. A 503 passes
                // straight through the inner policy and is retried by the outer one, so one call
                // can make up to 4 × 4 = 16 sends.
                return exponentialRetryPolicy.WrapAsync(retryAfterPolicy);
            }
            // Returned alone when Retry-After support is off.
            return exponentialRetryPolicy;
        }

        /// <summary>
        /// Gets the retry policy duration with provided configuration
        /// </summary>
        /// <param name="response">The HTTP response object</param>
        /// <returns>The duration in which request should be sent again</returns>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            // Fallback wait of 10 seconds, used when the header is missing or its delta is one
            // second or less.
            TimeSpan retryAfter = TimeSpan.FromSeconds(10);
            // The null-conditional chain makes a missing outcome, an exception outcome with no
            // response, or absent headers all fall back to 10 seconds.
            RetryConditionHeaderValue dateTimeOffsetOrTimeInSeconds = response?.Result?.Headers?.RetryAfter;
            if (dateTimeOffsetOrTimeInSeconds == null)
            {
                return retryAfter;
            }
            // The header holds either an HTTP date or a delta in seconds, and the date form is
            // checked first.
            if (dateTimeOffsetOrTimeInSeconds.Date != null)
            {
                // DateTime.UtcNow is converted to a DateTimeOffset for the subtraction. A date 30
                // seconds ahead gives about a 30-second wait.
                return dateTimeOffsetOrTimeInSeconds.Date.Value - DateTime.UtcNow;
            }
            // Example: Retry-After: 5 gives 5 seconds, while Retry-After: 1 or 0 fails this test
            // and gets the 10-second fallback.
            if (dateTimeOffsetOrTimeInSeconds.Delta > TimeSpan.FromSeconds(1))
            {
                // The comparison above is true only when Delta has a value, so the default
                // argument is never used here.
                return dateTimeOffsetOrTimeInSeconds.Delta.GetValueOrDefault(retryAfter);
            }
            // Reached when the delta is one second or less.
            return retryAfter;
        }
    }
}
