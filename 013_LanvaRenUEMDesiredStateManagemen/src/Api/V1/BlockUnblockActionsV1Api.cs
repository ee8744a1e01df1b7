using System.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;
using SourceType = LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.SourceType;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class BlockUnblockActionsV1Api : IDisposable, IBlockUnblockActionsV1Api, IBlockUnblockActionsV1ApiAsync, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockUnblockActionsV1Api"/> class
        /// using Configuration object
        /// </summary>
        /// <returns></returns>
        public BlockUnblockActionsV1Api() : this((string)null)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BlockUnblockActionsV1Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="basePath">Base url of APIs</param>
        /// <param name="logger">logger to log api requests</param>
        /// <param name="supportRetryAfterStatus">for rate limiting</param>
        /// <returns></returns>
        public BlockUnblockActionsV1Api(string basePath, ILogger<BlockUnblockActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockUnblockActionsV1Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="logger">logger to log api requests</param>
        /// <param name="supportRetryAfterStatus">for rate limiting</param>
        public BlockUnblockActionsV1Api(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, ILogger<BlockUnblockActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockUnblockActionsV1Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="client">supply custom http client object.</param>
        /// <param name="handler"> supply http client handel object with defined policies.</param>
        /// <param name="logger">logger to log api requests</param>
        /// <param name="supportRetryAfterStatus">for rate limiting</param>
        public BlockUnblockActionsV1Api (HttpClient client, HttpClientHandler handler = null, ILogger<BlockUnblockActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
                : this(client, (string)null, handler, logger, supportRetryAfterStatus)
             {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockUnblockActionsV1Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="client">supply custom http client object.</param>
        /// <param name="basePath">Base url of APIs</param>
        /// <param name="handler"> supply http client handel object with defined policies.</param>
        /// <param name="logger">logger to log api requests</param>
        /// <param name="supportRetryAfterStatus">for rate limiting</param>
        public BlockUnblockActionsV1Api(HttpClient client, string basePath, HttpClientHandler handler = null, ILogger<BlockUnblockActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(client, Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockUnblockActionsV1Api"/> class
        /// using a Configuration object.
        /// </summary>
        /// <param name="client">supply custom http client object.</param>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="handler"> supply http client handel object with defined policies.</param>
        /// <param name="logger">logger to log api requests</param>
        /// <param name="supportRetryAfterStatus">for rate limiting</param>
        public BlockUnblockActionsV1Api(HttpClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, HttpClientHandler handler = null, ILogger<BlockUnblockActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(client, Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockUnblockActionsV1Api"/> class
        /// using a client, asyncClient and configuration object.
        /// </summary>
        /// <param name="client">An instance of ISynchronousClient.</param>
        /// <param name="asyncClient">An instance of IAsynchronousClient.</param>
        /// <param name="configuration">An instance of Configuration.</param>
        /// <param name="logger">logger to log api requests</param>
        /// <param name="supportRetryAfterStatus">for rate limiting</param>
        public BlockUnblockActionsV1Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<BlockUnblockActionsV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            if(client == null) throw new ArgumentNullException("client");
            if(asyncClient == null) throw new ArgumentNullException("asyncClient");
            if(configuration == null) throw new ArgumentNullException("configuration");

            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (asyncClient is LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient asyncApiClient)
                asyncApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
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
        /// Instruct DSM to block (disallow) resource actions matching the given filters. Blocking an action ensures an action will NOT be inflight to or on any matched resources. Existing actions matching the blocking filters will be canceled. When an action is targeted to a set of resources, the block is evaluated when the Action is created, not when it is executed instance deliver command to device. If a new block is created matching resources targeted by an exsiting Action, the exsiting Action will be canceled on those resources and the management command for the action will NOT be processed. Attempts to create Action requests matching procssor, actionType, or resourceType which match any of the block filters, will be rejected.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">The UUID of the customer&#x27;s DSM tenant.</param>
        /// <param name="resourceBlockV1Request"></param>
        /// <returns></returns>
        public void BlockResourceActions(Guid uemTenantUuid, ResourceBlockV1Request resourceBlockV1Request)
        {
            BlockResourceActionsWithHttpInfo(uemTenantUuid, resourceBlockV1Request);
        }

        /// <summary>
        /// Instruct DSM to block (disallow) resource actions matching the given filters. Blocking an action ensures an action will NOT be inflight to or on any matched resources. Existing actions matching the blocking filters will be canceled. When an action is targeted to a set of resources, the block is evaluated when the Action is created, not when it is executed instance deliver command to device. If a new block is created matching resources targeted by an exsiting Action, the exsiting Action will be canceled on those resources and the management command for the action will NOT be processed. Attempts to create Action requests matching procssor, actionType, or resourceType which match any of the block filters, will be rejected.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">The UUID of the customer&#x27;s DSM tenant.</param>
        /// <param name="resourceBlockV1Request"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object> BlockResourceActionsWithHttpInfo(Guid uemTenantUuid, ResourceBlockV1Request resourceBlockV1Request)
        {
            // verify the required parameter 'resourceBlockV1Request' is set
            if (resourceBlockV1Request == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'resourceBlockV1Request' when calling BlockUnblockActionsV1Api->BlockResourceActions");

            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
                    localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
                    localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = resourceBlockV1Request;

            if (!System.String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }
            // make the HTTP request

            var localVarResponse = this.Client.Post<Object>("/v1/actions/block", localVarRequestOptions, this.Configuration);
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("BlockResourceActions", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Instruct DSM to block (disallow) resource actions matching the given filters. Blocking an action ensures an action will NOT be inflight to or on any matched resources. Existing actions matching the blocking filters will be canceled. When an action is targeted to a set of resources, the block is evaluated when the Action is created, not when it is executed instance deliver command to device. If a new block is created matching resources targeted by an exsiting Action, the exsiting Action will be canceled on those resources and the management command for the action will NOT be processed. Attempts to create Action requests matching procssor, actionType, or resourceType which match any of the block filters, will be rejected.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">The UUID of the customer&#x27;s DSM tenant.</param>
        /// <param name="resourceBlockV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task BlockResourceActionsAsync(Guid uemTenantUuid, ResourceBlockV1Request resourceBlockV1Request, System.Threading.CancellationToken cancellationToken = default)
        {
            await BlockResourceActionsWithHttpInfoAsync(uemTenantUuid, resourceBlockV1Request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Instruct DSM to block (disallow) resource actions matching the given filters. Blocking an action ensures an action will NOT be inflight to or on any matched resources. Existing actions matching the blocking filters will be canceled. When an action is targeted to a set of resources, the block is evaluated when the Action is created, not when it is executed instance deliver command to device. If a new block is created matching resources targeted by an exsiting Action, the exsiting Action will be canceled on those resources and the management command for the action will NOT be processed. Attempts to create Action requests matching procssor, actionType, or resourceType which match any of the block filters, will be rejected.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">The UUID of the customer&#x27;s DSM tenant.</param>
        /// <param name="resourceBlockV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> BlockResourceActionsWithHttpInfoAsync(Guid uemTenantUuid, ResourceBlockV1Request resourceBlockV1Request, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'resourceBlockV1Request' is set
            if (resourceBlockV1Request == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'resourceBlockV1Request' when calling BlockUnblockActionsV1Api->BlockResourceActions");

            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
                    localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
                    localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = resourceBlockV1Request;


            List<String> enumValues = Enum.GetValues(typeof(SourceType)).Cast<SourceType>()
                                          .Select(e => e.GetType()
                                                        .GetMember(e.ToString())
                                                        .First()
                                                        .GetCustomAttributes(typeof(System.Runtime.Serialization.EnumMemberAttribute), false)
                                                        .FirstOrDefault() is System.Runtime.Serialization.EnumMemberAttribute enumMemberAttr
                                              ? enumMemberAttr.Value
                                              : e.ToString()).ToList();

            if (resourceBlockV1Request != null && !enumValues.Contains(resourceBlockV1Request.AuditContext.Source, StringComparer.OrdinalIgnoreCase))
            {
                throw new System.ComponentModel.DataAnnotations.ValidationException($"Invalid value for Source: { resourceBlockV1Request.AuditContext.Source }. Allowed values: " + String.Join(", ", enumValues));
            }

            if (!System.String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }
            // make the HTTP request

            var localVarResponse = await this.AsynchronousClient.PostAsync<Object>("/v1/actions/block", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("BlockResourceActions", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Queries the set of currently block filters. If a requested resource is blocked prevents the liked ActionsV1Api action (Instruct DSM to take various actions on a device.) from being executed, or a newly requested like ActionsV1Api action (Instruct DSM to take various actions on a device.) from proceeding to execution.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">The UUID of the customer&#x27;s DSM tenant.</param>
        /// <param name="resourceQueryV1Request"></param>
        /// <returns>ResourceQueryV1Response</returns>
        public ResourceQueryV1Response GetBlockedResources(Guid uemTenantUuid, ResourceQueryV1Request resourceQueryV1Request)
        {
            ApiResponse<ResourceQueryV1Response> localVarResponse = GetBlockedResourcesWithHttpInfo(uemTenantUuid, resourceQueryV1Request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Queries the set of currently block filters. If a requested resource is blocked prevents the liked ActionsV1Api action (Instruct DSM to take various actions on a device.) from being executed, or a newly requested like ActionsV1Api action (Instruct DSM to take various actions on a device.) from proceeding to execution.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">The UUID of the customer&#x27;s DSM tenant.</param>
        /// <param name="resourceQueryV1Request"></param>
        /// <returns>ApiResponse of ResourceQueryV1Response</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<ResourceQueryV1Response> GetBlockedResourcesWithHttpInfo(Guid uemTenantUuid, ResourceQueryV1Request resourceQueryV1Request)
        {
            // verify the required parameter 'resourceQueryV1Request' is set
            if (resourceQueryV1Request == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'resourceQueryV1Request' when calling BlockUnblockActionsV1Api->GetBlockedResources");

            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
                    localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
                    localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = resourceQueryV1Request;

            if (!System.String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }
            // make the HTTP request

            var localVarResponse = this.Client.Post<ResourceQueryV1Response>("/v1/actions/block/query", localVarRequestOptions, this.Configuration);
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetBlockedResources", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Queries the set of currently block filters. If a requested resource is blocked prevents the liked ActionsV1Api action (Instruct DSM to take various actions on a device.) from being executed, or a newly requested like ActionsV1Api action (Instruct DSM to take various actions on a device.) from proceeding to execution.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">The UUID of the customer&#x27;s DSM tenant.</param>
        /// <param name="resourceQueryV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ResourceQueryV1Response</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.ResourceQueryV1Response> GetBlockedResourcesAsync(Guid uemTenantUuid, ResourceQueryV1Request resourceQueryV1Request, System.Threading.CancellationToken cancellationToken = default)
        {
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<ResourceQueryV1Response> localVarResponse = await GetBlockedResourcesWithHttpInfoAsync(uemTenantUuid, resourceQueryV1Request, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Queries the set of currently block filters. If a requested resource is blocked prevents the liked ActionsV1Api action (Instruct DSM to take various actions on a device.) from being executed, or a newly requested like ActionsV1Api action (Instruct DSM to take various actions on a device.) from proceeding to execution.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">The UUID of the customer&#x27;s DSM tenant.</param>
        /// <param name="resourceQueryV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (ResourceQueryV1Response)</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<ResourceQueryV1Response>> GetBlockedResourcesWithHttpInfoAsync(Guid uemTenantUuid, ResourceQueryV1Request resourceQueryV1Request, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'resourceQueryV1Request' is set
            if (resourceQueryV1Request == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'resourceQueryV1Request' when calling BlockUnblockActionsV1Api->GetBlockedResources");

            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
                    localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
                    localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = resourceQueryV1Request;

            if (!System.String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }
            // make the HTTP request

            var localVarResponse = await this.AsynchronousClient.PostAsync<ResourceQueryV1Response>("/v1/actions/block/query", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("GetBlockedResources", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Instruct DSM to remove a block (allow) resource actions previously blocked. Removed filters will no longer restrict liked ActionsV1Api actions (Instruct DSM to take various actions on a device.). If a requested resource is NOT matched by any block filters the like ActionsV1Api action (Instruct DSM to take various actions on a device.) is allowed to proceed.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">The UUID of the customer&#x27;s DSM tenant.</param>
        /// <param name="resourceUnblockV1Request"></param>
        /// <returns></returns>
        public void UnblockResourceActions(Guid uemTenantUuid, ResourceUnblockV1Request resourceUnblockV1Request)
        {
            UnblockResourceActionsWithHttpInfo(uemTenantUuid, resourceUnblockV1Request);
        }

        /// <summary>
        /// Instruct DSM to remove a block (allow) resource actions previously blocked. Removed filters will no longer restrict liked ActionsV1Api actions (Instruct DSM to take various actions on a device.). If a requested resource is NOT matched by any block filters the like ActionsV1Api action (Instruct DSM to take various actions on a device.) is allowed to proceed.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">The UUID of the customer&#x27;s DSM tenant.</param>
        /// <param name="resourceUnblockV1Request"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object> UnblockResourceActionsWithHttpInfo(Guid uemTenantUuid, ResourceUnblockV1Request resourceUnblockV1Request)
        {
            // verify the required parameter 'resourceUnblockV1Request' is set
            if (resourceUnblockV1Request == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'resourceUnblockV1Request' when calling BlockUnblockActionsV1Api->UnblockResourceActions");

            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
                    localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
                    localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = resourceUnblockV1Request;

            if (!System.String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }
            // make the HTTP request

            var localVarResponse = this.Client.Post<Object>("/v1/actions/unblock", localVarRequestOptions, this.Configuration);
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("UnblockResourceActions", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Instruct DSM to remove a block (allow) resource actions previously blocked. Removed filters will no longer restrict liked ActionsV1Api actions (Instruct DSM to take various actions on a device.). If a requested resource is NOT matched by any block filters the like ActionsV1Api action (Instruct DSM to take various actions on a device.) is allowed to proceed.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">The UUID of the customer&#x27;s DSM tenant.</param>
        /// <param name="resourceUnblockV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task UnblockResourceActionsAsync(Guid uemTenantUuid, ResourceUnblockV1Request resourceUnblockV1Request, System.Threading.CancellationToken cancellationToken = default)
        {
            await UnblockResourceActionsWithHttpInfoAsync(uemTenantUuid, resourceUnblockV1Request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Instruct DSM to remove a block (allow) resource actions previously blocked. Removed filters will no longer restrict liked ActionsV1Api actions (Instruct DSM to take various actions on a device.). If a requested resource is NOT matched by any block filters the like ActionsV1Api action (Instruct DSM to take various actions on a device.) is allowed to proceed.
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">The UUID of the customer&#x27;s DSM tenant.</param>
        /// <param name="resourceUnblockV1Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<Object>> UnblockResourceActionsWithHttpInfoAsync(Guid uemTenantUuid, ResourceUnblockV1Request resourceUnblockV1Request, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'resourceUnblockV1Request' is set
            if (resourceUnblockV1Request == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'resourceUnblockV1Request' when calling BlockUnblockActionsV1Api->UnblockResourceActions");

            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/json",
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null)
                    localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null)
                    localVarRequestOptions.HeaderParameters.Add("Accept", localVarAccept);

            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            localVarRequestOptions.Data = resourceUnblockV1Request;


            List<String> enumValues = Enum.GetValues(typeof(SourceType)).Cast<SourceType>()
                                          .Select(e => e.GetType()
                                                        .GetMember(e.ToString())
                                                        .First()
                                                        .GetCustomAttributes(typeof(System.Runtime.Serialization.EnumMemberAttribute), false)
                                                        .FirstOrDefault() is System.Runtime.Serialization.EnumMemberAttribute enumMemberAttr
                                              ? enumMemberAttr.Value
                                              : e.ToString()).ToList();

            if (resourceUnblockV1Request != null && !enumValues.Contains(resourceUnblockV1Request.AuditContext.Source, StringComparer.OrdinalIgnoreCase))
            {
                throw new System.ComponentModel.DataAnnotations.ValidationException($"Invalid value for Source: { resourceUnblockV1Request.AuditContext.Source }. Allowed values: " + String.Join(", ", enumValues));
            }

            if (!System.String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }
            // make the HTTP request

            var localVarResponse = await this.AsynchronousClient.PostAsync<Object>("/v1/actions/unblock", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("UnblockResourceActions", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }
        private static Polly.AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            var timeoutPolicy = Policy.Handle<HttpRequestException>()
                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .OrResult<HttpResponseMessage>(response => response.StatusCode >= (HttpStatusCode)500 || response.StatusCode == HttpStatusCode.RequestTimeout)
                .Or<Polly.Timeout.TimeoutRejectedException>()
                .WaitAndRetryAsync(Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), 3, Environment.TickCount), (result, timeSpan, retryCount, context) =>
                {
                    logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                    return Task.CompletedTask;
                });
            if (supportRetryAfterStatus) {
                var backoffDurationPolicy = Policy.HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                .WaitAndRetryAsync(retryCount:3, sleepDurationProvider: (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                    (result, timeSpan, retryCount, context) =>
                    {
                        logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                        return Task.CompletedTask;
                    });
                return timeoutPolicy.WrapAsync(backoffDurationPolicy);
                
            }
            return timeoutPolicy;
        }
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            var defaultDelay = TimeSpan.FromSeconds(10);
            var retryAfter = response?.Result?.Headers?.RetryAfter;
            if (retryAfter != null)
            {
                if (retryAfter.Date.HasValue)
                {
                    return retryAfter.Date.Value - DateTime.UtcNow;
                }
                if (retryAfter.Delta.GetValueOrDefault(defaultDelay).TotalSeconds > 1)
                {
                    return retryAfter.Delta.GetValueOrDefault(defaultDelay);
                }
            }
            return defaultDelay;
        }
    }
}
