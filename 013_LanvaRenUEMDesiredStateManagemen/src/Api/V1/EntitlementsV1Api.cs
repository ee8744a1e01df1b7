using System;
using System.Net;
using System.Net.Http;
using System.Net.Mime;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Retry;
using Polly.Contrib.WaitAndRetry;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class EntitlementsV1Api : IDisposable, IEntitlementsV1Api, IEntitlementsV1ApiAsync, IApiAccessor
    {
        private LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV1Api"/> class
        /// using Configuration.Default
        /// </summary>
        /// <returns></returns>
        public EntitlementsV1Api() : this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV1Api"/> class
        /// </summary>
        /// <param name="logger">An instance of ILogger</param>
        /// <param name="basePath"></param>
        /// <param name="supportRetryAfterStatus">is Retry on 429 HTTP status code is supported</param>
        /// <returns></returns>
        public EntitlementsV1Api(string basePath, ILogger<EntitlementsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(GlobalConfiguration.Instance, new Client.Configuration { BasePath = basePath });

            ApiClient = new ApiClient(this.Configuration.BasePath, logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;

            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV1Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger">An instance of ILogger</param>
        /// <param name="supportRetryAfterStatus">is Retry on 429 HTTP status code is supported</param>
        /// <returns></returns>
        public EntitlementsV1Api(Client.Configuration configuration, ILogger<EntitlementsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(GlobalConfiguration.Instance, configuration);

            ApiClient = new ApiClient(this.Configuration.BasePath, logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;

            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV1Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <param name="logger">An instance of ILogger</param>
        /// <param name="supportRetryAfterStatus">is Retry on 429 HTTP status code is supported</param>
        /// <returns></returns>
        public EntitlementsV1Api(HttpClient client, HttpClientHandler handler = null, ILogger<EntitlementsV1Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV1Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <param name="logger">An instance of ILogger</param>
        /// <param name="basePath"></param>
        /// <param name="supportRetryAfterStatus">is Retry on 429 HTTP status code is supported</param>
        /// <returns></returns>
        public EntitlementsV1Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<EntitlementsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(GlobalConfiguration.Instance, new Client.Configuration { BasePath = basePath });

            ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;

            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV1Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger">An instance of ILogger</param>
        /// <param name="supportRetryAfterStatus">is Retry on 429 HTTP status code is supported</param>
        /// <returns></returns>
        public EntitlementsV1Api(HttpClient client, Client.Configuration configuration, HttpClientHandler handler = null, ILogger<EntitlementsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(GlobalConfiguration.Instance, configuration);

            ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;

            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV1Api"/> class
        /// using a client, asynchronous client, and configuration object
        /// </summary>
        /// <param name="client">An instance of ISynchronousClient</param>
        /// <param name="asyncClient">An instance of IAsynchronousClient</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger">An instance of ILogger</param>
        /// <param name="supportRetryAfterStatus">is Retry on 429 HTTP status code is supported</param>
        /// <returns></returns>
        public EntitlementsV1Api(Client.ISynchronousClient client, Client.IAsynchronousClient asyncClient, Client.IReadableConfiguration configuration, ILogger<EntitlementsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;

            if (asyncClient is LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient retryClient) retryClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Disposes the ApiClient.
        /// </summary>
        public void Dispose()
        {
            ApiClient?.Dispose();
        }

        /// <summary>
        /// Sets the API client.
        /// </summary>
        /// <value>An instance of the ApiClient</value>
        public ApiClient ApiClient { get; set; }

        /// <summary>
        /// The client for accessing this underlying API asynchronously.
        /// </summary>
        public Client.IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// The client for accessing this underlying API synchronously.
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
        public IReadableConfiguration Configuration { get; set; }

        /// <summary>
        /// Gets or sets the ExceptionFactory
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
        /// Get channel entitlements The API returns the entitlement presence (HTTP 200) or absence (HTTP 404) response that include entitlements: Device, Device-Installation, User, User-Entitlement. Use of entitlement \"type=device-rule\", would direct the request to return the resolved channel rule for the device. Clients could use pagination to fetch a larger dataset. Use the maxResults request parameter to set the maximum number of entities to return. The default value is 50. Use the nextPageId response parameter in the first call and then use the nextPageId value as the lastPageId request parameter in the next call. Add that to the remaining entities.  Error codes: 409 Config3008_DC_INVALID_REQUEST, 409 Config3012_DC_DEVICE_CHANNEL_PROCESSING_IN_PROGRESS, 409 Config3014_MODELS_EQUAL_INCORRECT_VALUES, 412 Config3011_DC_DEVICE_CHANNEL_EXPIRED, 412 Config3013_DC_CHANNEL_MOVE_FAILED, 412 Config3018_DC_MODEL_INVALID_EXPRESSION_TYPE_ERROR, 422 Config3009_DC_INVALID_PLATFORM, 422 Config3010_DC_INVALID_CHANNEL.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Tenant UUID</param>
        /// <param name="channelUuid">Channel UUID</param>
        /// <param name="type">Comma-separated types, e.g. \&quot;device, device-installation\&quot;. This will return all available entitlements, if type parameter is not provided while invoking this API.  Else will return only the requested subset. Only device-rule entitlement will be less relevant when type is not provided. It should have been a complimentary entitlement, but the whole purpose of this API is to return resolved rule for the device. Thus device-rule is a mandate on the input and is invalid on the API input. (optional)</param>
        /// <param name="deviceStateRequestV1Model">Foundation data of the request (optional)</param>
        /// <returns>EntitlementsResponseV1Model</returns>
        public EntitlementsResponseV1Model GetChannelEntitlements(Guid channelUuid, Guid uemTenantUuid, string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model))
        {
            Client.ApiResponse<EntitlementsResponseV1Model> localVarResponse = GetChannelEntitlementsWithHttpInfo(channelUuid, uemTenantUuid, type, deviceStateRequestV1Model);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Get channel entitlements The API returns the entitlement presence (HTTP 200) or absence (HTTP 404) response that include entitlements: Device, Device-Installation, User, User-Entitlement. Use of entitlement \"type=device-rule\", would direct the request to return the resolved channel rule for the device. Clients could use pagination to fetch a larger dataset. Use the maxResults request parameter to set the maximum number of entities to return. The default value is 50. Use the nextPageId response parameter in the first call and then use the nextPageId value as the lastPageId request parameter in the next call. Add that to the remaining entities.  Error codes: 409 Config3008_DC_INVALID_REQUEST, 409 Config3012_DC_DEVICE_CHANNEL_PROCESSING_IN_PROGRESS, 409 Config3014_MODELS_EQUAL_INCORRECT_VALUES, 412 Config3011_DC_DEVICE_CHANNEL_EXPIRED, 412 Config3013_DC_CHANNEL_MOVE_FAILED, 412 Config3018_DC_MODEL_INVALID_EXPRESSION_TYPE_ERROR, 422 Config3009_DC_INVALID_PLATFORM, 422 Config3010_DC_INVALID_CHANNEL.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Tenant UUID</param>
        /// <param name="channelUuid">Channel UUID</param>
        /// <param name="type">Comma-separated types, e.g. \&quot;device, device-installation\&quot;. This will return all available entitlements, if type parameter is not provided while invoking this API.  Else will return only the requested subset. Only device-rule entitlement will be less relevant when type is not provided. It should have been a complimentary entitlement, but the whole purpose of this API is to return resolved rule for the device. Thus device-rule is a mandate on the input and is invalid on the API input. (optional)</param>
        /// <param name="deviceStateRequestV1Model">Foundation data of the request (optional)</param>
        /// <returns>ApiResponse of EntitlementsResponseV1Model</returns>
        public Client.ApiResponse<EntitlementsResponseV1Model> GetChannelEntitlementsWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model))
        {
            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();
            string[] _contentTypes = new string[] {
                "application/json-patch+json; version=1.0",
                "application/json; version=1.0",
                "text/json; version=1.0",
                "application/_*+json; version=1.0"
            };

            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };
            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("channel-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(channelUuid)); // path parameter
            if (type != null) {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "type", type));
            }
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = deviceStateRequestV1Model;

            // make the HTTP request
            Client.ApiResponse<EntitlementsResponseV1Model> localVarResponse = this.Client.Post<EntitlementsResponseV1Model>("/channels/{channel-uuid}/entitlements", localVarRequestOptions, this.Configuration);
            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("GetChannelEntitlements", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Get channel entitlements The API returns the entitlement presence (HTTP 200) or absence (HTTP 404) response that include entitlements: Device, Device-Installation, User, User-Entitlement. Use of entitlement \"type=device-rule\", would direct the request to return the resolved channel rule for the device. Clients could use pagination to fetch a larger dataset. Use the maxResults request parameter to set the maximum number of entities to return. The default value is 50. Use the nextPageId response parameter in the first call and then use the nextPageId value as the lastPageId request parameter in the next call. Add that to the remaining entities.  Error codes: 409 Config3008_DC_INVALID_REQUEST, 409 Config3012_DC_DEVICE_CHANNEL_PROCESSING_IN_PROGRESS, 409 Config3014_MODELS_EQUAL_INCORRECT_VALUES, 412 Config3011_DC_DEVICE_CHANNEL_EXPIRED, 412 Config3013_DC_CHANNEL_MOVE_FAILED, 412 Config3018_DC_MODEL_INVALID_EXPRESSION_TYPE_ERROR, 422 Config3009_DC_INVALID_PLATFORM, 422 Config3010_DC_INVALID_CHANNEL.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Tenant UUID</param>
        /// <param name="channelUuid">Channel UUID</param>
        /// <param name="type">Comma-separated types, e.g. \&quot;device, device-installation\&quot;. This will return all available entitlements, if type parameter is not provided while invoking this API.  Else will return only the requested subset. Only device-rule entitlement will be less relevant when type is not provided. It should have been a complimentary entitlement, but the whole purpose of this API is to return resolved rule for the device. Thus device-rule is a mandate on the input and is invalid on the API input. (optional)</param>
        /// <param name="deviceStateRequestV1Model">Foundation data of the request (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of EntitlementsResponseV1Model</returns>
        public async System.Threading.Tasks.Task<EntitlementsResponseV1Model> GetChannelEntitlementsAsync(Guid channelUuid, Guid uemTenantUuid, string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model), System.Threading.CancellationToken cancellationToken = default)
        {
            Client.ApiResponse<EntitlementsResponseV1Model> localVarResponse = await GetChannelEntitlementsWithHttpInfoAsync(channelUuid, uemTenantUuid, type, deviceStateRequestV1Model, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Get channel entitlements The API returns the entitlement presence (HTTP 200) or absence (HTTP 404) response that include entitlements: Device, Device-Installation, User, User-Entitlement. Use of entitlement \"type=device-rule\", would direct the request to return the resolved channel rule for the device. Clients could use pagination to fetch a larger dataset. Use the maxResults request parameter to set the maximum number of entities to return. The default value is 50. Use the nextPageId response parameter in the first call and then use the nextPageId value as the lastPageId request parameter in the next call. Add that to the remaining entities.  Error codes: 409 Config3008_DC_INVALID_REQUEST, 409 Config3012_DC_DEVICE_CHANNEL_PROCESSING_IN_PROGRESS, 409 Config3014_MODELS_EQUAL_INCORRECT_VALUES, 412 Config3011_DC_DEVICE_CHANNEL_EXPIRED, 412 Config3013_DC_CHANNEL_MOVE_FAILED, 412 Config3018_DC_MODEL_INVALID_EXPRESSION_TYPE_ERROR, 422 Config3009_DC_INVALID_PLATFORM, 422 Config3010_DC_INVALID_CHANNEL.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Tenant UUID</param>
        /// <param name="channelUuid">Channel UUID</param>
        /// <param name="type">Comma-separated types, e.g. \&quot;device, device-installation\&quot;. This will return all available entitlements, if type parameter is not provided while invoking this API.  Else will return only the requested subset. Only device-rule entitlement will be less relevant when type is not provided. It should have been a complimentary entitlement, but the whole purpose of this API is to return resolved rule for the device. Thus device-rule is a mandate on the input and is invalid on the API input. (optional)</param>
        /// <param name="deviceStateRequestV1Model">Foundation data of the request (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (EntitlementsResponseV1Model)</returns>
        public async System.Threading.Tasks.Task<Client.ApiResponse<EntitlementsResponseV1Model>> GetChannelEntitlementsWithHttpInfoAsync(Guid channelUuid, Guid uemTenantUuid, string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model), System.Threading.CancellationToken cancellationToken = default)
        {
            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();
            string[] _contentTypes = new string[] {
                "application/json-patch+json; version=1.0",
                "application/json; version=1.0",
                "text/json; version=1.0",
                "application/_*+json; version=1.0"
            };

            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };
            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("channel-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(channelUuid)); // path parameter
            if (type != null) {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "type", type));
            }
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = deviceStateRequestV1Model;

            // make the HTTP request
            Client.ApiResponse<EntitlementsResponseV1Model> localVarResponse = await this.AsynchronousClient.PostAsync<EntitlementsResponseV1Model>("/channels/{channel-uuid}/entitlements", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);
            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("GetChannelEntitlements", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Retrieve device entitlements The V2 API returns the entitlement presence (HTTP 200) or absence (HTTP 404) response that include entitlements: Device, Device-Installation, User, User-Entitlement, App_Configuration, Device-Rule. Use of entitlement \"type=device-rule\", would direct the request to return the resolved channel rule for the device. Clients could use pagination to fetch a larger dataset. Use the maxResults request parameter to set the maximum number of entities to return. The default value is 50. Use the nextPageId response parameter in the first call and then use the nextPageId value as the lastPageId request parameter in the next call. Add that to the remaining entities.  Error codes: 409 Config3000_DC_PRODUCT_PRIORITY_PROCESSING_IN_PROGRESS, 409 Config3008_DC_INVALID_REQUEST, 409 Config3014_MODELS_EQUAL_INCORRECT_VALUES, 412 Config3005_DC_NO_HIGHER_PRIORITY_PRODUCTS, 412 Config3007_DC_NO_HIGHER_PRIORITY_CHANNEL_PRODUCTS, 412 Config3011_DC_DEVICE_CHANNEL_EXPIRED, 412 Config3013_DC_CHANNEL_MOVE_FAILED, 412 Config3016_DC_DEVICE_NOT_ASSIGNED_TO_GIVEN_CHANNEL, 412 Config3018_DC_MODEL_INVALID_EXPRESSION_TYPE_ERROR, 422 Config3002_DC_PRODUCT_JSON_FORMAT_ERROR, 422 Config3003_DC_INVALID_TARGETED_RULESET, 422 Config3009_DC_INVALID_PLATFORM, 422 Config3010_DC_INVALID_CHANNEL.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Tenant UUID</param>
        /// <param name="deviceUuid">Device UUID</param>
        /// <param name="userUuid">User UUID (optional)</param>
        /// <param name="type">Comma-separated types, e.g. \&quot;device, device-installation\&quot;. This will return all available entitlements, if type parameter is not provided while invoking this API.  Else will return only the requested subset. Only device-rule entitlement will be less relevant when type is not provided. It should have been a complimentary entitlement, but the whole purpose of this API is to return resolved rule for the device. Thus device-rule is a mandate on the input and is invalid on the API input. (optional)</param>
        /// <param name="deviceStateRequestV1Model">Foundation data of the request (optional)</param>
        /// <returns>EntitlementsResponseV1Model</returns>
        public EntitlementsResponseV1Model GetEntitlements(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model))
        {
            Client.ApiResponse<EntitlementsResponseV1Model> localVarResponse = GetEntitlementsWithHttpInfo(deviceUuid, uemTenantUuid, userUuid, type, deviceStateRequestV1Model);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Retrieve device entitlements The V2 API returns the entitlement presence (HTTP 200) or absence (HTTP 404) response that include entitlements: Device, Device-Installation, User, User-Entitlement, App_Configuration, Device-Rule. Use of entitlement \"type=device-rule\", would direct the request to return the resolved channel rule for the device. Clients could use pagination to fetch a larger dataset. Use the maxResults request parameter to set the maximum number of entities to return. The default value is 50. Use the nextPageId response parameter in the first call and then use the nextPageId value as the lastPageId request parameter in the next call. Add that to the remaining entities.  Error codes: 409 Config3000_DC_PRODUCT_PRIORITY_PROCESSING_IN_PROGRESS, 409 Config3008_DC_INVALID_REQUEST, 409 Config3014_MODELS_EQUAL_INCORRECT_VALUES, 412 Config3005_DC_NO_HIGHER_PRIORITY_PRODUCTS, 412 Config3007_DC_NO_HIGHER_PRIORITY_CHANNEL_PRODUCTS, 412 Config3011_DC_DEVICE_CHANNEL_EXPIRED, 412 Config3013_DC_CHANNEL_MOVE_FAILED, 412 Config3016_DC_DEVICE_NOT_ASSIGNED_TO_GIVEN_CHANNEL, 412 Config3018_DC_MODEL_INVALID_EXPRESSION_TYPE_ERROR, 422 Config3002_DC_PRODUCT_JSON_FORMAT_ERROR, 422 Config3003_DC_INVALID_TARGETED_RULESET, 422 Config3009_DC_INVALID_PLATFORM, 422 Config3010_DC_INVALID_CHANNEL.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Tenant UUID</param>
        /// <param name="deviceUuid">Device UUID</param>
        /// <param name="userUuid">User UUID (optional)</param>
        /// <param name="type">Comma-separated types, e.g. \&quot;device, device-installation\&quot;. This will return all available entitlements, if type parameter is not provided while invoking this API.  Else will return only the requested subset. Only device-rule entitlement will be less relevant when type is not provided. It should have been a complimentary entitlement, but the whole purpose of this API is to return resolved rule for the device. Thus device-rule is a mandate on the input and is invalid on the API input. (optional)</param>
        /// <param name="deviceStateRequestV1Model">Foundation data of the request (optional)</param>
        /// <returns>ApiResponse of EntitlementsResponseV1Model</returns>
        public Client.ApiResponse<EntitlementsResponseV1Model> GetEntitlementsWithHttpInfo(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model))
        {
            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();
            string[] _contentTypes = new string[] {
                "application/json-patch+json; version=1.0",
                "application/json; version=1.0",
                "text/json; version=1.0",
                "application/_*+json; version=1.0"
            };

            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };
            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid)); // path parameter
            if (userUuid != null) {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "user-uuid", userUuid));
            }
            if (type != null) {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "type", type));
            }
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = deviceStateRequestV1Model;

            // make the HTTP request
            Client.ApiResponse<EntitlementsResponseV1Model> localVarResponse = this.Client.Post<EntitlementsResponseV1Model>("/devices/{device-uuid}/entitlements", localVarRequestOptions, this.Configuration);
            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("GetEntitlements", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Retrieve device entitlements The V2 API returns the entitlement presence (HTTP 200) or absence (HTTP 404) response that include entitlements: Device, Device-Installation, User, User-Entitlement, App_Configuration, Device-Rule. Use of entitlement \"type=device-rule\", would direct the request to return the resolved channel rule for the device. Clients could use pagination to fetch a larger dataset. Use the maxResults request parameter to set the maximum number of entities to return. The default value is 50. Use the nextPageId response parameter in the first call and then use the nextPageId value as the lastPageId request parameter in the next call. Add that to the remaining entities.  Error codes: 409 Config3000_DC_PRODUCT_PRIORITY_PROCESSING_IN_PROGRESS, 409 Config3008_DC_INVALID_REQUEST, 409 Config3014_MODELS_EQUAL_INCORRECT_VALUES, 412 Config3005_DC_NO_HIGHER_PRIORITY_PRODUCTS, 412 Config3007_DC_NO_HIGHER_PRIORITY_CHANNEL_PRODUCTS, 412 Config3011_DC_DEVICE_CHANNEL_EXPIRED, 412 Config3013_DC_CHANNEL_MOVE_FAILED, 412 Config3016_DC_DEVICE_NOT_ASSIGNED_TO_GIVEN_CHANNEL, 412 Config3018_DC_MODEL_INVALID_EXPRESSION_TYPE_ERROR, 422 Config3002_DC_PRODUCT_JSON_FORMAT_ERROR, 422 Config3003_DC_INVALID_TARGETED_RULESET, 422 Config3009_DC_INVALID_PLATFORM, 422 Config3010_DC_INVALID_CHANNEL.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Tenant UUID</param>
        /// <param name="deviceUuid">Device UUID</param>
        /// <param name="userUuid">User UUID (optional)</param>
        /// <param name="type">Comma-separated types, e.g. \&quot;device, device-installation\&quot;. This will return all available entitlements, if type parameter is not provided while invoking this API.  Else will return only the requested subset. Only device-rule entitlement will be less relevant when type is not provided. It should have been a complimentary entitlement, but the whole purpose of this API is to return resolved rule for the device. Thus device-rule is a mandate on the input and is invalid on the API input. (optional)</param>
        /// <param name="deviceStateRequestV1Model">Foundation data of the request (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of EntitlementsResponseV1Model</returns>
        public async System.Threading.Tasks.Task<EntitlementsResponseV1Model> GetEntitlementsAsync(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model), System.Threading.CancellationToken cancellationToken = default)
        {
            Client.ApiResponse<EntitlementsResponseV1Model> localVarResponse = await GetEntitlementsWithHttpInfoAsync(deviceUuid, uemTenantUuid, userUuid, type, deviceStateRequestV1Model, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Retrieve device entitlements The V2 API returns the entitlement presence (HTTP 200) or absence (HTTP 404) response that include entitlements: Device, Device-Installation, User, User-Entitlement, App_Configuration, Device-Rule. Use of entitlement \"type=device-rule\", would direct the request to return the resolved channel rule for the device. Clients could use pagination to fetch a larger dataset. Use the maxResults request parameter to set the maximum number of entities to return. The default value is 50. Use the nextPageId response parameter in the first call and then use the nextPageId value as the lastPageId request parameter in the next call. Add that to the remaining entities.  Error codes: 409 Config3000_DC_PRODUCT_PRIORITY_PROCESSING_IN_PROGRESS, 409 Config3008_DC_INVALID_REQUEST, 409 Config3014_MODELS_EQUAL_INCORRECT_VALUES, 412 Config3005_DC_NO_HIGHER_PRIORITY_PRODUCTS, 412 Config3007_DC_NO_HIGHER_PRIORITY_CHANNEL_PRODUCTS, 412 Config3011_DC_DEVICE_CHANNEL_EXPIRED, 412 Config3013_DC_CHANNEL_MOVE_FAILED, 412 Config3016_DC_DEVICE_NOT_ASSIGNED_TO_GIVEN_CHANNEL, 412 Config3018_DC_MODEL_INVALID_EXPRESSION_TYPE_ERROR, 422 Config3002_DC_PRODUCT_JSON_FORMAT_ERROR, 422 Config3003_DC_INVALID_TARGETED_RULESET, 422 Config3009_DC_INVALID_PLATFORM, 422 Config3010_DC_INVALID_CHANNEL.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Tenant UUID</param>
        /// <param name="deviceUuid">Device UUID</param>
        /// <param name="userUuid">User UUID (optional)</param>
        /// <param name="type">Comma-separated types, e.g. \&quot;device, device-installation\&quot;. This will return all available entitlements, if type parameter is not provided while invoking this API.  Else will return only the requested subset. Only device-rule entitlement will be less relevant when type is not provided. It should have been a complimentary entitlement, but the whole purpose of this API is to return resolved rule for the device. Thus device-rule is a mandate on the input and is invalid on the API input. (optional)</param>
        /// <param name="deviceStateRequestV1Model">Foundation data of the request (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (EntitlementsResponseV1Model)</returns>
        public async System.Threading.Tasks.Task<Client.ApiResponse<EntitlementsResponseV1Model>> GetEntitlementsWithHttpInfoAsync(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default(Guid?), string type = default(string), DeviceStateRequestV1Model deviceStateRequestV1Model = default(DeviceStateRequestV1Model), System.Threading.CancellationToken cancellationToken = default)
        {
            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();
            string[] _contentTypes = new string[] {
                "application/json-patch+json; version=1.0",
                "application/json; version=1.0",
                "text/json; version=1.0",
                "application/_*+json; version=1.0"
            };

            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };
            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid)); // path parameter
            if (userUuid != null) {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "user-uuid", userUuid));
            }
            if (type != null) {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "type", type));
            }
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = deviceStateRequestV1Model;

            // make the HTTP request
            Client.ApiResponse<EntitlementsResponseV1Model> localVarResponse = await this.AsynchronousClient.PostAsync<EntitlementsResponseV1Model>("/devices/{device-uuid}/entitlements", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);
            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("GetEntitlements", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        // Builds the async retry policy used by the constructors
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(Microsoft.Extensions.Logging.ILogger logger, bool supportRetryAfterStatus = false)
        {
            var policy = Policy
                .Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .OrResult<HttpResponseMessage>(response => (int) response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<Polly.Timeout.TimeoutRejectedException>()
                .WaitAndRetryAsync(
                    Backoff.DecorrelatedJitterBackoffV2(
                        medianFirstRetryDelay: TimeSpan.FromSeconds(1), retryCount: 3, seed: Environment.TickCount),
                    (result, timeSpan, retryCount, context) =>
                    {
                        logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                        return Task.CompletedTask;
                    });
            if (supportRetryAfterStatus)
            {
                return policy.WrapAsync(Policy
                        .HandleResult<HttpResponseMessage>(response => response is null || (int) response.StatusCode == 429)
                        .WaitAndRetryAsync(
                            retryCount: 3,
                            sleepDurationProvider: (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                            onRetryAsync: (result, timeSpan, retryCount, context) =>
                            {
                                logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                                return Task.CompletedTask;
                            }));
            }
            return policy;
        }

        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            TimeSpan ret = TimeSpan.FromSeconds(10); //set 10 seconds as default delay
            var retryAfter = response?.Result?.Headers?.RetryAfter;
            if (retryAfter == null) return ret;
            if (retryAfter.Date != null) return retryAfter.Date.Value - DateTime.UtcNow;
            var timeSpan = retryAfter.Delta ?? ret;
            if (timeSpan.TotalSeconds > 1.0) ret = timeSpan;
            return ret;
        }
    }
}
