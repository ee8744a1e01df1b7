using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using Polly.Contrib.WaitAndRetry;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class EntitlementsV2Api : IDisposable, IEntitlementsV2Api, IEntitlementsV2ApiAsync, IApiAccessor
    {
        #region Private Members


        private ExceptionFactory _exceptionFactory = (name, response) => null;
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <returns></returns>
        public EntitlementsV2Api() : this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV2Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="basePath">The base path <see cref="string"/>.</param>
        /// <returns></returns>
        public EntitlementsV2Api(String basePath,ILogger<EntitlementsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(GlobalConfiguration.Instance, new Configuration { BasePath = basePath });
            ApiClient = new ApiClient(this.Configuration.BasePath,logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // Use default retry policy.
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV2Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <returns></returns>
        public EntitlementsV2Api(Configuration configuration,ILogger<EntitlementsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(GlobalConfiguration.Instance, configuration);
            ApiClient = new ApiClient(this.Configuration.BasePath,logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // Use default retry policy.
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV2Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="client">The <see cref="HttpClient"/> to use.</param>
        /// NOTE: This is the recommended way to use HTTPClient with this Client
        /// <see href="https://learn.microsoft.com/en-us/aspnet/core/fundamentals/http-requests?view=aspnetcore-9.0#httpclient-lifetimes"/>
        /// NOTE: You should manage the lifetime of your HttpClient objects based off your application's
        /// instantiation and shutdown methods.
        /// See also <see href="https://www.aspnetmonsters.com/2016/08/2016-08-27-httpclientwrong/"/> for more details.
        /// <returns></returns>
        public EntitlementsV2Api(HttpClient client, HttpClientHandler handler = null,ILogger<EntitlementsV2Api> logger = null, bool supportRetryAfterStatus = false): this(client, (string) null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV2Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="basePath">The base path <see cref="string"/>.</param>
        /// <param name="client"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        public EntitlementsV2Api(HttpClient client, string basePath, HttpClientHandler handler = null,ILogger<EntitlementsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(GlobalConfiguration.Instance, new Configuration { BasePath = basePath });
            ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // Use default retry policy.
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV2Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        public EntitlementsV2Api(HttpClient client, Configuration configuration, HttpClientHandler handler = null,ILogger<EntitlementsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(GlobalConfiguration.Instance, configuration);
            ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);

            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // Use default retry policy.
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementsV2Api"/> class
        /// using a client instance.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="asyncClient"></param>
        /// <param name="configuration"></param>
        public EntitlementsV2Api(ISynchronousClient client,IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<EntitlementsV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // Use default retry policy.
            if (asyncClient is ApiClient retryClient)
            {
                retryClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
            }
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
          this.ApiClient?.Dispose();
        }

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
        /// Gets or sets the ApiClient.
        /// </summary>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient ApiClient { get; set; }

        /// <summary>
        /// Gets or sets an instance of an <see cref="IAsynchronousClient"/> for making HTTP requests.
        /// </summary>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// Gets or sets an instance of an <see cref="ISynchronousClient"/> for making HTTP requests.
        /// </summary>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ISynchronousClient Client { get; set; }

        /// <summary>
        /// Returns channel entitlements for a list of products
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="resourceTypes"> (optional)</param>
        /// <param name="entitlementsRequestV2Model"> (optional)</param>
        /// <returns>EntitlementsResponseV2Model</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model GetChannelEntitlements(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = default, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsRequestV2Model entitlementsRequestV2Model = default)
        {
            ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model> localVarResponse = GetChannelEntitlementsWithHttpInfo(channelUuid, uemTenantUuid, resourceTypes, entitlementsRequestV2Model);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Returns channel entitlements for a list of products
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="resourceTypes"> (optional)</param>
        /// <param name="entitlementsRequestV2Model"> (optional)</param>
        /// <returns>ApiResponse of EntitlementsResponseV2Model</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse< LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model > GetChannelEntitlementsWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = default, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsRequestV2Model entitlementsRequestV2Model = default)
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
            {
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType); 
               
            }

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
            {
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept); 
                    
            }
                

            localVarRequestOptions.PathParameters.Add("channel-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(channelUuid)); // path parameter
            if (resourceTypes != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "resource_types", resourceTypes)); // query parameter

            }
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = entitlementsRequestV2Model;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Post<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model>("/v2/channels/{channel-uuid}/entitlements", localVarRequestOptions, this.Configuration);
            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("GetChannelEntitlements", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Returns channel entitlements for a list of products
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="resourceTypes"> (optional)</param>
        /// <param name="entitlementsRequestV2Model"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of EntitlementsResponseV2Model</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model > GetChannelEntitlementsAsync(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = default, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsRequestV2Model entitlementsRequestV2Model = default, System.Threading.CancellationToken cancellationToken = default)
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model> localVarResponse = await GetChannelEntitlementsWithHttpInfoAsync(channelUuid, uemTenantUuid, resourceTypes, entitlementsRequestV2Model, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Returns channel entitlements for a list of products
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="resourceTypes"> (optional)</param>
        /// <param name="entitlementsRequestV2Model"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (EntitlementsResponseV2Model)</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model>> GetChannelEntitlementsWithHttpInfoAsync(Guid channelUuid, Guid uemTenantUuid, string resourceTypes = default, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsRequestV2Model entitlementsRequestV2Model = default, System.Threading.CancellationToken cancellationToken = default)
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
            {
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType); 
               
            }

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
            {
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept); 
                    
            }
                

            localVarRequestOptions.PathParameters.Add("channel-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(channelUuid)); // path parameter
            if (resourceTypes != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "resource_types", resourceTypes)); // query parameter

            }
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = entitlementsRequestV2Model;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.PostAsync<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model>("/v2/channels/{channel-uuid}/entitlements", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("GetChannelEntitlements", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Returns entitlements for a list of products
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="userUuid"> (optional)</param>
        /// <param name="resourceTypes"> (optional)</param>
        /// <param name="entitlementsRequestV2Model"> (optional)</param>
        /// <returns>EntitlementsResponseV2Model</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model GetEntitlements(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default, string resourceTypes = default, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsRequestV2Model entitlementsRequestV2Model = default)
        {
            ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model> localVarResponse = GetEntitlementsWithHttpInfo(deviceUuid, uemTenantUuid, userUuid, resourceTypes, entitlementsRequestV2Model);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Returns entitlements for a list of products
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="userUuid"> (optional)</param>
        /// <param name="resourceTypes"> (optional)</param>
        /// <param name="entitlementsRequestV2Model"> (optional)</param>
        /// <returns>ApiResponse of EntitlementsResponseV2Model</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse< LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model > GetEntitlementsWithHttpInfo(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default, string resourceTypes = default, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsRequestV2Model entitlementsRequestV2Model = default)
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
            {
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType); 
               
            }

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
            {
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept); 
                    
            }
                

            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid)); // path parameter
            if (userUuid != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "user-uuid", userUuid)); // query parameter

            }
            if (resourceTypes != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "resource_types", resourceTypes)); // query parameter

            }
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = entitlementsRequestV2Model;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Post<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model>("/v2/devices/{device-uuid}/entitlements", localVarRequestOptions, this.Configuration);
            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("GetEntitlements", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Returns entitlements for a list of products
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="userUuid"> (optional)</param>
        /// <param name="resourceTypes"> (optional)</param>
        /// <param name="entitlementsRequestV2Model"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of EntitlementsResponseV2Model</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model > GetEntitlementsAsync(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default, string resourceTypes = default, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsRequestV2Model entitlementsRequestV2Model = default, System.Threading.CancellationToken cancellationToken = default)
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model> localVarResponse = await GetEntitlementsWithHttpInfoAsync(deviceUuid, uemTenantUuid, userUuid, resourceTypes, entitlementsRequestV2Model, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Returns entitlements for a list of products
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="deviceUuid"></param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="userUuid"> (optional)</param>
        /// <param name="resourceTypes"> (optional)</param>
        /// <param name="entitlementsRequestV2Model"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (EntitlementsResponseV2Model)</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model>> GetEntitlementsWithHttpInfoAsync(Guid deviceUuid, Guid uemTenantUuid, Guid? userUuid = default, string resourceTypes = default, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsRequestV2Model entitlementsRequestV2Model = default, System.Threading.CancellationToken cancellationToken = default)
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
            {
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType); 
               
            }

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
            {
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept); 
                    
            }
                

            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid)); // path parameter
            if (userUuid != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "user-uuid", userUuid)); // query parameter

            }
            if (resourceTypes != null)
            {
                localVarRequestOptions.QueryParameters.Add(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToMultiMap("", "resource_types", resourceTypes)); // query parameter

            }
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = entitlementsRequestV2Model;

            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.PostAsync<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.EntitlementsResponseV2Model>("/v2/devices/{device-uuid}/entitlements", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("GetEntitlements", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            // Set retry policy
            // Retry up to 3 times with decorrelated jitter backoff, starting around 1 second.
            var retryPolicy = Policy.Handle<HttpRequestException>().OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                                    .OrResult<HttpResponseMessage>(response =>
                                                                    (int)response.StatusCode >= 500 ||
                                                                    response.StatusCode == HttpStatusCode.RequestTimeout)
                                    .Or<Polly.Timeout.TimeoutRejectedException>()
                                    .WaitAndRetryAsync(Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), retryCount: 3, seed: Environment.TickCount), onRetryAsync: (result, timeSpan, retryCount, context) =>
                                    {
                                        logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                                        return Task.CompletedTask;
                                    });

            if (supportRetryAfterStatus)
            {
                var saturationRetryPolicy = Policy.HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                                                  .WaitAndRetryAsync(3, (retryCount, response, context) =>
                                                          {
                                                              return TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds);
                                                          },
                                                          onRetryAsync: (result, timeSpan, retryCount, context) =>
                                                          {
                                                              logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                                                              return Task.CompletedTask;
                                                          });
                return retryPolicy.WrapAsync(saturationRetryPolicy);
            }
            else
            {
                return retryPolicy;
            }
        }

        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            TimeSpan defaultBackoff = TimeSpan.FromSeconds(10);
            var retryAfterDelta = response?.Result?.Headers?.RetryAfter;
            if (retryAfterDelta == null)
            {
                return defaultBackoff;
            }

            if (retryAfterDelta.Date.HasValue)
            {
                return retryAfterDelta.Date.Value - DateTime.UtcNow;
            }

            if (retryAfterDelta.Delta.GetValueOrDefault(defaultBackoff).TotalSeconds > 1)
            {
                return retryAfterDelta.Delta.GetValueOrDefault(defaultBackoff);
            }

            return defaultBackoff;
        }
    }
}
