using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Retry;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class ResourcesV2Api : IDisposable, IResourcesV2Api, IResourcesV2ApiAsync, IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV2Api"/> class
        /// using Configuration.Default
        /// </summary>
        /// <returns></returns>
        public ResourcesV2Api() : this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV2Api"/> class
        /// using Configuration.Default
        /// </summary>
        /// <param name="basePath">The target service's base path in URL format.</param>
        /// <param name="logger">The optional logger instance.</param>
        /// <param name="supportRetryAfterStatus">Optional boolean flag to indicate whether the InvokeWithRetryAsync policy supports retry-after synchronously</param>
        /// <returns></returns>
        public ResourcesV2Api(string basePath, ILogger<ResourcesV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );
            ApiClient = new ApiClient(Configuration.BasePath, logger);
            Client = ApiClient;
            AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV2Api"/> class
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger">The optional logger instance.</param>
        /// <param name="supportRetryAfterStatus">Optional boolean flag to indicate whether the InvokeWithRetryAsync policy supports retry-after synchronously</param>
        /// <returns></returns>
        public ResourcesV2Api(Client.Configuration configuration, ILogger<ResourcesV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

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
        /// Initializes a new instance of the <see cref="ResourcesV2Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client"></param>
        /// <param name="handler"></param>
        /// <param name="logger">The optional logger instance.</param>
        /// <param name="supportRetryAfterStatus">Optional boolean flag to indicate whether the InvokeWithRetryAsync policy supports retry-after synchronously</param>
        /// <returns></returns>
        public ResourcesV2Api(HttpClient client, HttpClientHandler handler = null, ILogger<ResourcesV2Api> logger = null, bool supportRetryAfterStatus = false)
            : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV2Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client"></param>
        /// <param name="basePath"></param>
        /// <param name="handler"></param>
        /// <param name="logger">The optional logger instance.</param>
        /// <param name="supportRetryAfterStatus">Optional boolean flag to indicate whether the InvokeWithRetryAsync policy supports retry-after synchronously</param>
        /// <returns></returns>
        public ResourcesV2Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<ResourcesV2Api> logger = null, bool supportRetryAfterStatus = false)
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
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV2Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client"></param>
        /// <param name="configuration"></param>
        /// <param name="handler"></param>
        /// <param name="logger">The optional logger instance.</param>
        /// <param name="supportRetryAfterStatus">Optional boolean flag to indicate whether the InvokeWithRetryAsync policy supports retry-after synchronously</param>
        /// <returns></returns>
        public ResourcesV2Api(HttpClient client, Client.Configuration configuration, HttpClientHandler handler = null, ILogger<ResourcesV2Api> logger = null, bool supportRetryAfterStatus = false)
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
        /// Initializes a new instance of the <see cref="ResourcesV2Api"/> class
        /// using a synchronous and asynchronous client.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="asyncClient"></param>
        /// <param name="configuration"></param>
        /// <param name="logger">The optional logger instance.</param>
        /// <param name="supportRetryAfterStatus">Optional boolean flag to indicate whether the InvokeWithRetryAsync policy supports retry-after synchronously</param>
        /// <returns></returns>
        public ResourcesV2Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<ResourcesV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            Client = client;
            AsynchronousClient = asyncClient;
            Configuration = configuration;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (ApiClient != null)
            {
                ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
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
        /// Retrieve resources for the specific channel 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">Channel UUID to get resources for</param>
        /// <param name="uemTenantUuid">UEM Group UUID to get resource from.  It is the OG UUID of the organization group of the device.</param>
        /// <param name="resourceTypes">Comma separated list of resource types to request (optional)</param>
        /// <param name="overrideActionTarget">An action name to override trigger of the channel.  (optional)</param>
        /// <param name="isOfflineCheckin">IsOfflineCheckin (optional)</param>
        /// <returns>ResourcesMetaDataResponseV2Model</returns>
        public ResourcesMetaDataResponseV2Model GetChannelResources(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default(bool?))
        {
            ApiResponse<ResourcesMetaDataResponseV2Model> localVarResponse = GetChannelResourcesWithHttpInfo(channelUuid, uemTenantUuid, resourceTypes, overrideActionTarget, isOfflineCheckin);
            return localVarResponse.Data;
        }
        /// <summary>
        /// Retrieve resources for the specific channel 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">Channel UUID to get resources for</param>
        /// <param name="uemTenantUuid">UEM Group UUID to get resource from.  It is the OG UUID of the organization group of the device.</param>
        /// <param name="resourceTypes">Comma separated list of resource types to request (optional)</param>
        /// <param name="overrideActionTarget">An action name to override trigger of the channel.  (optional)</param>
        /// <param name="isOfflineCheckin">IsOfflineCheckin (optional)</param>
        /// <returns>ApiResponse of ResourcesMetaDataResponseV2Model</returns>
        public ApiResponse<ResourcesMetaDataResponseV2Model> GetChannelResourcesWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default(bool?))
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] localVarHttpContentTypes = new string[] {
            };
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(localVarHttpContentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            string[] localVarHttpHeaderAccepts = new string[] {
            "application/json",
            "application/problem+json"
        };
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.PathParameters.Add("channel-uuid", ClientUtils.ParameterToString(channelUuid, null));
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
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid, null));
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Get<ResourcesMetaDataResponseV2Model>("/v2/channels/{channel-uuid}/resources", localVarRequestOptions, this.Configuration);
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetChannelResources", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Retrieve resources for the specific channel 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">Channel UUID to get resources for</param>
        /// <param name="uemTenantUuid">UEM Group UUID to get resource from.  It is the OG UUID of the organization group of the device.</param>
        /// <param name="resourceTypes">Comma separated list of resource types to request (optional)</param>
        /// <param name="overrideActionTarget">An action name to override trigger of the channel.  (optional)</param>
        /// <param name="isOfflineCheckin">IsOfflineCheckin (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ResourcesMetaDataResponseV2Model</returns>
        public async System.Threading.Tasks.Task<ResourcesMetaDataResponseV2Model> GetChannelResourcesAsync(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default(bool?), System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            ApiResponse<ResourcesMetaDataResponseV2Model> localVarResponse = await GetChannelResourcesWithHttpInfoAsync(channelUuid, uemTenantUuid, resourceTypes, overrideActionTarget, isOfflineCheckin, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Retrieve resources for the specific channel 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">Channel UUID to get resources for</param>
        /// <param name="uemTenantUuid">UEM Group UUID to get resource from.  It is the OG UUID of the organization group of the device.</param>
        /// <param name="resourceTypes">Comma separated list of resource types to request (optional)</param>
        /// <param name="overrideActionTarget">An action name to override trigger of the channel.  (optional)</param>
        /// <param name="isOfflineCheckin">IsOfflineCheckin (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (ResourcesMetaDataResponseV2Model)</returns>
        public async System.Threading.Tasks.Task<ApiResponse<ResourcesMetaDataResponseV2Model>> GetChannelResourcesWithHttpInfoAsync(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default(bool?), System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] localVarHttpContentTypes = new string[] {
            };
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(localVarHttpContentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            string[] localVarHttpHeaderAccepts = new string[] {
            "application/json",
            "application/problem+json"
        };
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.PathParameters.Add("channel-uuid", ClientUtils.ParameterToString(channelUuid, null));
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
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid, null));
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.GetAsync<ResourcesMetaDataResponseV2Model>("/v2/channels/{channel-uuid}/resources", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetChannelResources", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Fetches the specific resources based on given UUID criteria. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Target organizationGroup/User UUID for resource to fetch against to</param>
        /// <param name="deviceUuid">Target DeviceUUID for resource to fetch against to</param>
        /// <param name="uemTenantUuid">UEM Group UUID to get resource from.  It is the OG UUID of the organization group of the device.</param>
        /// <param name="resourceTypes">Comma separated list of resource types to request (optional)</param>
        /// <param name="overrideActionTarget">An action name to override trigger of the channel.  (optional)</param>
        /// <param name="isOfflineCheckin">IsOfflineCheckin (optional)</param>
        /// <returns>ResourcesMetaDataResponseV2Model</returns>
        public ResourcesMetaDataResponseV2Model GetResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default(bool?))
        {
            ApiResponse<ResourcesMetaDataResponseV2Model> localVarResponse = GetResourcesWithHttpInfo(userUuid, deviceUuid, uemTenantUuid, resourceTypes, overrideActionTarget, isOfflineCheckin);
            return localVarResponse.Data;
        }
        /// <summary>
        /// Fetches the specific resources based on given UUID criteria. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Target organizationGroup/User UUID for resource to fetch against to</param>
        /// <param name="deviceUuid">Target DeviceUUID for resource to fetch against to</param>
        /// <param name="uemTenantUuid">UEM Group UUID to get resource from.  It is the OG UUID of the organization group of the device.</param>
        /// <param name="resourceTypes">Comma separated list of resource types to request (optional)</param>
        /// <param name="overrideActionTarget">An action name to override trigger of the channel.  (optional)</param>
        /// <param name="isOfflineCheckin">IsOfflineCheckin (optional)</param>
        /// <returns>ApiResponse of ResourcesMetaDataResponseV2Model</returns>
        public ApiResponse<ResourcesMetaDataResponseV2Model> GetResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default(bool?))
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] localVarHttpContentTypes = new string[] {
            };
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(localVarHttpContentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            string[] localVarHttpHeaderAccepts = new string[] {
            "application/json",
            "application/problem+json"
        };
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid, null));
            localVarRequestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid, null));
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
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid, null));
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Get<ResourcesMetaDataResponseV2Model>("/v2/users/{user-uuid}/devices/{device-uuid}/resources", localVarRequestOptions, this.Configuration);
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetResources", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Fetches the specific resources based on given UUID criteria. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Target organizationGroup/User UUID for resource to fetch against to</param>
        /// <param name="deviceUuid">Target DeviceUUID for resource to fetch against to</param>
        /// <param name="uemTenantUuid">UEM Group UUID to get resource from.  It is the OG UUID of the organization group of the device.</param>
        /// <param name="resourceTypes">Comma separated list of resource types to request (optional)</param>
        /// <param name="overrideActionTarget">An action name to override trigger of the channel.  (optional)</param>
        /// <param name="isOfflineCheckin">IsOfflineCheckin (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ResourcesMetaDataResponseV2Model</returns>
        public async System.Threading.Tasks.Task<ResourcesMetaDataResponseV2Model> GetResourcesAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default(bool?), System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            ApiResponse<ResourcesMetaDataResponseV2Model> localVarResponse = await GetResourcesWithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, resourceTypes, overrideActionTarget, isOfflineCheckin, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Fetches the specific resources based on given UUID criteria. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Target organizationGroup/User UUID for resource to fetch against to</param>
        /// <param name="deviceUuid">Target DeviceUUID for resource to fetch against to</param>
        /// <param name="uemTenantUuid">UEM Group UUID to get resource from.  It is the OG UUID of the organization group of the device.</param>
        /// <param name="resourceTypes">Comma separated list of resource types to request (optional)</param>
        /// <param name="overrideActionTarget">An action name to override trigger of the channel.  (optional)</param>
        /// <param name="isOfflineCheckin">IsOfflineCheckin (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (ResourcesMetaDataResponseV2Model)</returns>
        public async System.Threading.Tasks.Task<ApiResponse<ResourcesMetaDataResponseV2Model>> GetResourcesWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string resourceTypes = null, string overrideActionTarget = null, bool? isOfflineCheckin = default(bool?), System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] localVarHttpContentTypes = new string[] {
            };
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(localVarHttpContentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            string[] localVarHttpHeaderAccepts = new string[] {
            "application/json",
            "application/problem+json"
        };
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid, null));
            localVarRequestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid, null));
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
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid, null));
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.GetAsync<ResourcesMetaDataResponseV2Model>("/v2/users/{user-uuid}/devices/{device-uuid}/resources", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetResources", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Returns WaitAndRetry policy
        /// </summary>
        /// <param name="logger">The optional logger object.</param>
        /// <param name="supportRetryAfterStatus">Optional boolean flag to indicate whether the InvokeWithRetryAsync policy supports retry-after synchronously</param>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            var defaultPolicy = Policy
                .Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>(ex =>
                {
                    return !ex.CancellationToken.IsCancellationRequested;
                })
                .OrResult<HttpResponseMessage>(response =>
                {
                    return (int)response.StatusCode >= 500 || response.StatusCode == System.Net.HttpStatusCode.RequestTimeout;
                })
                .Or<Polly.Timeout.TimeoutRejectedException>()
                .WaitAndRetryAsync(
                             Backoff.DecorrelatedJitterBackoffV2(medianFirstRetryDelay: TimeSpan.FromSeconds(1.0), retryCount: 3, seed: Environment.TickCount),
                             onRetryAsync: (result, timeSpan, retryCount, context) =>
                             {
                                 logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                                    result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                                 return Task.CompletedTask;
                             });

            if (supportRetryAfterStatus)
            {
                var fallThroughPolicy = Policy
                    .HandleResult<HttpResponseMessage>(response =>
                    {
                        return response == null || response.StatusCode == (HttpStatusCode)429; //429
                    })
                    .WaitAndRetryAsync(
                             retryCount: 3,
                             sleepDurationProvider: (retryCount, response, context) =>
                             {
                                 // Try get wait duration from service first. If necessary, fallback to the default duration.
                                 TimeSpan sleepDuration = TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds);
                                 return sleepDuration;
                             },
                             onRetryAsync: (result, timeSpan, retryCount, context) =>
                             {
                                 logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                                    result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                                 return Task.CompletedTask;
                             });

                return defaultPolicy.WrapAsync(fallThroughPolicy);
            }

            return defaultPolicy;
        }

        /// <summary>
        /// Calculates the duration the client should wait for before retrying a request 
        /// based on the retry-after header in the Http response
        /// else defaults to 10 seconds.
        /// </summary>
        /// <param name="response">The Http response message from the service for a particular Http request.</param>
        /// <returns></returns>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            TimeSpan defaultDuration = TimeSpan.FromSeconds(10.0);

            RetryConditionHeaderValue retryAfter = response?.Result?.Headers?.RetryAfter;
            if (retryAfter == null)
            {
                return defaultDuration;
            }

            if (retryAfter.Date != null)
            {
                return retryAfter.Date.Value - DateTime.UtcNow;
            }
            else if (retryAfter.Delta.GetValueOrDefault(defaultDuration).TotalSeconds > 1)
            {
                return retryAfter.Delta.GetValueOrDefault(defaultDuration);
            }
            else
            {
                return defaultDuration;
            }
        }
    }
}
