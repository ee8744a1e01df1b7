/*
 * Wraps the single GET /devices/{device-uuid}/actions endpoint in blocking and awaitable calls.
 * Each call builds a fresh RequestOptions holding the Accept header, the device path value, the
 * optional query filters and the tenant header, then sends it through Client or AsynchronousClient
 * and lets ExceptionFactory decide whether the response becomes an exception. Constructors that
 * create their own ApiClient also give it a Polly policy from GetDefaultPolicy, so retries run
 * inside that client and not in these methods. The plain methods return only the deserialised
 * model, while the WithHttpInfo variants return the whole ApiResponse. Configuration and both
 * clients are settable properties read by every call, so replacing one affects every later
 * request.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;
using System.Threading;
using System.Threading.Tasks;
using Polly;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class ActionsV1Api : IDisposable, IActionsV1Api, IActionsV1ApiAsync, IApiAccessor
    {
        /// <summary>
        /// Gets or sets the API client.
        /// </summary>
        /// <value>The API client</value>
        public ApiClient ApiClient { get; set; }

        /// <summary>
        /// Gets or sets the synchronous client.
        /// </summary>
        /// <value>The synchronous client</value>
        public ISynchronousClient Client { get; set; }

        /// <summary>
        /// Gets or sets the asynchronous client.
        /// </summary>
        /// <value>The asynchronous client</value>
        public IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// Returns the base path of the API client
        /// </summary>
        /// <returns>The base path</returns>
        public string GetBasePath()
        {
            // Reads the merged Configuration held by this instance, not the ApiClient, so the
            // value reflects what the constructor merged or what a caller later assigned to
            // Configuration.
            return this.Configuration.BasePath;
        }

        /// <summary>
        /// Gets or sets the configuration object
        /// </summary>
        /// <value>An instance of the IReadableConfiguration</value>
        /// <remarks>
        /// <see cref="IReadableConfiguration"/> helps us to avoid modifying possibly global
        /// configuration values from within a given client. It does not guarantee thread-safety
        /// of the <see cref="Configuration"/> instance in any way.
        /// </remarks>
        public IReadableConfiguration Configuration { get; set; }

        /// <summary>
        /// Provides a factory method hook for the creation of exceptions.
        /// </summary>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ExceptionFactory ExceptionFactory
        {
            get
            {
                // GetInvocationList counts the delegates combined with +=. Invoking a multicast
                // delegate yields only the last delegate's return value, so an exception produced
                // by an earlier factory would be lost; the getter refuses that case instead.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // The setter accepts any delegate, multicast included; the check runs only on read, so
            // a bad assignment surfaces at the next API call rather than here.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Constructor for the Class
        /// </summary>
        public ActionsV1Api() : this((string)null)
        {
        }

        /// <summary>
        /// The initial factory returns null for every response, meaning no exception. Every
        /// constructor replaces it with DefaultExceptionFactory before any request can be made; the
        /// parameterless one does so by chaining to the base-path constructor.
        /// </summary>
        LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ExceptionFactory _exceptionFactory = (name, response) => null;
        /// <summary>
        /// Constructor for the Class
        /// </summary>
        /// <param name="basePath">The target service's base path in URL format.</param>
        /// <param name="logger">An instance of Ilogger for the class.</param>
        /// <param name="supportRetryAfterStatus">If enabled, respects the retry-after value returned in the response</param>
        /// <exception cref="ApiException"></exception>
        public ActionsV1Api(string basePath, ILogger<ActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Merges the process-wide GlobalConfiguration.Instance with a configuration that sets
            // only the base path. The merged result becomes Configuration and supplies the base
            // path the ApiClient is built with on the next line.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );
            // The typed ILogger<ActionsV1Api> is upcast to the non-generic ILogger that ApiClient
            // takes; a null logger is passed on as null.
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            // One ApiClient object fills both the synchronous and the asynchronous role, so
            // GetActions and GetActionsAsync go through the same instance and the same retry
            // policy holder.
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            // Replaces the field's no-op default, so every response is now judged by the shared
            // default factory before it reaches the caller.
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // Assigned last because the ApiClient must exist first. The policy is built per
            // instance from this constructor's logger and flag, so two instances can differ in
            // whether they honour Retry-After.
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Constructor for the Class using Configuration
        /// </summary>
        /// <param name="configuration">An instance of Configuration <see cref="Configuration"/>.</param>
        /// <param name="logger">An instance of Ilogger for the class.</param>
        /// <param name="supportRetryAfterStatus">If enabled, respects the retry-after value returned in the response</param>
        public ActionsV1Api(Client.Configuration configuration, ILogger<ActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Checked before the merge, so a missing configuration fails here with
            // ArgumentNullException naming the parameter.
            if (configuration == null) throw new ArgumentNullException("configuration");

            // Unlike the base-path constructor, every setting of the caller's configuration takes
            // part in the merge, not just BasePath.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Constructor for the Class using HttpClient
        /// </summary>
        /// <param name="client">An instance of HttpClient.</param>
        /// <param name="handler">An instance of HttpClientHandler that is used by DefaultApi. Only used when client is not set. </param>
        /// <param name="logger">An instance of Ilogger for the class.</param>
        /// <param name="supportRetryAfterStatus">If enabled, respects the retry-after value returned in the response</param>
        /// <exception cref="ApiException"></exception>
        public ActionsV1Api(HttpClient client, HttpClientHandler handler = null, ILogger<ActionsV1Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Constructor for the Class using HttpClient
        /// </summary>
        /// <param name="client">An instance of HttpClient.</param>
        /// <param name="basePath">The target service's base path in URL format.</param>
        /// <param name="handler">An instance of HttpClientHandler that is used by DefaultApi. Only used when client is not set. </param>
        /// <param name="logger">An instance of Ilogger for the class.</param>
        /// <param name="supportRetryAfterStatus">If enabled, respects the retry-after value returned in the response</param>
        /// <exception cref="ApiException"></exception>
        public ActionsV1Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<ActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Only the HttpClient is required; a null handler is allowed, and a null basePath is
            // passed on to the merge.
            if (client == null) throw new ArgumentNullException(nameof(client));

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );
            // The caller's HttpClient and optional handler are handed to this ApiClient overload.
            // Dispose later disposes the ApiClient, and what that does to the supplied HttpClient
            // is decided inside ApiClient.
            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Constructor for the Class using HttpClient
        /// </summary>
        /// <param name="client">An instance of HttpClient.</param>
        /// <param name="configuration">An instance of Configuration <see cref="Configuration" />.</param>
        /// <param name="handler">An instance of HttpClientHandler that is used by DefaultApi. Only used when client is not set. </param>
        /// <param name="logger">An instance of Ilogger for the class.</param>
        /// <param name="supportRetryAfterStatus">If enabled, respects the retry-after value returned in the response</param>
        /// <exception cref="ApiException"></exception>
        public ActionsV1Api(HttpClient client, Client.Configuration configuration, HttpClientHandler handler = null, ILogger<ActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Both arguments are required. Configuration is checked first, so a call with both
            // null reports configuration.
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Constructor for the ActionsV1Api using a synchronous and asynchronous client
        /// </summary>
        /// <param name="client">An instance of ISynchronousClient</param>
        /// <param name="asyncClient">An instance of IAsynchronousClient</param>
        /// <param name="configuration">An instance of Configuration <see cref="Configuration" />.</param>
        /// <param name="logger">An instance of Ilogger for the class.</param>
        /// <param name="supportRetryAfterStatus">If enabled, respects the retry-after value returned in the response</param>
        /// <exception cref="ApiException"></exception>
        public ActionsV1Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<ActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // All three collaborators are required because the request methods use Client,
            // AsynchronousClient and Configuration directly, with no fallback.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // The given objects are used as they are. No merge with GlobalConfiguration happens
            // and no ApiClient is created, so ApiClient stays null unless a caller assigns it.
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
            // The null-conditional call makes Dispose do nothing when ApiClient was never set, as
            // after the interface-based constructor. Client and AsynchronousClient supplied
            // separately are not disposed here, so whoever created them must dispose them.
            this.ApiClient?.Dispose();
        }

        /// <summary>
        /// Get Resource Actions
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid">The UEM Tenant UUID.</param>
        /// <param name="userUuid">The User UUID. (optional)</param>
        /// <param name="actionCategory">The user or device action category to return.  &lt;p&gt; Supported Action Categories: &lt;br&gt;  * application-action &lt;br&gt;  * document-action &lt;br&gt;  * stream-configuration-action &lt;br&gt;  * stream-action &lt;br&gt;  * family-action &lt;br&gt;  * functional-group-action &lt;br&gt;  * purchase-action &lt;br&gt;  * workflow-action &lt;br&gt; (optional)</param>
        /// <param name="resourceType">The user or device resource type.  &lt;p&gt; Supported Resource Types: &lt;br&gt;  * application &lt;br&gt;  * document &lt;br&gt;  * stream-configuration &lt;br&gt;  * workflow &lt;br&gt;  * stream &lt;br&gt;  * purchase &lt;br&gt;  * family &lt;br&gt;  * functional-group &lt;br&gt;  (optional)</param>
        /// <param name="includeEntitledResources">Whether to include all resources the user is entitled to or only the resources with actions. &lt;p&gt;  When set to true, all user entitled resources will be returned along with any corresponding user resource actions. &lt;br&gt;  When set to false, only resources with corresponding user resource actions will be returned. &lt;br&gt;  If not specified, this value defaults to false. (optional)</param>
        /// <returns>ActionResponseV1Model</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.ActionResponseV1Model GetActions(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default, string actionCategory = default, string resourceType = default, bool? includeEntitledResources = default)
        {
            // Delegates to GetActionsWithHttpInfo, so the same request and exception rules apply.
            // The ApiResponse's status code and headers are then dropped and only Data is
            // returned.
            ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.ActionResponseV1Model> localVarResponse = GetActionsWithHttpInfo(deviceUuid, uemTenantUuid, userUuid, actionCategory, resourceType, includeEntitledResources);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Get Resource Actions
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid">The UEM Tenant UUID.</param>
        /// <param name="userUuid">The User UUID. (optional)</param>
        /// <param name="actionCategory">The user or device action category to return.  &lt;p&gt; Supported Action Categories: &lt;br&gt;  * application-action &lt;br&gt;  * document-action &lt;br&gt;  * stream-configuration-action &lt;br&gt;  * stream-action &lt;br&gt;  * family-action &lt;br&gt;  * functional-group-action &lt;br&gt;  * purchase-action &lt;br&gt;  * workflow-action &lt;br&gt; (optional)</param>
        /// <param name="resourceType">The user or device resource type.  &lt;p&gt; Supported Resource Types: &lt;br&gt;  * application &lt;br&gt;  * document &lt;br&gt;  * stream-configuration &lt;br&gt;  * workflow &lt;br&gt;  * stream &lt;br&gt;  * purchase &lt;br&gt;  * family &lt;br&gt;  * functional-group &lt;br&gt;  (optional)</param>
        /// <param name="includeEntitledResources">Whether to include all resources the user is entitled to or only the resources with actions. &lt;p&gt;  When set to true, all user entitled resources will be returned along with any corresponding user resource actions. &lt;br&gt;  When set to false, only resources with corresponding user resource actions will be returned. &lt;br&gt;  If not specified, this value defaults to false. (optional)</param>
        /// <returns>ApiResponse of ActionResponseV1Model</returns>
        public ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.ActionResponseV1Model> GetActionsWithHttpInfo(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default, string actionCategory = default, string resourceType = default, bool? includeEntitledResources = default)
        {
            // A new RequestOptions for every call keeps headers and parameters from carrying over,
            // so calls on one instance never share this object.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            // This GET sends no body, so no content type is offered.
            string[] _contentTypes = new string[] {
            };

            // to determine the Accept header
            string[] _accepts = new string[] {
                    "application/json",
                    "application/problem+json"
                };


            // A Content-Type header is added only when the selector returns a non-null value for
            // the empty list.
            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
                    localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);
            
            // Both plain JSON and problem+json are offered, so error responses in problem-details
            // form are acceptable too; the selector picks the header value actually sent.
            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
                    if (localVarAccept != null)
                    localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

                    // Stored under the same name as the {device-uuid} placeholder in the route
                    // used below, which is how the device Guid ends up in the URL path.
                    localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid, null)); // path parameter
            // Each optional filter is added only when non-null, so an omitted argument leaves that
            // parameter out of the query string entirely and the server applies its own default.
            if (userUuid != null)
            {
                // The nullable Guid is boxed to object for ParameterToMultiMap, which produces the
                // entries added under the user-uuid name.
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "user-uuid", userUuid)); // query parameter
            }
            if (actionCategory != null)
            {
                // Category and resource type are passed as raw strings. Nothing here checks them
                // against the supported values listed in the docs, so any value reaches the server
                // unchanged.
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "action-category", actionCategory)); // query parameter
            }
            if (resourceType != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "resource-type", resourceType)); // query parameter
            }
            // The bool? gives three states: null omits the parameter, while both true and false
            // are sent explicitly.
            if (includeEntitledResources != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "include-entitled-resources", includeEntitledResources)); // query parameter
            }
            // The tenant travels in the uem-tenant-uuid header rather than in the URL, and unlike
            // the filters it is sent on every call.
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid, null)); // header parameter

            // make the HTTP request
            var localVarResponse = this.Client.Get<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.ActionResponseV1Model>("/devices/{device-uuid}/actions", localVarRequestOptions, this.Configuration);
            // Client.Get hands back the response whatever its status; the factory is what turns it
            // into an exception, keyed by the operation name GetActions. Reading ExceptionFactory
            // here throws InvalidOperationException if a multicast delegate was assigned.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetActions", localVarResponse);
                // A null result means the factory accepted the response, which is then returned
                // with its status, headers and data.
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Get Resource Actions
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid">The UEM Tenant UUID.</param>
        /// <param name="userUuid">The User UUID. (optional)</param>
        /// <param name="actionCategory">The user or device action category to return.  &lt;p&gt; Supported Action Categories: &lt;br&gt;  * application-action &lt;br&gt;  * document-action &lt;br&gt;  * stream-configuration-action &lt;br&gt;  * stream-action &lt;br&gt;  * family-action &lt;br&gt;  * functional-group-action &lt;br&gt;  * purchase-action &lt;br&gt;  * workflow-action &lt;br&gt; (optional)</param>
        /// <param name="resourceType">The user or device resource type.  &lt;p&gt; Supported Resource Types: &lt;br&gt;  * application &lt;br&gt;  * document &lt;br&gt;  * stream-configuration &lt;br&gt;  * workflow &lt;br&gt;  * stream &lt;br&gt;  * purchase &lt;br&gt;  * family &lt;br&gt;  * functional-group &lt;br&gt;  (optional)</param>
        /// <param name="includeEntitledResources">Whether to include all resources the user is entitled to or only the resources with actions. &lt;p&gt;  When set to true, all user entitled resources will be returned along with any corresponding user resource actions. &lt;br&gt;  When set to false, only resources with corresponding user resource actions will be returned. &lt;br&gt;  If not specified, this value defaults to false. (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ActionResponseV1Model</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.ActionResponseV1Model> GetActionsAsync(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default, string actionCategory = default, string resourceType = default, bool? includeEntitledResources = default, System.Threading.CancellationToken cancellationToken = default)
        {
            // Awaits the HttpInfo variant with ConfigureAwait(false), so the continuation does not
            // need the caller's synchronization context; only Data is returned.
            ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.ActionResponseV1Model> localVarResponse = await GetActionsWithHttpInfoAsync(deviceUuid, uemTenantUuid, userUuid, actionCategory, resourceType, includeEntitledResources, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Get Resource Actions
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid">The UEM Tenant UUID.</param>
        /// <param name="userUuid">The User UUID. (optional)</param>
        /// <param name="actionCategory">The user or device action category to return.  &lt;p&gt; Supported Action Categories: &lt;br&gt;  * application-action &lt;br&gt;  * document-action &lt;br&gt;  * stream-configuration-action &lt;br&gt;  * stream-action &lt;br&gt;  * family-action &lt;br&gt;  * functional-group-action &lt;br&gt;  * purchase-action &lt;br&gt;  * workflow-action &lt;br&gt; (optional)</param>
        /// <param name="resourceType">The user or device resource type.  &lt;p&gt; Supported Resource Types: &lt;br&gt;  * application &lt;br&gt;  * document &lt;br&gt;  * stream-configuration &lt;br&gt;  * workflow &lt;br&gt;  * stream &lt;br&gt;  * purchase &lt;br&gt;  * family &lt;br&gt;  * functional-group &lt;br&gt;  (optional)</param>
        /// <param name="includeEntitledResources">Whether to include all resources the user is entitled to or only the resources with actions. &lt;p&gt;  When set to true, all user entitled resources will be returned along with any corresponding user resource actions. &lt;br&gt;  When set to false, only resources with corresponding user resource actions will be returned. &lt;br&gt;  If not specified, this value defaults to false. (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (ActionResponseV1Model)</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.ActionResponseV1Model>> GetActionsWithHttpInfoAsync(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default, string actionCategory = default, string resourceType = default, bool? includeEntitledResources = default, System.Threading.CancellationToken cancellationToken = default)
        {
            // Builds exactly the same request as GetActionsWithHttpInfo. Any change to headers or
            // parameters has to be made in both methods, or the synchronous and asynchronous paths
            // will send different requests.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            string[] _contentTypes = new string[] {
            };

            // to determine the Accept header
            string[] _accepts = new string[] {
                    "application/json",
                    "application/problem+json"
                };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
                    localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);
            
            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
                    if (localVarAccept != null)
                    localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

                    localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid, null)); // path parameter
            if (userUuid != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "user-uuid", userUuid)); // query parameter
            }
            if (actionCategory != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "action-category", actionCategory)); // query parameter
            }
            if (resourceType != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "resource-type", resourceType)); // query parameter
            }
            if (includeEntitledResources != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "include-entitled-resources", includeEntitledResources)); // query parameter
            }
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid, null)); // header parameter

            // make the HTTP request

            var localVarResponse = await this.AsynchronousClient.GetAsync<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.ActionResponseV1Model>("/devices/{device-uuid}/actions", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // The cancellation token was passed to GetAsync above. A request cancelled through
            // that token is not retried by the default policy, because its TaskCanceledException
            // filter only matches when no cancellation was requested on the exception's token.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetActions", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Handle General Policy with requested retry strategy. You can customize the policy or change it completely
        /// </summary>
        /// <returns>Get the Asynchronous Policy with Handling and Retry built-in</returns>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            // Conditions that trigger a retry: HttpRequestException; a TaskCanceledException
            // anywhere in the exception chain whose token was not cancelled, which is how an
            // HttpClient timeout shows up; a status code of 500 or above, or 408; and Polly's
            // TimeoutRejectedException. For example, 500, 502, 503 and 504 are retried, while 429
            // and other 4xx responses pass straight through.
            var handlerPolicy = Policy.Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>(ex => ex.CancellationToken.IsCancellationRequested == false
                /* This exception ensures, that we are intercepting a timeout exception. */)
                .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<Polly.Timeout.TimeoutRejectedException>();

            // DecorrelatedJitterBackoffV2 yields three delays. The first has a median of about one
            // second, and later ones grow roughly exponentially with random spread, so clients
            // that fail together do not retry in lockstep. Seeding with Environment.TickCount
            // gives instances created at different moments different sequences. With three
            // retries, a failing call is attempted at most four times.
            AsyncPolicy<HttpResponseMessage> policy = handlerPolicy.WaitAndRetryAsync(
                 Polly.Contrib.WaitAndRetry.Backoff.DecorrelatedJitterBackoffV2(medianFirstRetryDelay: TimeSpan.FromSeconds(1), retryCount: 3, seed: Environment.TickCount),
                 onRetryAsync: async (result, timeSpan, retryCount, context) =>
                 {
                     // result.Result is null when the failure was an exception rather than a
                     // response, so the status placeholder is logged empty in that case.
                     logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                     // Awaiting an already-completed task only satisfies the async lambda's
                     // signature; the callback does no asynchronous work.
                     await Task.CompletedTask;
                 });

            // The throttling policy is added only when requested, so by default a 429 response is
            // returned to the caller without any retry.
            if (supportRetryAfterStatus)
            {
                // Handles 429 and a null response, regardless of the outer conditions. It retries
                // up to three times, taking each wait from GetRetryAfterDuration instead of from a
                // backoff sequence.
                var retryAfterPolicy = Policy
                     .HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                     .WaitAndRetryAsync(
                         3,
                         (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                         (result, timeSpan, retryCount, context) =>
                         {
                             logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                             return Task.CompletedTask;
                         });

                // WrapAsync makes the jitter policy the outer one and the Retry-After policy the
                // inner one. A 429 is retried by the inner policy first; if the fourth attempt
                // still returns 429, the response passes out unretried because the outer policy
                // does not handle 429. A 503 is not handled by the inner policy and triggers an
                // outer retry, which runs the inner policy afresh. A call can therefore reach 4 ×
                // 4 = 16 attempts when both kinds of failure alternate.
                policy = policy.WrapAsync(retryAfterPolicy);
            }

            // Returned unwrapped when supportRetryAfterStatus is false. The constructors store it
            // on ApiClient.AsyncRetryPolicy, and this class never executes it directly.
            return policy;
        }

        /// <summary>
        /// Retrieves the Retry-After Value from the DelegateResult
        /// </summary>
        /// <returns>Retry-After Retryafter Value (If not default value.</returns>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            // Ten seconds is the fallback whenever the header supplies no usable delta.
            var HttpRetryDefaultValue = TimeSpan.FromSeconds(10);
            // Each step is null-conditional, so a null DelegateResult, a result that holds an
            // exception instead of a response, or a response without the header all give a null
            // header and the ten-second default.
            var retryAfterHeader = response?.Result?.Headers?.RetryAfter;

            if (retryAfterHeader == null) return HttpRetryDefaultValue;

            // RetryAfter could be in Date or Delta format. Otherwise always default to 10 seconds

            if (retryAfterHeader.Date != null) return retryAfterHeader.Date.Value - DateTime.UtcNow;

            // Date-form headers have already been turned into the time remaining until that moment
            // in UTC. A delta must exceed one second to be used: Retry-After: 30 gives 30 seconds,
            // while 1 or 0 falls back to 10 seconds. A header with neither form yields the default
            // through GetValueOrDefault, which also passes this test as 10 seconds.
            if (retryAfterHeader.Delta.GetValueOrDefault(HttpRetryDefaultValue).TotalSeconds > 1)
                return retryAfterHeader.Delta.GetValueOrDefault(HttpRetryDefaultValue);

            // Reached only for deltas of one second or less, which are replaced by the ten-second
            // default.
            return HttpRetryDefaultValue;
        }
    }
}
