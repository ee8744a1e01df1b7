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
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V3
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class ResourcesV3Api : IDisposable, IResourcesV3Api, IResourcesV3ApiAsync, IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV3Api"/> class
        /// using Configuration object
        /// </summary>
        /// <returns></returns>
        public ResourcesV3Api() : this((string) null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV3Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="basePath">The base path.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="supportRetryAfterStatus">If True, enables 429 rate limited status key recognition to support client side throttling. Default = False.</param>
        /// <returns></returns>
        public ResourcesV3Api(string basePath, ILogger<ResourcesV3Api> logger = null, bool supportRetryAfterStatus = false)
        {
            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Configuration { BasePath = basePath }
            );
            ApiClient = new ApiClient(Configuration.BasePath, logger);
            Client = ApiClient;
            AsynchronousClient = ApiClient;

            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV3Api"/> class using Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="supportRetryAfterStatus">If True, enables 429 rate limited status key recognition to support client side throttling. Default = False.</param>
        /// <returns></returns>
        public ResourcesV3Api(Configuration configuration, ILogger<ResourcesV3Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            ApiClient = new ApiClient(Configuration.BasePath, logger);
            Client = ApiClient;
            AsynchronousClient = ApiClient;

            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV3Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="handler"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">If True, enables 429 rate limited status key recognition to support client side throttling. Default = False.</param>
        /// <returns></returns>
        public ResourcesV3Api(HttpClient client, HttpClientHandler handler = null, ILogger<ResourcesV3Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string) null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV3Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="basePath">The base path.</param>
        /// <param name="handler"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">If True, enables 429 rate limited status key recognition to support client side throttling. Default = False.</param>
        /// <returns></returns>
        public ResourcesV3Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<ResourcesV3Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Configuration { BasePath = basePath }
            );

            ApiClient = new ApiClient(client, Configuration.BasePath, handler, logger);
            Client = ApiClient;
            AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV3Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="handler"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">If True, enables 429 rate limited status key recognition to support client side throttling. Default = False.</param>
        /// <returns></returns>
        public ResourcesV3Api(HttpClient client, Configuration configuration, HttpClientHandler handler = null, ILogger<ResourcesV3Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            if (client == null) throw new ArgumentNullException(nameof(client));

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );

            ApiClient = new ApiClient(client, Configuration.BasePath, handler, logger);
            Client = ApiClient;
            AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV3Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">If True, enables 429 rate limited status key recognition to support client side throttling. Default = False.</param>
        public ResourcesV3Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<ResourcesV3Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            if (asyncClient == null) throw new ArgumentNullException(nameof(asyncClient));
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));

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
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Get a list of resources available in the channel The maximum number of resources in the catalog is 1000. If the limit is exceeded, only the first 1000 resources are returned in the catalog. Please use a filter (e.g. resource type) to narrow down the result set. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">channel uuid</param>
        /// <param name="uemTenantUuid">tenant uuid</param>
        /// <param name="resourceTypes">filter for resource_types, e.g. /channels/{channel-uuid}/resources?resource_types&#x3D;application&amp;resource_types&#x3D;wrapper (optional)</param>
        /// <param name="overrideActionTarget">allows to override the action target to DEVICE to support MCM channels (optional)</param>
        /// <param name="isOfflineCheckin">Determines whether the request is an offline check-in (optional)</param>
        /// <returns>ResourcesMetaDataResponseV3</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model GetChannelResourcesV3(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default)
        {
            ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model> localVarResponse = GetChannelResourcesV3WithHttpInfo(channelUuid, uemTenantUuid, resourceTypes, overrideActionTarget, isOfflineCheckin);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Get a list of resources available in the channel The maximum number of resources in the catalog is 1000. If the limit is exceeded, only the first 1000 resources are returned in the catalog. Please use a filter (e.g. resource type) to narrow down the result set. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">channel uuid</param>
        /// <param name="uemTenantUuid">tenant uuid</param>
        /// <param name="resourceTypes">filter for resource_types, e.g. /channels/{channel-uuid}/resources?resource_types&#x3D;application&amp;resource_types&#x3D;wrapper (optional)</param>
        /// <param name="overrideActionTarget">allows to override the action target to DEVICE to support MCM channels (optional)</param>
        /// <param name="isOfflineCheckin">Determines whether the request is an offline check-in (optional)</param>
        /// <returns>ApiResponse of ResourcesMetaDataResponseV3</returns>
        public ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model> GetChannelResourcesV3WithHttpInfo(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default)
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] _contentTypes = new string[] {
            };

            // to determine the Accept header
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.PathParameters.Add("channel-uuid", ClientUtils.ParameterToString(channelUuid)); // path parameter
            if (resourceTypes != null)
            {
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "resource_types", resourceTypes));
            }

            if (overrideActionTarget != null)
            {
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "override_action_target", overrideActionTarget));
            }

            if (isOfflineCheckin != null)
            {
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "is_offline_checkin", isOfflineCheckin));
            }

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Get<ResourcesMetaDataResponseV3Model>("/v3/channels/{channel-uuid}/resources", localVarRequestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetChannelResourcesV3", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Get a list of resources available in the channel The maximum number of resources in the catalog is 1000. If the limit is exceeded, only the first 1000 resources are returned in the catalog. Please use a filter (e.g. resource type) to narrow down the result set. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">channel uuid</param>
        /// <param name="uemTenantUuid">tenant uuid</param>
        /// <param name="resourceTypes">filter for resource_types, e.g. /channels/{channel-uuid}/resources?resource_types&#x3D;application&amp;resource_types&#x3D;wrapper (optional)</param>
        /// <param name="overrideActionTarget">allows to override the action target to DEVICE to support MCM channels (optional)</param>
        /// <param name="isOfflineCheckin">Determines whether the request is an offline check-in (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ResourcesMetaDataResponseV3</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model> GetChannelResourcesV3Async(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default, CancellationToken cancellationToken = default)
        {
            ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model> localVarResponse = await GetChannelResourcesV3WithHttpInfoAsync(channelUuid, uemTenantUuid, resourceTypes, overrideActionTarget, isOfflineCheckin, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Get a list of resources available in the channel The maximum number of resources in the catalog is 1000. If the limit is exceeded, only the first 1000 resources are returned in the catalog. Please use a filter (e.g. resource type) to narrow down the result set. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">channel uuid</param>
        /// <param name="uemTenantUuid">tenant uuid</param>
        /// <param name="resourceTypes">filter for resource_types, e.g. /channels/{channel-uuid}/resources?resource_types&#x3D;application&amp;resource_types&#x3D;wrapper (optional)</param>
        /// <param name="overrideActionTarget">allows to override the action target to DEVICE to support MCM channels (optional)</param>
        /// <param name="isOfflineCheckin">Determines whether the request is an offline check-in (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (ResourcesMetaDataResponseV3)</returns>
        public async System.Threading.Tasks.Task<ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model>> GetChannelResourcesV3WithHttpInfoAsync(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default, CancellationToken cancellationToken = default)
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] _contentTypes = new string[] {
            };

            // to determine the Accept header
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.PathParameters.Add("channel-uuid", ClientUtils.ParameterToString(channelUuid)); // path parameter
            if (resourceTypes != null)
            {
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "resource_types", resourceTypes));
            }

            if (overrideActionTarget != null)
            {
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "override_action_target", overrideActionTarget));
            }

            if (isOfflineCheckin != null)
            {
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "is_offline_checkin", isOfflineCheckin));
            }

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.GetAsync<ResourcesMetaDataResponseV3Model>("/v3/channels/{channel-uuid}/resources", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetChannelResourcesV3", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Get a list of resources available to a device This is an endpoint to query available resources for the given device under the user. The response is a resource reference (metadata) and not the resource data. The resource catalog will be filtered to contain resources for the given types and the provided device. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">user uuid</param>
        /// <param name="deviceUuid">device uuid</param>
        /// <param name="uemTenantUuid">tenant uuid</param>
        /// <param name="resourceTypes">filter for resource_types, e.g. /users/{user-uuid}/devices/{device-uuid}/resources?resource_types&#x3D;application&amp;resource_types&#x3D;wrapper (optional)</param>
        /// <param name="overrideActionTarget">allows to override the action target to DEVICE to support MCM channels (optional)</param>
        /// <param name="isOfflineCheckin">Determines whether the request is an offline check-in (optional)</param>
        /// <returns>ResourcesMetaDataResponseV3</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model GetResourcesV3(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default)
        {
            ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model> localVarResponse = GetResourcesV3WithHttpInfo(userUuid, deviceUuid, uemTenantUuid, resourceTypes, overrideActionTarget, isOfflineCheckin);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Get a list of resources available to a device This is an endpoint to query available resources for the given device under the user. The response is a resource reference (metadata) and not the resource data. The resource catalog will be filtered to contain resources for the given types and the provided device. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">user uuid</param>
        /// <param name="deviceUuid">device uuid</param>
        /// <param name="uemTenantUuid">tenant uuid</param>
        /// <param name="resourceTypes">filter for resource_types, e.g. /users/{user-uuid}/devices/{device-uuid}/resources?resource_types&#x3D;application&amp;resource_types&#x3D;wrapper (optional)</param>
        /// <param name="overrideActionTarget">allows to override the action target to DEVICE to support MCM channels (optional)</param>
        /// <param name="isOfflineCheckin">Determines whether the request is an offline check-in (optional)</param>
        /// <returns>ApiResponse of ResourcesMetaDataResponseV3</returns>
        public ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model> GetResourcesV3WithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default)
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] _contentTypes = new string[] {
            };

            // to determine the Accept header
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid)); // path parameter
            localVarRequestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid)); // path parameter
            if (resourceTypes != null)
            {
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "resource_types", resourceTypes));
            }

            if (overrideActionTarget != null)
            {
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "override_action_target", overrideActionTarget));
            }

            if (isOfflineCheckin != null)
            {
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "is_offline_checkin", isOfflineCheckin));
            }

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Get<ResourcesMetaDataResponseV3Model>("/v3/users/{user-uuid}/devices/{device-uuid}/resources", localVarRequestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetResourcesV3", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Get a list of resources available to a device This is an endpoint to query available resources for the given device under the user. The response is a resource reference (metadata) and not the resource data. The resource catalog will be filtered to contain resources for the given types and the provided device. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">user uuid</param>
        /// <param name="deviceUuid">device uuid</param>
        /// <param name="uemTenantUuid">tenant uuid</param>
        /// <param name="resourceTypes">filter for resource_types, e.g. /users/{user-uuid}/devices/{device-uuid}/resources?resource_types&#x3D;application&amp;resource_types&#x3D;wrapper (optional)</param>
        /// <param name="overrideActionTarget">allows to override the action target to DEVICE to support MCM channels (optional)</param>
        /// <param name="isOfflineCheckin">Determines whether the request is an offline check-in (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ResourcesMetaDataResponseV3</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model> GetResourcesV3Async(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default, CancellationToken cancellationToken = default)
        {
            ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model> localVarResponse = await GetResourcesV3WithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, resourceTypes, overrideActionTarget, isOfflineCheckin, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Get a list of resources available to a device This is an endpoint to query available resources for the given device under the user. The response is a resource reference (metadata) and not the resource data. The resource catalog will be filtered to contain resources for the given types and the provided device. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">user uuid</param>
        /// <param name="deviceUuid">device uuid</param>
        /// <param name="uemTenantUuid">tenant uuid</param>
        /// <param name="resourceTypes">filter for resource_types, e.g. /users/{user-uuid}/devices/{device-uuid}/resources?resource_types&#x3D;application&amp;resource_types&#x3D;wrapper (optional)</param>
        /// <param name="overrideActionTarget">allows to override the action target to DEVICE to support MCM channels (optional)</param>
        /// <param name="isOfflineCheckin">Determines whether the request is an offline check-in (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (ResourcesMetaDataResponseV3)</returns>
        public async System.Threading.Tasks.Task<ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourcesMetaDataResponseV3Model>> GetResourcesV3WithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default, CancellationToken cancellationToken = default)
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] _contentTypes = new string[] {
            };

            // to determine the Accept header
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid)); // path parameter
            localVarRequestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid)); // path parameter
            if (resourceTypes != null)
            {
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "resource_types", resourceTypes));
            }

            if (overrideActionTarget != null)
            {
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "override_action_target", overrideActionTarget));
            }

            if (isOfflineCheckin != null)
            {
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "is_offline_checkin", isOfflineCheckin));
            }

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.GetAsync<ResourcesMetaDataResponseV3Model>("/v3/users/{user-uuid}/devices/{device-uuid}/resources", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetResourcesV3", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Set up default policy for logging function error and time out handling.
        /// </summary>
        /// <returns></returns>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(Microsoft.Extensions.Logging.ILogger logger, bool supportRetryAfterStatus = false)
        {
            AsyncPolicy<HttpResponseMessage> policy = Policy
                .Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>((ex) => !ex.CancellationToken.IsCancellationRequested)
                .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<Polly.Timeout.TimeoutRejectedException>()
                .WaitAndRetryAsync(Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), 3, seed: Environment.TickCount),
                    onRetryAsync: (result, timeSpan, retryCount, context) =>
                    {
                        logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                        return Task.CompletedTask;
                    });
            if (supportRetryAfterStatus)
            {
                var throttlingPolicy = Policy.HandleResult<HttpResponseMessage>(response => (response == null || response.StatusCode == (HttpStatusCode)429))
                .WaitAndRetryAsync(3,
                    sleepDurationProvider: (retryCount, response, context) =>
                    {
                        var sleepDuration = TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds);
                        return sleepDuration;
                    },
                        onRetryAsync: (result, timeSpan, retryCount, context) =>
                        {
                            logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                            return Task.CompletedTask;
                        });
                return policy.WrapAsync(throttlingPolicy);
            }
            return policy;
        }

        /// <summary>
        /// Extract backoff duration from PolicyResult 
        /// </summary>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            var retryAfterFallbackWaitDuration = TimeSpan.FromSeconds(10);
            var retryAfter = response?.Result?.Headers?.RetryAfter;
            if (retryAfter == null)
            {
                return retryAfterFallbackWaitDuration;
            }

            if (retryAfter.Date.HasValue)
            {
                return (retryAfter.Date.Value - DateTime.UtcNow);
            }

            if (retryAfter.Delta.GetValueOrDefault(retryAfterFallbackWaitDuration).TotalSeconds <= 1)
            {
                return retryAfterFallbackWaitDuration;
            }

            return retryAfter.Delta.GetValueOrDefault(retryAfterFallbackWaitDuration);
        }
    }
}
