using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Linq;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Timeout;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class OverridesV1Api : IDisposable, IOverridesV1Api, IOverridesV1ApiAsync, IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesV1Api"/> class
        /// using Configuration.Default
        /// </summary>
        /// <returns></returns>
        public OverridesV1Api() : this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesV1Api"/> class
        /// with default configuration and base path (https://example.com).
        /// </summary>
        /// <param name="basePath">The target service's base path in URL format.</param>
        public OverridesV1Api(string basePath, ILogger<OverridesV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Configuration { BasePath = basePath }
            );
            this.ApiClient = new ApiClient(
                this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }        
        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesV1Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        public OverridesV1Api(Configuration configuration, ILogger<OverridesV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null)
                throw new ArgumentNullException("configuration");
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new ApiClient(
                this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <returns></returns>
        public OverridesV1Api(HttpClient client, HttpClientHandler handler = null, ILogger<OverridesV1Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <param name="basePath">The target service's base path in URL format.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <returns></returns>
        public OverridesV1Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<OverridesV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Configuration { BasePath = basePath }
            );
            this.ApiClient = new ApiClient(
                client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <returns></returns>
        public OverridesV1Api(HttpClient client, Configuration configuration, HttpClientHandler handler = null, ILogger<OverridesV1Api> logger = null,  bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new ApiClient(
                client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">An instance of ISynchronousClient</param>
        /// <param name="asyncClient">An instance of IAsynchronousClient</param>
        /// <param name="configuration">An instance of IReadableConfiguration</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <returns></returns>
        public OverridesV1Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<OverridesV1Api> logger = null,  bool supportRetryAfterStatus = false)
        {
            if(client == null) throw new ArgumentNullException("client");
            if(asyncClient == null) throw new ArgumentNullException("asyncClient");
            if(configuration == null) throw new ArgumentNullException("configuration");

            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (asyncClient is ApiClient apiClient)
                apiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }
        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            ApiClient?.Dispose();
        }
        /// <summary>
        /// Gets the API client.
        /// </summary>
        /// <value>An instance of the ApiClient</value>
        public ApiClient ApiClient {get; set;}

        /// <summary>
        /// Gets the Asynchronous API client.
        /// </summary>
        /// <value>An instance of the IAsynchronousClient</value>
        public IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// Gets the Synchronous API client.
        /// </summary>
        /// <value>An instance of the ISynchronousClient</value>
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
        public IReadableConfiguration Configuration {get; set;}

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
        /// Delete Overrides based on matching the Scope, Target and Settings
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">This is the UUID of the end user’s UEM tenant.</param>
        /// <param name="deleteMatchingOverridesRequestV1Model">Request model to find and delete matching overrides (optional)</param>
        /// <returns></returns>
        public void DeleteMatchingOverrides(Guid uemTenantUuid, DeleteMatchingOverridesRequestV1Model deleteMatchingOverridesRequestV1Model = default(DeleteMatchingOverridesRequestV1Model))
        {
            DeleteMatchingOverridesWithHttpInfo(uemTenantUuid, deleteMatchingOverridesRequestV1Model);
        }

        /// <summary>
        /// Delete Overrides based on matching the Scope, Target and Settings
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">This is the UUID of the end user’s UEM tenant.</param>
        /// <param name="deleteMatchingOverridesRequestV1Model">Request model to find and delete matching overrides (optional)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<object> DeleteMatchingOverridesWithHttpInfo(Guid uemTenantUuid, DeleteMatchingOverridesRequestV1Model deleteMatchingOverridesRequestV1Model = default(DeleteMatchingOverridesRequestV1Model))
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] localVarHttpHeaderAccepts = new string[] {
                "application/json",
                "application/problem+json"
            };
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // to determine the Content-Type header
            string[] localVarHttpContentTypes = new string[] {
                "application/json-patch+json; version=1.0",
                "application/json; version=1.0",
                "text/json; version=1.0",
                "application/_*+json; version=1.0"
            };
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(localVarHttpContentTypes);
            if (localVarHttpContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid, null));
            localVarRequestOptions.Data = deleteMatchingOverridesRequestV1Model;

            // make the HTTP request
            var localVarResponse = this.Client.Post<object>("/overrides/delete", localVarRequestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("DeleteMatchingOverrides", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Delete Overrides based on matching the Scope, Target and Settings
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">This is the UUID of the end user’s UEM tenant.</param>
        /// <param name="deleteMatchingOverridesRequestV1Model">Request model to find and delete matching overrides (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task DeleteMatchingOverridesAsync(Guid uemTenantUuid, DeleteMatchingOverridesRequestV1Model deleteMatchingOverridesRequestV1Model = default(DeleteMatchingOverridesRequestV1Model), CancellationToken cancellationToken = default(CancellationToken))
        {
            await DeleteMatchingOverridesWithHttpInfoAsync(uemTenantUuid, deleteMatchingOverridesRequestV1Model, cancellationToken).ConfigureAwait(false);

        }

        /// <summary>
        /// Delete Overrides based on matching the Scope, Target and Settings
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">This is the UUID of the end user’s UEM tenant.</param>
        /// <param name="deleteMatchingOverridesRequestV1Model">Request model to find and delete matching overrides (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<ApiResponse<object>> DeleteMatchingOverridesWithHttpInfoAsync(Guid uemTenantUuid, DeleteMatchingOverridesRequestV1Model deleteMatchingOverridesRequestV1Model = default(DeleteMatchingOverridesRequestV1Model), CancellationToken cancellationToken = default(CancellationToken))
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] localVarHttpHeaderAccepts = new string[] {
                "application/json",
                "application/problem+json"
            };
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // to determine the Content-Type header
            string[] localVarHttpContentTypes = new string[] {
                "application/json-patch+json; version=1.0",
                "application/json; version=1.0",
                "text/json; version=1.0",
                "application/_*+json; version=1.0"
            };
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(localVarHttpContentTypes);
            if (localVarHttpContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid, null));
            localVarRequestOptions.Data = deleteMatchingOverridesRequestV1Model;

            // make the HTTP request
            ApiResponse<object> localVarResponse = await this.AsynchronousClient.PostAsync<object>("/overrides/delete", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("DeleteMatchingOverrides", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Delete One or More Overrides by ID
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">This is the UUID of the end user’s UEM tenant.</param>
        /// <param name="deleteOverridesRequestV1Model">List of Delete Overrides Request Models (optional)</param>
        /// <returns></returns>
        public void DeleteOverrides(Guid uemTenantUuid, List<DeleteOverridesRequestV1Model> deleteOverridesRequestV1Model = default(List<DeleteOverridesRequestV1Model>))
        {
            DeleteOverridesWithHttpInfo(uemTenantUuid, deleteOverridesRequestV1Model);
        }

        /// <summary>
        /// Delete One or More Overrides by ID
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">This is the UUID of the end user’s UEM tenant.</param>
        /// <param name="deleteOverridesRequestV1Model">List of Delete Overrides Request Models (optional)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<object> DeleteOverridesWithHttpInfo(Guid uemTenantUuid, List<DeleteOverridesRequestV1Model> deleteOverridesRequestV1Model = default(List<DeleteOverridesRequestV1Model>))
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] localVarHttpHeaderAccepts = new string[] {
                "application/problem+json"
            };
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // to determine the Content-Type header
            string[] localVarHttpContentTypes = new string[] {
                "application/json-patch+json; version=1.0",
                "application/json; version=1.0",
                "text/json; version=1.0",
                "application/_*+json; version=1.0"
            };
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(localVarHttpContentTypes);
            if (localVarHttpContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid, null));
            localVarRequestOptions.Data = deleteOverridesRequestV1Model;

            // make the HTTP request
            var localVarResponse = this.Client.Post<object>("/overrides/bulk-delete", localVarRequestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("DeleteOverrides", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Delete One or More Overrides by ID
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">This is the UUID of the end user’s UEM tenant.</param>
        /// <param name="deleteOverridesRequestV1Model">List of Delete Overrides Request Models (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task DeleteOverridesAsync(Guid uemTenantUuid, List<DeleteOverridesRequestV1Model> deleteOverridesRequestV1Model = default(List<DeleteOverridesRequestV1Model>), CancellationToken cancellationToken = default(CancellationToken))
        {
            await DeleteOverridesWithHttpInfoAsync(uemTenantUuid, deleteOverridesRequestV1Model, cancellationToken).ConfigureAwait(false);

        }

        /// <summary>
        /// Delete One or More Overrides by ID
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">This is the UUID of the end user’s UEM tenant.</param>
        /// <param name="deleteOverridesRequestV1Model">List of Delete Overrides Request Models (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<ApiResponse<object>> DeleteOverridesWithHttpInfoAsync(Guid uemTenantUuid, List<DeleteOverridesRequestV1Model> deleteOverridesRequestV1Model = default(List<DeleteOverridesRequestV1Model>), CancellationToken cancellationToken = default(CancellationToken))
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] localVarHttpHeaderAccepts = new string[] {
                "application/problem+json"
            };
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // to determine the Content-Type header
            string[] localVarHttpContentTypes = new string[] {
                "application/json-patch+json; version=1.0",
                "application/json; version=1.0",
                "text/json; version=1.0",
                "application/_*+json; version=1.0"
            };
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(localVarHttpContentTypes);
            if (localVarHttpContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid, null));
            localVarRequestOptions.Data = deleteOverridesRequestV1Model;

            // make the HTTP request
            ApiResponse<object> localVarResponse = await this.AsynchronousClient.PostAsync<object>("/overrides/bulk-delete", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("DeleteOverrides", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Override the desired state resources for tuples of (Users, Devices) or groups of devices
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User UUID</param>
        /// <param name="deviceUuid">Device UUID</param>
        /// <param name="uemTenantUuid">This is the UUID of the end user’s UEM tenant.</param>
        /// <param name="resourceOverridesV1Request">Resource Overrides Request Model (optional)</param>
        /// <returns></returns>
        public void OverrideResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV1Request resourceOverridesV1Request = default(ResourceOverridesV1Request))
        {
            OverrideResourcesWithHttpInfo(userUuid, deviceUuid, uemTenantUuid, resourceOverridesV1Request);
        }

        /// <summary>
        /// Override the desired state resources for tuples of (Users, Devices) or groups of devices
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User UUID</param>
        /// <param name="deviceUuid">Device UUID</param>
        /// <param name="uemTenantUuid">This is the UUID of the end user’s UEM tenant.</param>
        /// <param name="resourceOverridesV1Request">Resource Overrides Request Model (optional)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<object> OverrideResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV1Request resourceOverridesV1Request = default(ResourceOverridesV1Request))
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] localVarHttpHeaderAccepts = new string[] {
                "application/json",
                "application/problem+json"
            };
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // to determine the Content-Type header
            string[] localVarHttpContentTypes = new string[] {
                "application/json"
            };
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(localVarHttpContentTypes);
            if (localVarHttpContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            localVarRequestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid, null)); 
            localVarRequestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid, null)); 
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid, null));
            localVarRequestOptions.Data = resourceOverridesV1Request;

            // make the HTTP request
            var localVarResponse = this.Client.Post<object>("/users/{user-uuid}/devices/{device-uuid}/resources/overrides", localVarRequestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("OverrideResources", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Override the desired state resources for tuples of (Users, Devices) or groups of devices
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User UUID</param>
        /// <param name="deviceUuid">Device UUID</param>
        /// <param name="uemTenantUuid">This is the UUID of the end user’s UEM tenant.</param>
        /// <param name="resourceOverridesV1Request">Resource Overrides Request Model (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task OverrideResourcesAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV1Request resourceOverridesV1Request = default(ResourceOverridesV1Request), CancellationToken cancellationToken = default(CancellationToken))
        {
            await OverrideResourcesWithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, resourceOverridesV1Request, cancellationToken).ConfigureAwait(false);

        }

        /// <summary>
        /// Override the desired state resources for tuples of (Users, Devices) or groups of devices
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User UUID</param>
        /// <param name="deviceUuid">Device UUID</param>
        /// <param name="uemTenantUuid">This is the UUID of the end user’s UEM tenant.</param>
        /// <param name="resourceOverridesV1Request">Resource Overrides Request Model (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<ApiResponse<object>> OverrideResourcesWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV1Request resourceOverridesV1Request = default(ResourceOverridesV1Request), CancellationToken cancellationToken = default(CancellationToken))
        {
            RequestOptions localVarRequestOptions = new RequestOptions();

            string[] localVarHttpHeaderAccepts = new string[] {
                "application/json",
                "application/problem+json"
            };
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // to determine the Content-Type header
            string[] localVarHttpContentTypes = new string[] {
                "application/json"
            };
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(localVarHttpContentTypes);
            if (localVarHttpContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            localVarRequestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid, null)); 
            localVarRequestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid, null)); 
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid, null));
            localVarRequestOptions.Data = resourceOverridesV1Request;

            // make the HTTP request
            ApiResponse<object> localVarResponse = await this.AsynchronousClient.PostAsync<object>("/users/{user-uuid}/devices/{device-uuid}/resources/overrides", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("OverrideResources", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Get Default Retry policy
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">Support Retry-Aftert HTTP Response Header - Error code 429</param>
        /// <returns></returns>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            var defaultPolicy = Policy.Handle<HttpRequestException>()
            .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
            .OrResult<HttpResponseMessage>(response => ((int)response.StatusCode >= (int) HttpStatusCode.InternalServerError) || response.StatusCode == HttpStatusCode.RequestTimeout)
            .Or<TimeoutRejectedException>()
            .WaitAndRetryAsync(
                            Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), 3, seed: Environment.TickCount, fastFirst: false),
                            (result, timeSpan, retryCount, context) =>
                            {
                                logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}",  result.Result?.StatusCode,  timeSpan.Seconds, retryCount);
                                return Task.CompletedTask;
                            });

            // Retry-On-TooManyRequest Policy - Rerty When HTTP 429 Response Code with Retry-After paramk
            if (supportRetryAfterStatus) {
                var tooManyRequestPolicy = Policy
                    .HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                    .WaitAndRetryAsync(
                        3,
                        (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                        (result, timeSpan, retryCount, context) =>
                        {
                            logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}",  result.Result?.StatusCode,  timeSpan.Seconds, retryCount);
                            return Task.CompletedTask;
                        });
                    
                return defaultPolicy.WrapAsync(tooManyRequestPolicy); 
            } 
          
            return defaultPolicy;
        }

        /// <summary>
        /// Retrieves the timespan from Retry-After Http Response Header as TimeSpan
        /// </summary>
        /// <param name="response">Http Request Delegated Result</param>
        /// <returns>Retry-After Timespan, returns 10 seconds default retry-after timespan</returns>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response) {     
            var defaultDelay = TimeSpan.FromSeconds(10);// Default delay if Retry-After header is not present    
            var delay = response?.Result?.Headers?.RetryAfter ?? null;   
            if (delay == null) {
                return defaultDelay;    
            }
            if (delay.Date != null)
                return delay.Date.Value - DateTimeOffset.UtcNow;
                             
            if (delay.Delta != null && delay.Delta.GetValueOrDefault(defaultDelay).TotalSeconds > 1) {
                return delay.Delta.GetValueOrDefault(defaultDelay);
            }
            return defaultDelay;         
        }
    }
}
