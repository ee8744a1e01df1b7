using System;
using System.Net.Http;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;
using Polly;
using Environment = System.Environment;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class OverridesV2Api : IDisposable, IOverridesV2Api, IOverridesV2ApiAsync, IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesV2Api"/> class
        /// using Configuration object
        /// </summary>
        public OverridesV2Api() : this((string)null, null, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesV2Api"/> class
        /// </summary>
        public OverridesV2Api(string basePath, ILogger<OverridesV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );
            ApiClient = new ApiClient(Configuration.BasePath, logger);
            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesV2Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        public OverridesV2Api(Client.Configuration configuration, ILogger<OverridesV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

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
        /// Initializes a new instance of the <see cref="OverridesV2Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <param name="logger">An instance of ILogger<OverridesV2Api></param>
        public OverridesV2Api(HttpClient client, HttpClientHandler handler = null, ILogger<OverridesV2Api> logger = null, bool supportRetryAfterStatus = false) :
            this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesV2Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <param name="logger">An instance of ILogger<OverridesV2Api></param>
        public OverridesV2Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<OverridesV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );
            ApiClient = new ApiClient(client, Configuration.BasePath, handler, logger);
            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverridesV2Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="handler">An optional instance of HttpClientHandler that is used by HttpClient</param>
        /// <param name="logger">An instance of ILogger<OverridesV2Api></param>
        public OverridesV2Api(HttpClient client, Client.Configuration configuration, HttpClientHandler handler = null, ILogger<OverridesV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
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
        /// Initializes a new instance of the <see cref="OverridesV2Api"/> class
        /// using a Configuration object
        /// </summary>
        /// <param name="client">An instance of ISynchronousClient</param>
        public OverridesV2Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<OverridesV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (ApiClient != null)
                ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Dispose Api client
        /// </summary>
        public void Dispose()
        {
            ApiClient?.Dispose();
        }

        /// <summary>
        /// Gets or sets the ApiClient
        /// </summary>
        /// <value>An instance of the ApiClient</value>
        public ApiClient ApiClient { get; set; }

        /// <summary>
        /// Gets or sets the AsynchronousClient 
        /// </summary>
        /// <value>An instance of the IAsynchronousClient</value>
        public IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// Gets or sets the ISynchronousClient 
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
        /// Delete resource overrides in bulk. For every resource provides the list of users/devices targets.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        public void BulkDeleteResourceOverrides(Guid uemTenantUuid, BulkDeleteResourceOverridesRequestV2Model bulkDeleteResourceOverridesRequestV2Model)
        {
            BulkDeleteResourceOverridesWithHttpInfo(uemTenantUuid, bulkDeleteResourceOverridesRequestV2Model);
        }

        /// <summary>
        /// Delete resource overrides in bulk. For every resource provides the list of users/devices targets. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<object> BulkDeleteResourceOverridesWithHttpInfo(Guid uemTenantUuid, BulkDeleteResourceOverridesRequestV2Model bulkDeleteResourceOverridesRequestV2Model)
        {
            // verify the required parameter 'bulkDeleteResourceOverridesRequestV2Model' is set
            if (bulkDeleteResourceOverridesRequestV2Model == null)
                throw new ApiException(400, "Missing required parameter 'bulkDeleteResourceOverridesRequestV2Model' when calling OverridesV2Api->BulkDeleteResourceOverrides");

            RequestOptions requestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };

            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            // to determine the Content-Type header
            String _contentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (_contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", _contentType);

            // to determine the Accept header
            String _accept = ClientUtils.SelectHeaderAccept(_accepts);
            if (_accept != null)
                requestOptions.HeaderParameters.Add("Accept", _accept);
        
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            requestOptions.Data = bulkDeleteResourceOverridesRequestV2Model;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var response = this.Client.Post<Object>("/v2/overrides-delete", requestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("BulkDeleteResourceOverrides", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Delete resource overrides in bulk. For every resource provides the list of users/devices targets.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task BulkDeleteResourceOverridesAsync(Guid uemTenantUuid, BulkDeleteResourceOverridesRequestV2Model bulkDeleteResourceOverridesRequestV2Model, System.Threading.CancellationToken cancellationToken = default)
        {
            await BulkDeleteResourceOverridesWithHttpInfoAsync(uemTenantUuid, bulkDeleteResourceOverridesRequestV2Model, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Delete resource overrides in bulk. For every resource provides the list of users/devices targets. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<ApiResponse<Object>> BulkDeleteResourceOverridesWithHttpInfoAsync(Guid uemTenantUuid, BulkDeleteResourceOverridesRequestV2Model bulkDeleteResourceOverridesRequestV2Model, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'bulkDeleteResourceOverridesRequestV2Model' is set
            if (bulkDeleteResourceOverridesRequestV2Model == null)
                throw new ApiException(400, "Missing required parameter 'bulkDeleteResourceOverridesRequestV2Model' when calling OverridesV2Api->BulkDeleteResourceOverrides");

            RequestOptions requestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };

            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            // to determine the Content-Type header
            String _contentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (_contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", _contentType);

            // to determine the Accept header
            String _accept = ClientUtils.SelectHeaderAccept(_accepts);
            if (_accept != null)
                requestOptions.HeaderParameters.Add("Accept", _accept);
        
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            requestOptions.Data = bulkDeleteResourceOverridesRequestV2Model;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var response = await this.AsynchronousClient.PostAsync<Object>("/v2/overrides-delete", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("BulkDeleteResourceOverrides", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Overrides resources in bulk. For every resource provides the resource override and the list of users/device targets.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        public void BulkOverrideResources(Guid uemTenantUuid, BulkResourceOverridesRequestV2Model bulkResourceOverridesRequestV2Model)
        {
            BulkOverrideResourcesWithHttpInfo(uemTenantUuid, bulkResourceOverridesRequestV2Model);
        }

        /// <summary>
        /// Overrides resources in bulk. For every resource provides the resource override and the list of users/device targets. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<Object> BulkOverrideResourcesWithHttpInfo(Guid uemTenantUuid, BulkResourceOverridesRequestV2Model bulkResourceOverridesRequestV2Model)
        {
            // verify the required parameter 'bulkResourceOverridesRequestV2Model' is set
            if (bulkResourceOverridesRequestV2Model == null)
                throw new ApiException(400, "Missing required parameter 'bulkResourceOverridesRequestV2Model' when calling OverridesV2Api->BulkOverrideResources");

            RequestOptions requestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };

            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            // to determine the Content-Type header
            String _contentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (_contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", _contentType);

            // to determine the Accept header
            String _accept = ClientUtils.SelectHeaderAccept(_accepts);
            if (_accept != null)
                requestOptions.HeaderParameters.Add("Accept", _accept);
        
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            requestOptions.Data = bulkResourceOverridesRequestV2Model;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var response = this.Client.Post<Object>("/v2/overrides", requestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("BulkOverrideResources", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Overrides resources in bulk. For every resource provides the resource override and the list of users/devices targets.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task BulkOverrideResourcesAsync(Guid uemTenantUuid, BulkResourceOverridesRequestV2Model bulkResourceOverridesRequestV2Model, System.Threading.CancellationToken cancellationToken = default)
        {
            await BulkOverrideResourcesWithHttpInfoAsync(uemTenantUuid, bulkResourceOverridesRequestV2Model, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Overrides resources in bulk. For every resource provides the resource override and the list of users/device targets. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<ApiResponse<Object>> BulkOverrideResourcesWithHttpInfoAsync(Guid uemTenantUuid, BulkResourceOverridesRequestV2Model bulkResourceOverridesRequestV2Model, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'bulkResourceOverridesRequestV2Model' is set
            if (bulkResourceOverridesRequestV2Model == null)
                throw new ApiException(400, "Missing required parameter 'bulkResourceOverridesRequestV2Model' when calling OverridesV2Api->BulkOverrideResources");

            RequestOptions requestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };

            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            // to determine the Content-Type header
            String _contentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (_contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", _contentType);

            // to determine the Accept header
            String _accept = ClientUtils.SelectHeaderAccept(_accepts);
            if (_accept != null)
                requestOptions.HeaderParameters.Add("Accept", _accept);
        
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            requestOptions.Data = bulkResourceOverridesRequestV2Model;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var response = await this.AsynchronousClient.PostAsync<Object>("/v2/overrides", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("BulkOverrideResources", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Delete all resource overrides defined by an specific source merging all the targets of the same resources.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        public void DeleteOverridesBySource(Guid uemTenantUuid, DeleteOverridesBySourceRequestV2Model deleteOverridesBySourceRequestV2Model)
        {
            DeleteOverridesBySourceWithHttpInfo(uemTenantUuid, deleteOverridesBySourceRequestV2Model);
        }

        /// <summary>
        /// Delete all resource overrides defined by an specific source merging all the targets of the same resources.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<Object> DeleteOverridesBySourceWithHttpInfo(Guid uemTenantUuid, DeleteOverridesBySourceRequestV2Model deleteOverridesBySourceRequestV2Model)
        {
            // verify the required parameter 'deleteOverridesBySourceRequestV2Model' is set
            if (deleteOverridesBySourceRequestV2Model == null)
                throw new ApiException(400, "Missing required parameter 'deleteOverridesBySourceRequestV2Model' when calling OverridesV2Api->DeleteOverridesBySource");

            RequestOptions requestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };

            String[] _accepts = new String[] {
                "application/problem+json"
            };

            // to determine the Content-Type header
            String _contentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (_contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", _contentType);

            // to determine the Accept header
            String _accept = ClientUtils.SelectHeaderAccept(_accepts);
            if (_accept != null)
                requestOptions.HeaderParameters.Add("Accept", _accept);
        
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            requestOptions.Data = deleteOverridesBySourceRequestV2Model;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var response = this.Client.Post<Object>("/v2/overrides-delete/source", requestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("DeleteOverridesBySource", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Delete all resource overrides defined by an specific source merging all the targets of the same resources.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task DeleteOverridesBySourceAsync(Guid uemTenantUuid, DeleteOverridesBySourceRequestV2Model deleteOverridesBySourceRequestV2Model, System.Threading.CancellationToken cancellationToken = default)
        {
            await DeleteOverridesBySourceWithHttpInfoAsync(uemTenantUuid, deleteOverridesBySourceRequestV2Model, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Delete all resource overrides defined by an specific source merging all the targets of the same resources. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<ApiResponse<Object>> DeleteOverridesBySourceWithHttpInfoAsync(Guid uemTenantUuid, DeleteOverridesBySourceRequestV2Model deleteOverridesBySourceRequestV2Model, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'deleteOverridesBySourceRequestV2Model' is set
            if (deleteOverridesBySourceRequestV2Model == null)
                throw new ApiException(400, "Missing required parameter 'deleteOverridesBySourceRequestV2Model' when calling OverridesV2Api->DeleteOverridesBySource");

            RequestOptions requestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };

            String[] _accepts = new String[] {
                "application/problem+json"
            };

            // to determine the Content-Type header
            String _contentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (_contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", _contentType);

            // to determine the Accept header
            String _accept = ClientUtils.SelectHeaderAccept(_accepts);
            if (_accept != null)
                requestOptions.HeaderParameters.Add("Accept", _accept);
        
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            requestOptions.Data = deleteOverridesBySourceRequestV2Model;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var response = await this.AsynchronousClient.PostAsync<Object>("/v2/overrides-delete/source", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("DeleteOverridesBySource", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Create new resource overrides or update existing ones. The request body should contain the resource override with the new values and the list of resource overrides operations. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Identifies the user that belongs to the uem (uuid)</param>
        /// <param name="deviceUuid">Identifies the device that belongs to the uem (uuid)</param>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        public void OverrideResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV2Request resourceOverridesV2Request)
        {
            OverrideResourcesWithHttpInfo(userUuid, deviceUuid, uemTenantUuid, resourceOverridesV2Request);
        }

        /// <summary>
        /// Create new resource overrides or update existing ones. The request body should contain the resource override with the new values and the list of resource overrides operations. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Identifies the user that belongs to the uem (uuid)</param>
        /// <param name="deviceUuid">Identifies the device that belongs to the uem (uuid)</param>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<Object> OverrideResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV2Request resourceOverridesV2Request)
        {
            // verify the required parameter 'resourceOverridesV2Request' is set
            if (resourceOverridesV2Request == null)
                throw new ApiException(400, "Missing required parameter 'resourceOverridesV2Request' when calling OverridesV2Api->OverrideResources");

            RequestOptions requestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };

            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            // to determine the Content-Type header
            String _contentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (_contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", _contentType);

            // to determine the Accept header
            String _accept = ClientUtils.SelectHeaderAccept(_accepts);
            if (_accept != null)
                requestOptions.HeaderParameters.Add("Accept", _accept);

            requestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid)); // path parameter
            requestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid)); // path parameter
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            requestOptions.Data = resourceOverridesV2Request;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var response = this.Client.Post<Object>("/v2/users/{user-uuid}/devices/{device-uuid}/resources/overrides", requestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("OverrideResources", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Create new resource overrides or update existing ones. The request body should contain the resource override with the new values and the list of resource overrides operations.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Identifies the user that belongs to the uem (uuid)</param>
        /// <param name="deviceUuid">Identifies the device that belongs to the uem (uuid)</param>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task OverrideResourcesAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV2Request resourceOverridesV2Request, System.Threading.CancellationToken cancellationToken = default)
        {
            await OverrideResourcesWithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, resourceOverridesV2Request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Create new resource overrides or update existing ones. The request body should contain the resource override with the new values and the list of resource overrides operations. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Identifies the user that belongs to the uem (uuid)</param>
        /// <param name="deviceUuid">Identifies the device that belongs to the uem (uuid)</param>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<ApiResponse<Object>> OverrideResourcesWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, ResourceOverridesV2Request resourceOverridesV2Request, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'resourceOverridesV2Request' is set
            if (resourceOverridesV2Request == null)
                throw new ApiException(400, "Missing required parameter 'resourceOverridesV2Request' when calling OverridesV2Api->OverrideResources");

            RequestOptions requestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };

            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            // to determine the Content-Type header
            String _contentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (_contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", _contentType);

            // to determine the Accept header
            String _accept = ClientUtils.SelectHeaderAccept(_accepts);
            if (_accept != null)
                requestOptions.HeaderParameters.Add("Accept", _accept);
        
            requestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid)); // path parameter
            requestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid)); // path parameter
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            requestOptions.Data = resourceOverridesV2Request;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var response = await this.AsynchronousClient.PostAsync<Object>("/v2/users/{user-uuid}/devices/{device-uuid}/resources/overrides", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("OverrideResources", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Retrieves resource overrides. Query parameters include the user-id, device-id or semantic version. Alternatively these parameters can be supplied in the request body.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Identifies the user that belongs to the uem (uuid)</param>
        /// <param name="deviceUuid">Identifies the device that belongs to the uem (uuid)</param>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <param name="fetchOverridesRequestV2Model"> (optional)</param>
        /// <returns>FetchOverridesResponseV2Model</returns>
        public FetchOverridesResponseV2Model QueryOverrides(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, FetchOverridesRequestV2Model fetchOverridesRequestV2Model = null)
        {
            ApiResponse<FetchOverridesResponseV2Model> localVarResponse = QueryOverridesWithHttpInfo(userUuid, deviceUuid, uemTenantUuid, fetchOverridesRequestV2Model);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Retrieves resource overrides. Query parameters include the user-id, device-id or semantic version. Alternatively these parameters can be supplied in the request body. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Identifies the user that belongs to the uem (uuid)</param>
        /// <param name="deviceUuid">Identifies the device that belongs to the uem (uuid)</param>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <param name="fetchOverridesRequestV2Model"> (optional)</param>
        /// <returns>ApiResponse of FetchOverridesResponseV2Model</returns>
        public ApiResponse<FetchOverridesResponseV2Model> QueryOverridesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, FetchOverridesRequestV2Model fetchOverridesRequestV2Model = null)
        {

            RequestOptions requestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };

            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            // to determine the Content-Type header
            String _contentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (_contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", _contentType);

            // to determine the Accept header
            String _accept = ClientUtils.SelectHeaderAccept(_accepts);
            if (_accept != null)
                requestOptions.HeaderParameters.Add("Accept", _accept);

            requestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid)); // path parameter
            requestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid)); // path parameter
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            requestOptions.Data = fetchOverridesRequestV2Model;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                requestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var response = this.Client.Post<FetchOverridesResponseV2Model>("/v2/users/{user-uuid}/devices/{device-uuid}/overrides/query", requestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("QueryOverrides", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Retrieves resource overrides. Query parameters include the user-id, device-id or semantic version. Alternatively these parameters can be supplied in the request body.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Identifies the user that belongs to the uem (uuid)</param>
        /// <param name="deviceUuid">Identifies the device that belongs to the uem (uuid)</param>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <param name="fetchOverridesRequestV2Model"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of FetchOverridesResponseV2Model</returns>
        public async System.Threading.Tasks.Task<FetchOverridesResponseV2Model> QueryOverridesAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, FetchOverridesRequestV2Model fetchOverridesRequestV2Model = null, System.Threading.CancellationToken cancellationToken = default)
        {
            ApiResponse<FetchOverridesResponseV2Model> localVarResponse = await QueryOverridesWithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, fetchOverridesRequestV2Model, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Retrieves resource overrides. Query parameters include the user-id, device-id or semantic version. Alternatively these parameters can be supplied in the request body. 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">Identifies the user that belongs to the uem (uuid)</param>
        /// <param name="deviceUuid">Identifies the device that belongs to the uem (uuid)</param>
        /// <param name="uemTenantUuid">Identifies the tenant that belongs to the uem (uuid)</param>
        /// <param name="fetchOverridesRequestV2Model"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (FetchOverridesResponseV2Model)</returns>
        public async System.Threading.Tasks.Task<ApiResponse<FetchOverridesResponseV2Model>> QueryOverridesWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, FetchOverridesRequestV2Model fetchOverridesRequestV2Model = null, System.Threading.CancellationToken cancellationToken = default)
        {

            RequestOptions requestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };

            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            // to determine the Content-Type header
            String _contentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (_contentType != null)
                requestOptions.HeaderParameters.Add("Content-Type", _contentType);

            // to determine the Accept header
            String _accept = ClientUtils.SelectHeaderAccept(_accepts);
            if (_accept != null)
                requestOptions.HeaderParameters.Add("Accept", _accept);
        
            requestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid)); // path parameter
            requestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid)); // path parameter
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            requestOptions.Data = fetchOverridesRequestV2Model;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                requestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var response = await this.AsynchronousClient.PostAsync<FetchOverridesResponseV2Model>("/v2/users/{user-uuid}/devices/{device-uuid}/overrides/query", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("QueryOverrides", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            var timeoutPolicy = Policy.Handle<HttpRequestException>()
                                     .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                                     .OrResult<HttpResponseMessage>((response) => (int)response.StatusCode >= 500 ||
                                                 response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
                                     .Or<Polly.Timeout.TimeoutRejectedException>() // thrown by Polly's TimeoutPolicy if the inner execution times out
                                     .WaitAndRetryAsync(
                                          Polly.Contrib.WaitAndRetry.Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), retryCount: 3, seed: Environment.TickCount),
                                          onRetryAsync: (result, timeSpan, retryCount, context) =>
                                          {
                                              logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                                              return Task.CompletedTask;
                                          });
            if (supportRetryAfterStatus) {
                var retryAfterPolicy = Policy.HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (System.Net.HttpStatusCode)429)
                                             .WaitAndRetryAsync(
                                                  retryCount: 3,
                                                  sleepDurationProvider: (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                                                  onRetryAsync: (result, timeSpan, retryCount, context) =>
                                                  {
                                                      logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                                                      return Task.CompletedTask;
                                                  });
                return timeoutPolicy.WrapAsync(retryAfterPolicy);
            }
            return timeoutPolicy;
        }

        // return response retry-after header duration. Handle both date and seconds response and convert it to timespan. 
        // For missing header, return default 10 seconds
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response){
            TimeSpan sleepDuration = TimeSpan.FromSeconds(10);
            var retryAfterHeader = response?.Result?.Headers?.RetryAfter;
            if (retryAfterHeader == null) {
                return sleepDuration;
            }

            if (retryAfterHeader.Date != null) {
                var untilDate = (TimeSpan)(retryAfterHeader.Date - DateTime.UtcNow);
                return untilDate > TimeSpan.Zero ? untilDate : TimeSpan.Zero;
            }

            if (retryAfterHeader.Delta?.TotalSeconds > 1){
                return (TimeSpan)retryAfterHeader.Delta;
            }

            return sleepDuration;
        }
    }
}
