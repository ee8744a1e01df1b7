using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Retry;
using Polly.Timeout;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class ActionsV2Api : IDisposable, IActionsV2Api, IActionsV2ApiAsync, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsV2Api"/> class.
        /// </summary>
        public ActionsV2Api() : this((string)null)
        {
        }

        private LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="basePath">The base path</param>
        public ActionsV2Api(string basePath, ILogger<ActionsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(Configuration.BasePath, logger);
            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsV2Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        public ActionsV2Api(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, ILogger<ActionsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );
            ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(Configuration.BasePath, logger);
            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsV2Api"/> class
        /// using HttpClient.
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        public ActionsV2Api(HttpClient client, HttpClientHandler handler = null, ILogger<ActionsV2Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsV2Api"/> class
        /// using HttpClient.
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="basePath">The base path</param>
        public ActionsV2Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<ActionsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(client, Configuration.BasePath, handler, logger);
            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsV2Api"/> class
        /// using HttpClient and Configuration object
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="configuration">An instance of Configuration</param>
        public ActionsV2Api(HttpClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, HttpClientHandler handler = null, ILogger<ActionsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );
            ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(client, Configuration.BasePath, handler, logger);
            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsV2Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        public ActionsV2Api(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ISynchronousClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IAsynchronousClient asyncClient, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IReadableConfiguration configuration, ILogger<ActionsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (asyncClient is LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient retryClient)
                retryClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            ApiClient?.Dispose();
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
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Gets Action for V2 Desired State Management API 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="deviceUuid">device uuid</param>
        /// <param name="deviceType">device type</param>
        /// <param name="uemTenantUuid">uem tenant uuid</param>
        /// <param name="userUuid">(optional)</param>
        /// <param name="actionCategories">Filter actions based on the category, this will exclude desired state actions  (optional)</param>
        /// <param name="resourceTypes">Only needed if the action category is resource (optional)</param>
        /// <param name="includeEntitledResources">(optional)</param>
        /// <param name="isOfflineCheckin">Specifies if the request is made by an offline device during a user check-in (optional)</param>
        /// <param name="includeDesiredResourcesList">include list of desired resources if desired, default value is false (optional)</param>
        /// <param name="isSimulatedCheckin">Specifies if the request is a simulated offline check-in (optional)</param>
        /// <param name="isInitialOfflineCheckin">Specifies if it is an explicit offline check-in (optional)</param>
        /// <param name="forceSync">Specifies if the request is for an on-demand sync (optional)</param>
        /// <returns>ActionResponseV2Model</returns>
        public ActionResponseV2Model GetActions(Guid deviceUuid, string deviceType, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string actionCategories = default(string), string resourceTypes = default(string), bool? includeEntitledResources = default(bool?), bool? isOfflineCheckin = default(bool?), bool? includeDesiredResourcesList = default(bool?), bool? isSimulatedCheckin = default(bool?), bool? isInitialOfflineCheckin = default(bool?), bool? forceSync = default(bool?))
        {
            ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ActionResponseV2Model> localVarResponse = GetActionsWithHttpInfo(deviceUuid, deviceType, uemTenantUuid, userUuid, actionCategories, resourceTypes, includeEntitledResources, isOfflineCheckin, includeDesiredResourcesList, isSimulatedCheckin, isInitialOfflineCheckin, forceSync);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Gets Action for V2 Desired State Management API 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="deviceUuid">device uuid</param>
        /// <param name="deviceType">device type</param>
        /// <param name="uemTenantUuid">uem tenant uuid</param>
        /// <param name="userUuid"> (optional)</param>
        /// <param name="actionCategories">Filter actions based on the category, this will exclude desired state actions  (optional)</param>
        /// <param name="resourceTypes">Only needed if the action category is resource (optional)</param>
        /// <param name="includeEntitledResources"> (optional)</param>
        /// <param name="isOfflineCheckin">Specifies if the request is made by an offline device during a user check-in (optional)</param>
        /// <param name="includeDesiredResourcesList">include list of desired resources if desired, default value is false (optional)</param>
        /// <param name="isSimulatedCheckin">Specifies if the request is a simulated offline check-in (optional)</param>
        /// <param name="isInitialOfflineCheckin">Specifies if it is an explicit offline check-in (optional)</param>
        /// <param name="forceSync">Specifies if the request is for an on-demand sync (optional)</param>
        /// <returns>ApiResponse of ActionResponseV2Model</returns>
        public ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ActionResponseV2Model> GetActionsWithHttpInfo(Guid deviceUuid, string deviceType, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string actionCategories = default(string), string resourceTypes = default(string), bool? includeEntitledResources = default(bool?), bool? isOfflineCheckin = default(bool?), bool? includeDesiredResourcesList = default(bool?), bool? isSimulatedCheckin = default(bool?), bool? isInitialOfflineCheckin = default(bool?), bool? forceSync = default(bool?))
        {
            // verify the required parameter 'deviceType' is set
            if (deviceType == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'deviceType' when calling ActionsV2Api->GetActions");

            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            // to determine the Content-Type header
            String[] _contentTypes = new String[] {
            };

// to determine the Accept header
String[] _accepts = new String[] { "application/json", "application/problem+json" };

var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

var localVarAccept = ClientUtils.SelectHeaderAccept(_accepts);
if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid));
if(userUuid!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "user_uuid", userUuid));

localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "device_type", deviceType));
if(actionCategories!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "action_categories", actionCategories));
if(resourceTypes!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "resource_types", resourceTypes));
if(includeEntitledResources!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "include_entitled_resources", includeEntitledResources));
if(isOfflineCheckin!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "is_offline_checkin", isOfflineCheckin));
if(includeDesiredResourcesList!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "include_desired_resources_list", includeDesiredResourcesList));
if(isSimulatedCheckin!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "is_simulated_checkin", isSimulatedCheckin));
if(isInitialOfflineCheckin!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "is_initial_offline_checkin", isInitialOfflineCheckin));
if(forceSync!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "force_sync", forceSync));
localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid));
if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
{
    localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
}

// make the HTTP request
var localVarResponse = this.Client.Get<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ActionResponseV2Model>("/v2/devices/{device-uuid}/actions", localVarRequestOptions, this.Configuration);
if (ExceptionFactory != null)
{
    Exception exception = ExceptionFactory("GetActions", localVarResponse);
    if (exception != null) throw exception;
}

return localVarResponse;
        }

        /// <summary>
        /// Gets Action for V2 Desired State Management API 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="deviceUuid">device uuid</param>
        /// <param name="deviceType">device type</param>
        /// <param name="uemTenantUuid">uem tenant uuid</param>
        /// <param name="userUuid"> (optional)</param>
        /// <param name="actionCategories">Filter actions based on the category, this will exclude desired state actions  (optional)</param>
        /// <param name="resourceTypes">Only needed if the action category is resource (optional)</param>
        /// <param name="includeEntitledResources"> (optional)</param>
        /// <param name="isOfflineCheckin">Specifies if the request is made by an offline device during a user check-in (optional)</param>
        /// <param name="includeDesiredResourcesList">include list of desired resources if desired, default value is false (optional)</param>
        /// <param name="isSimulatedCheckin">Specifies if the request is a simulated offline check-in (optional)</param>
        /// <param name="isInitialOfflineCheckin">Specifies if it is an explicit offline check-in (optional)</param>
        /// <param name="forceSync">Specifies if the request is for an on-demand sync (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ActionResponseV2Model</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ActionResponseV2Model> GetActionsAsync(Guid deviceUuid, string deviceType, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string actionCategories = default(string), string resourceTypes = default(string), bool? includeEntitledResources = default(bool?), bool? isOfflineCheckin = default(bool?), bool? includeDesiredResourcesList = default(bool?), bool? isSimulatedCheckin = default(bool?), bool? isInitialOfflineCheckin = default(bool?), bool? forceSync = default(bool?), System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ActionResponseV2Model> localVarResponse = await GetActionsWithHttpInfoAsync(deviceUuid, deviceType, uemTenantUuid, userUuid, actionCategories, resourceTypes, includeEntitledResources, isOfflineCheckin, includeDesiredResourcesList, isSimulatedCheckin, isInitialOfflineCheckin, forceSync, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Gets Action for V2 Desired State Management API 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="deviceUuid">device uuid</param>
        /// <param name="deviceType">device type</param>
        /// <param name="uemTenantUuid">uem tenant uuid</param>
        /// <param name="userUuid"> (optional)</param>
        /// <param name="actionCategories">Filter actions based on the category, this will exclude desired state actions  (optional)</param>
        /// <param name="resourceTypes">Only needed if the action category is resource (optional)</param>
        /// <param name="includeEntitledResources"> (optional)</param>
        /// <param name="isOfflineCheckin">Specifies if the request is made by an offline device during a user check-in (optional)</param>
        /// <param name="includeDesiredResourcesList">include list of desired resources if desired, default value is false (optional)</param>
        /// <param name="isSimulatedCheckin">Specifies if the request is a simulated offline check-in (optional)</param>
        /// <param name="isInitialOfflineCheckin">Specifies if it is an explicit offline check-in (optional)</param>
        /// <param name="forceSync">Specifies if the request is for an on-demand sync (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (ActionResponseV2Model)</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ActionResponseV2Model>> GetActionsWithHttpInfoAsync(Guid deviceUuid, string deviceType, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string actionCategories = default(string), string resourceTypes = default(string), bool? includeEntitledResources = default(bool?), bool? isOfflineCheckin = default(bool?), bool? includeDesiredResourcesList = default(bool?), bool? isSimulatedCheckin = default(bool?), bool? isInitialOfflineCheckin = default(bool?), bool? forceSync = default(bool?), System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // verify the required parameter 'deviceType' is set
            if (deviceType == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'deviceType' when calling ActionsV2Api->GetActions");

            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();


            String[] _contentTypes = new String[] {
            };

// to determine the Accept header
String[] _accepts = new String[] { "application/json", "application/problem+json" };

var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

var localVarAccept = ClientUtils.SelectHeaderAccept(_accepts);
if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid));
if(userUuid!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "user_uuid", userUuid));

localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "device_type", deviceType));
if(actionCategories!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "action_categories", actionCategories));
if(resourceTypes!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "resource_types", resourceTypes));
if(includeEntitledResources!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "include_entitled_resources", includeEntitledResources));
if(isOfflineCheckin!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "is_offline_checkin", isOfflineCheckin));
if(includeDesiredResourcesList!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "include_desired_resources_list", includeDesiredResourcesList));
if(isSimulatedCheckin!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "is_simulated_checkin", isSimulatedCheckin));
if(isInitialOfflineCheckin!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "is_initial_offline_checkin", isInitialOfflineCheckin));
if(forceSync!=null) localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "force_sync", forceSync));
localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid));
if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
{
    localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
}

// make the HTTP request

var localVarResponse = await this.AsynchronousClient.GetAsync<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ActionResponseV2Model>("/v2/devices/{device-uuid}/actions", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

if (ExceptionFactory != null)
{
    Exception exception = ExceptionFactory("GetActions", localVarResponse);
    if (exception != null) throw exception;
}

return localVarResponse;
        }
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {

            AsyncRetryPolicy<HttpResponseMessage> retryWith500Delay = Policy
               .Handle<HttpRequestException>()
               .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
               .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout)  // retry server errors and request timeouts
               .Or<TimeoutRejectedException>() // thrown by Polly's TimeoutPolicy if the inner execution times out
               .WaitAndRetryAsync(Backoff.DecorrelatedJitterBackoffV2(medianFirstRetryDelay: TimeSpan.FromSeconds(1), retryCount: 3, seed: Environment.TickCount), onRetryAsync: (result, timeSpan, retryCount, context) =>
               {
                   logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                   return Task.CompletedTask;
               });
            if (supportRetryAfterStatus)
            {
                var retryWithRetryAfterDelay = Policy.HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429) //retry if 429                                     
                                            .WaitAndRetryAsync(3, (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds), onRetryAsync: (result, timeSpan, retryCount, context) =>
                                            {
                                                logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                                                return Task.CompletedTask;
                                            });
                return retryWith500Delay.WrapAsync(retryWithRetryAfterDelay);
            }
            return retryWith500Delay;
        }

        /// <summary>
        /// Return the Retry-After duration if available, or return 10 seconds if not available or the duration is at most one second
        /// </summary>
        /// <param name="response"></param>
        /// <returns>Timespan.</returns>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            var defaultRetryAfterDuration = TimeSpan.FromSeconds(10);
            RetryConditionHeaderValue retryAfter = response?.Result?.Headers?.RetryAfter;
            if (retryAfter == null) return defaultRetryAfterDuration;
            if (retryAfter.Date != null) return retryAfter.Date.Value - DateTime.UtcNow;
            if (retryAfter.Delta.GetValueOrDefault(defaultRetryAfterDuration).TotalSeconds > 1)
            {
                return retryAfter.Delta.GetValueOrDefault(defaultRetryAfterDuration);
            }
            return defaultRetryAfterDuration;
        }
    }
}
