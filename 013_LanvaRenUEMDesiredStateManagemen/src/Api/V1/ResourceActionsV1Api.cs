using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Retry;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints V1
    /// </summary>
    public class ResourceActionsV1Api : IDisposable, IResourceActionsV1Api, IResourceActionsV1ApiAsync, IApiAccessor
    {
        private LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceActionsV1Api"/> class
        /// using Configuration.Default
        /// </summary>
        /// <returns></returns>
        public ResourceActionsV1Api() : this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceActionsV1Api"/> class
        /// using Configuration.Default
        /// </summary>
        /// <param name="basePath">The base path</param>
        /// <param name="supportRetryAfterStatus">Indicates if the policy should support "Retry-After" status code in the response</param>
        /// <returns></returns>
        public ResourceActionsV1Api(String basePath, ILogger<ResourceActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );
            this.ApiClient = new Client.ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceActionsV1Api"/> class
        /// </summary>
        /// <param name="supportRetryAfterStatus">Indicates if HttpRetryPolicy should support "Retry-After" status code in the response</param>
        /// <returns></returns>
        public ResourceActionsV1Api(Client.Configuration configuration, ILogger<ResourceActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );

            this.ApiClient = new Client.ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceActionsV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="handler">HTTP client handler.</param>
        /// <param name="supportRetryAfterStatus">Indicates if HttpRetryPolicy should support "Retry-After" status code in the response</param>
        public ResourceActionsV1Api(HttpClient client, HttpClientHandler handler = null, ILogger<ResourceActionsV1Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceActionsV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="basePath">The base path.</param>
        /// <param name="handler">HTTP client handler.</param>
        /// <param name="supportRetryAfterStatus">Indicates if HttpRetryPolicy should support "Retry-After" status code in the response</param>
        public ResourceActionsV1Api(HttpClient client, String basePath, HttpClientHandler handler = null, ILogger<ResourceActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null)
                throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );

            this.ApiClient = new Client.ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceActionsV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="handler">HTTP client handler.</param>
        /// <param name="supportRetryAfterStatus">Indicates if HttpRetryPolicy should support "Retry-After" status code in the response</param>
        public ResourceActionsV1Api(HttpClient client, Client.Configuration configuration, HttpClientHandler handler = null, ILogger<ResourceActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            if (client == null)
                throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );

            this.ApiClient = new Client.ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceActionsV1Api"/> class
        /// using a Configuration object, client and default configuration instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        public ResourceActionsV1Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<ResourceActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null)
                throw new ArgumentNullException("client");

            if (asyncClient == null)
                throw new ArgumentNullException("asyncClient");

            if (configuration == null)
                throw new ArgumentNullException("configuration");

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
        /// 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="deleteOnetimeOverrides"> (optional, default to true)</param>
        /// <param name="resourceActionDeleteRequestV1Model"> (optional)</param>
        /// <returns></returns>
        public void DeleteDeviceActionsForResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, bool? deleteOnetimeOverrides = null, List<ResourceActionDeleteRequestV1Model> resourceActionDeleteRequestV1Model = null)
        {
            DeleteDeviceActionsForResourcesWithHttpInfo(userUuid, deviceUuid, uemTenantUuid, deleteOnetimeOverrides, resourceActionDeleteRequestV1Model);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="deleteOnetimeOverrides"> (optional, default to true)</param>
        /// <param name="resourceActionDeleteRequestV1Model"> (optional)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<Object> DeleteDeviceActionsForResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, bool? deleteOnetimeOverrides = null, List<ResourceActionDeleteRequestV1Model> resourceActionDeleteRequestV1Model = null)
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            string[] _contentTypes = new String[] {
                        "application/json-patch+json; version=1.0",
                        "application/json; version=1.0",
                        "text/json; version=1.0",
                        "application/_*+json; version=1.0"
                    };
            string[] _accepts = new String[] {
                        "application/problem+json"
                    };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(userUuid)); // path parameter
            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid)); // path parameter
            if (deleteOnetimeOverrides != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "delete-onetime-overrides", deleteOnetimeOverrides));
            }

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            localVarRequestOptions.Data = resourceActionDeleteRequestV1Model;

            // make the HTTP request
            var localVarResponse = this.Client.Post<Object>("/users/{user-uuid}/devices/{device-uuid}/resources/delete-actions", localVarRequestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("DeleteDeviceActionsForResources", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="deleteOnetimeOverrides"> (optional, default to true)</param>
        /// <param name="resourceActionDeleteRequestV1Model"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task DeleteDeviceActionsForResourcesAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, bool? deleteOnetimeOverrides = null, List<ResourceActionDeleteRequestV1Model> resourceActionDeleteRequestV1Model = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            await DeleteDeviceActionsForResourcesWithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, deleteOnetimeOverrides, resourceActionDeleteRequestV1Model, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="deleteOnetimeOverrides"> (optional, default to true)</param>
        /// <param name="resourceActionDeleteRequestV1Model"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> DeleteDeviceActionsForResourcesWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, bool? deleteOnetimeOverrides = null, List<ResourceActionDeleteRequestV1Model> resourceActionDeleteRequestV1Model = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            string[] _contentTypes = new String[] {
                        "application/json-patch+json; version=1.0",
                        "application/json; version=1.0",
                        "text/json; version=1.0",
                        "application/_*+json; version=1.0"
                    };
            string[] _accepts = new String[] {
                        "application/problem+json"
                    };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(userUuid)); // path parameter
            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid)); // path parameter
            if (deleteOnetimeOverrides != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "delete-onetime-overrides", deleteOnetimeOverrides));
            }

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            localVarRequestOptions.Data = resourceActionDeleteRequestV1Model;

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.PostAsync<Object>("/users/{user-uuid}/devices/{device-uuid}/resources/delete-actions", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("DeleteDeviceActionsForResources", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="status"></param>
        /// <param name="target"> (optional)</param>
        /// <returns>DeviceResourcesActionResponseV1Model</returns>
        public DeviceResourcesActionResponseV1Model GetDeviceActionsForResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string status = null, string target = null)
        {
            ApiResponse<DeviceResourcesActionResponseV1Model> localVarResponse = GetDeviceActionsForResourcesWithHttpInfo(userUuid, deviceUuid, uemTenantUuid, status, target);
            return localVarResponse.Data;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="status"></param>
        /// <param name="target"> (optional)</param>
        /// <returns>ApiResponse of DeviceResourcesActionResponseV1Model</returns>
        public ApiResponse<DeviceResourcesActionResponseV1Model> GetDeviceActionsForResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string status = null, string target = null)
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            string[] _contentTypes = new String[] {
                    };
            string[] _accepts = new String[] {
                        "application/json",
                        "application/problem+json"
                    };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(userUuid)); // path parameter
            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid)); // path parameter
            if (status != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "status", status));
            }
            if (target != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "target", target));
            }

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            // make the HTTP request
            var localVarResponse = this.Client.Get<DeviceResourcesActionResponseV1Model>("/users/{user-uuid}/devices/{device-uuid}/resources/actions", localVarRequestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetDeviceActionsForResources", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="status"></param>
        /// <param name="target"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of DeviceResourcesActionResponseV1Model</returns>
        public async System.Threading.Tasks.Task<DeviceResourcesActionResponseV1Model> GetDeviceActionsForResourcesAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string status = null, string target = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<DeviceResourcesActionResponseV1Model> localVarResponse = await GetDeviceActionsForResourcesWithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, status, target, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="status"></param>
        /// <param name="target"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (DeviceResourcesActionResponseV1Model)</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<DeviceResourcesActionResponseV1Model>> GetDeviceActionsForResourcesWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string status = null, string target = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            string[] _contentTypes = new String[] {
                    };
            string[] _accepts = new String[] {
                        "application/json",
                        "application/problem+json"
                    };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(userUuid)); // path parameter
            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid)); // path parameter
            if (status != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "status", status));
            }
            if (target != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "target", target));
            }

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.GetAsync<DeviceResourcesActionResponseV1Model>("/users/{user-uuid}/devices/{device-uuid}/resources/actions", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetDeviceActionsForResources", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="resourceActionStatusRequestV1Model"> (optional)</param>
        /// <returns></returns>
        public void PostActionsStatus(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceActionStatusRequestV1Model resourceActionStatusRequestV1Model = null)
        {
            PostActionsStatusWithHttpInfo(userUuid, deviceUuid, uemTenantUuid, resourceActionStatusRequestV1Model);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="resourceActionStatusRequestV1Model"> (optional)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<Object> PostActionsStatusWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceActionStatusRequestV1Model resourceActionStatusRequestV1Model = null)
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            string[] _contentTypes = new String[] {
                        "application/json-patch+json; version=1.0",
                        "application/json; version=1.0",
                        "text/json; version=1.0",
                        "application/_*+json; version=1.0"
                    };
            string[] _accepts = new String[] {
                        "application/json",
                        "application/problem+json"
                    };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(userUuid)); // path parameter
            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid)); // path parameter
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            localVarRequestOptions.Data = resourceActionStatusRequestV1Model;

            // make the HTTP request
            var localVarResponse = this.Client.Post<Object>("/users/{user-uuid}/devices/{device-uuid}/resources/actions-status", localVarRequestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("PostActionsStatus", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="resourceActionStatusRequestV1Model"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task PostActionsStatusAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceActionStatusRequestV1Model resourceActionStatusRequestV1Model = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            await PostActionsStatusWithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, resourceActionStatusRequestV1Model, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid"></param>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="resourceActionStatusRequestV1Model"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> PostActionsStatusWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceActionStatusRequestV1Model resourceActionStatusRequestV1Model = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            string[] _contentTypes = new String[] {
                        "application/json-patch+json; version=1.0",
                        "application/json; version=1.0",
                        "text/json; version=1.0",
                        "application/_*+json; version=1.0"
                    };
            string[] _accepts = new String[] {
                        "application/json",
                        "application/problem+json"
                    };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(userUuid)); // path parameter
            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid)); // path parameter
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter

            localVarRequestOptions.Data = resourceActionStatusRequestV1Model;

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.PostAsync<Object>("/users/{user-uuid}/devices/{device-uuid}/resources/actions-status", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("PostActionsStatus", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            var httpRetryPolicy = Policy.Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested) // Sometime HttpClient throw TimeoutException  but it get wrapped under TaskCanceledException so it is thrown    
                .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500 || response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
                .Or<Polly.Timeout.TimeoutRejectedException>() // Thrown by Polly when `await` task delay is completed.
                .WaitAndRetryAsync(Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), retryCount: 3, seed: Environment.TickCount), (result, timeSpan, retryCount, context) =>
                {
                    logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);

                    return Task.CompletedTask;
                });

            if (supportRetryAfterStatus)
            {
                var retryAfterPolicy = Policy.HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                    .WaitAndRetryAsync(
                    retryCount: 3,
                    sleepDurationProvider: (int retryCount, DelegateResult<HttpResponseMessage> response, Context context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                    onRetryAsync: (result, timeSpan, retryCount, context) =>
                    {
                        logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);

                        return Task.CompletedTask;
                    });

                return httpRetryPolicy.WrapAsync(retryAfterPolicy);
            }
            return httpRetryPolicy;
        }

        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            var minDuration = TimeSpan.FromSeconds(10);
            var rateLimitHeader = response?.Result?.Headers?.RetryAfter;
            if (rateLimitHeader is null) return minDuration;

            // return only if safe, otherwise backoff policy will kick in 
            if (rateLimitHeader.Date.HasValue) return rateLimitHeader.Date.GetValueOrDefault() - DateTime.UtcNow;
            if (rateLimitHeader.Delta.GetValueOrDefault(minDuration).TotalSeconds > 1)
            {
                return rateLimitHeader.Delta.GetValueOrDefault(minDuration);
            }
            return minDuration;
        }
    }
}
