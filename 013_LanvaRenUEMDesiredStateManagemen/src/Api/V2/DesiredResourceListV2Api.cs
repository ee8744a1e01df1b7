/*
 * Wraps one service call, a POST that asks which resources a user's device should receive on sync,
 * in both blocking and asynchronous forms. Most constructors merge the supplied configuration or
 * base path with GlobalConfiguration.Instance. They then build or accept the clients, install the
 * default exception factory and, where they create an ApiClient, attach a Polly retry policy to
 * it. Each call builds RequestOptions with JSON headers, the two path ids, the tenant header and
 * the optional DsmQuery header, sends them through Client or AsynchronousClient, and then lets
 * ExceptionFactory turn the response into an exception. The retry policy retries transport
 * failures, timeouts and server errors with jittered backoff, and can also wrap an inner policy
 * that waits out 429 responses using the Retry-After header.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Polly;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class DesiredResourceListV2Api : IDisposable, IDesiredResourceListV2Api, IDesiredResourceListV2ApiAsync, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        /// <summary>
        /// Starts as a factory that returns null for every response, which means no exception is
        /// ever raised. Every constructor replaces it with Configuration.DefaultExceptionFactory
        /// before returning, and callers can swap in their own factory through the ExceptionFactory
        /// property.
        /// </summary>
        private LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesiredResourceListV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <exception cref="ApiException"></exception>
        public DesiredResourceListV2Api() : this((string)null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesiredResourceListV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="basePath">The target service's base path in URL format.</param>
        /// <param name="logger">An instance of ILogger (Microsoft.Extensions.Logging)</param>
        /// <param name="supportRetryAfterStatus">if set to <c>true</c> implement built-in default http request retry policy on 429 error.</param>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException"></exception>
        public DesiredResourceListV2Api(string basePath, Microsoft.Extensions.Logging.ILogger<DesiredResourceListV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // A null base path, as passed by the parameterless constructor, still goes into the
            // merge. The merged Configuration, not the raw argument, supplies BasePath to the
            // ApiClient below and to GetBasePath.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );
            // Creates its own ApiClient from the merged base path, so Dispose on this instance
            // releases a client it built itself.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(this.Configuration.BasePath, logger);
            // One ApiClient serves both the blocking and the asynchronous paths, so both share the
            // same underlying client and the retry policy set below.
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // Set last, once ApiClient exists. With supportRetryAfterStatus false only the backoff
            // policy for transport and server errors is attached. With true, the 429 policy is
            // wrapped inside it.
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesiredResourceListV2Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger">An instance of ILogger (Microsoft.Extensions.Logging)</param>
        /// <param name="supportRetryAfterStatus">if set to <c>true</c> implement built-in default http request retry policy on 429 error.</param>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException"></exception>
        /// <exception cref="ArgumentNullException"></exception>
        public DesiredResourceListV2Api(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, Microsoft.Extensions.Logging.ILogger<DesiredResourceListV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Checked before any state is assigned, so a null configuration leaves no half-built
            // instance.
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            // The caller's configuration is merged with the global instance rather than stored
            // directly, and the Configuration property holds the merged result.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );
            // Built from the merged BasePath, so a base path present only in the global
            // configuration still reaches the client.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(this.Configuration.BasePath, logger);

            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesiredResourceListV2Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">An instance of HttpClient.</param>
        /// <param name="handler">The optional HttpClientHandler used to create to client. If not provided, a new instance of HttpClientHandler will be used.</param>
        /// <param name="logger">An instance of ILogger (Microsoft.Extensions.Logging)</param>
        /// <param name="supportRetryAfterStatus">if set to <c>true</c> implement built-in default http request retry policy on 429 error.</param>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException"></exception>
        /// <exception cref="ArgumentNullException"></exception>
        public DesiredResourceListV2Api(System.Net.Http.HttpClient client, System.Net.Http.HttpClientHandler handler = null, Microsoft.Extensions.Logging.ILogger<DesiredResourceListV2Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesiredResourceListV2Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">An instance of HttpClient.</param>
        /// <param name="basePath">The target service's URL.</param>
        /// <param name="handler">The optional HttpClientHandler used to create to client. If not provided, a new instance of HttpClientHandler will be used.</param>
        /// <param name="logger">An instance of ILogger (Microsoft.Extensions.Logging)</param>
        /// <param name="supportRetryAfterStatus">if set to <c>true</c> implement built-in default http request retry policy on 429 error.</param>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException"></exception>
        /// <exception cref="ArgumentNullException"></exception>
        public DesiredResourceListV2Api(System.Net.Http.HttpClient client, string basePath, System.Net.Http.HttpClientHandler handler = null, Microsoft.Extensions.Logging.ILogger<DesiredResourceListV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Only the HttpClient is required. A null basePath is resolved through the merge
            // below, and a null handler is passed on to ApiClient as is.
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration { BasePath = basePath }
            );

            // Wraps the caller's HttpClient and optional handler instead of creating a new one.
            // Dispose still calls ApiClient.Dispose on this wrapper.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesiredResourceListV2Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">An instance of HttpClient.</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="handler">The optional HttpClientHandler used to create to client. If not provided, a new instance of HttpClientHandler will be used.</param>
        /// <param name="logger">An instance of ILogger (Microsoft.Extensions.Logging)</param>
        /// <param name="supportRetryAfterStatus">if set to <c>true</c> implement built-in default http request retry policy on 429 error.</param>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException"></exception>
        /// <exception cref="ArgumentNullException"></exception>
        public DesiredResourceListV2Api(System.Net.Http.HttpClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration configuration, System.Net.Http.HttpClientHandler handler = null, Microsoft.Extensions.Logging.ILogger<DesiredResourceListV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Configuration is checked before client, so when both are null the exception names
            // configuration.
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                LanvaRen.UEM.DesiredStateManagement.APIClient.Client.GlobalConfiguration.Instance,
                configuration
            );

            // Same wiring as the other HttpClient overload, except that the base path comes from
            // the merged caller configuration.
            this.ApiClient = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            this.ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesiredResourceListV2Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="logger">An instance of ILogger (Microsoft.Extensions.Logging)</param>
        /// <param name="supportRetryAfterStatus">if set to <c>true</c> implement built-in default http request retry policy on 429 error.</param>
        /// <param name="configuration">The configuration object.</param>
        public DesiredResourceListV2Api(LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ISynchronousClient client, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IAsynchronousClient asyncClient, LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IReadableConfiguration configuration, Microsoft.Extensions.Logging.ILogger<DesiredResourceListV2Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Each dependency is checked in parameter order, and the first null found is the one
            // reported.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // The supplied clients and configuration are stored as given, with no merge with
            // GlobalConfiguration. The synchronous and asynchronous clients may be two different
            // objects.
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
            // Only the ApiClient property is released. Clients passed in as ISynchronousClient or
            // IAsynchronousClient are left to their owner unless ApiClient was also set.
            this.ApiClient?.Dispose();
        }

        /// <summary>
        /// Gets the API client. This is the default implementation (compatible with the previous versions).
        /// We recommend to use AsynchronousClient for asynchronous API methods calls.
        /// </summary>
        /// <returns>An instance of the ApiClient</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiClient ApiClient { get; set; }

        /// <summary>
        /// Gets an asynchronous client. This is an extension of the default implementation.
        /// </summary>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// Gets the synchronous client.
        /// </summary>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ISynchronousClient Client { get; set; }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        /// <value>The base path</value>
        public String GetBasePath()
        {
            // Reads the merged configuration, so the result can come from GlobalConfiguration when
            // no base path was given. Configuration must be non-null when this is called.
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
                // A delegate combined from several factories is refused on every read, since the
                // call sites throw the single exception the factory returns. The check runs on
                // get, not set, so assigning such a delegate succeeds and the next API call fails
                // with InvalidOperationException.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // Null is accepted. The request methods then skip the exception step and return
            // whatever response arrives.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// API endpoint to fetch and return the list of resources that should be delivered to a device when synchronization is initiated.  **Request Headers** * `DsmQuery` *(Optional)*    * This header can be set to `SkipCurrent` to ignore the resources that are considered.    * As an example to elaborate further, consider below request payload where resources considered  for UUID *00000000-0000-0000-0000-000000000001* has resourcelevel considered from 1 to 4.    ```   {     \&quot;Queries\&quot;: [       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000001\&quot; ],         \&quot;ResourceLevel\&quot;: 1       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000002\&quot; ],         \&quot;ResourceLevel\&quot;: 2       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000003\&quot; ],         \&quot;ResourceLevel\&quot;: 3       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000004\&quot; ],         \&quot;ResourceLevel\&quot;: 4       }     ]   }   ```     * On setting `DsmQuery` header to `SkipCurrent` full request payload will not be processed     withhout ResourceLevel 1, i.e full request payload will become as below.    ```   {     \&quot;Queries\&quot;: [       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000002\&quot; ],         \&quot;ResourceLevel\&quot;: 2       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000003\&quot; ],         \&quot;ResourceLevel\&quot;: 3       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000004\&quot; ],         \&quot;ResourceLevel\&quot;: 4       }     ]   }   ```
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User that belongs to a certain tenant.</param>
        /// <param name="deviceUuid">Device that belongs to a certain tenant.</param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="desiredResourceListV2Request"></param>
        /// <returns>DesiredResourceListResponseV2Model</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListResponseV2Model GetDesiredResourceList(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListV2Request desiredResourceListV2Request)
        {
            // Delegates to GetDesiredResourceListWithHttpInfo and keeps only Data, dropping the
            // status code and headers. Any exception from validation, the client or
            // ExceptionFactory propagates unchanged.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListResponseV2Model> localVarResponse = GetDesiredResourceListWithHttpInfo(userUuid, deviceUuid, uemTenantUuid, desiredResourceListV2Request);
            return localVarResponse.Data;
        }

        /// <summary>
        /// API endpoint to fetch and return the list of resources that should be delivered to a device when synchronization is initiated.  **Request Headers** * `DsmQuery` *(Optional)*    * This header can be set to `SkipCurrent` to ignore the resources that are considered.    * As an example to elaborate further, consider below request payload where resources considered  for UUID *00000000-0000-0000-0000-000000000001* has resourcelevel considered from 1 to 4.    ```   {     \&quot;Queries\&quot;: [       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000001\&quot; ],         \&quot;ResourceLevel\&quot;: 1       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000002\&quot; ],         \&quot;ResourceLevel\&quot;: 2       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000003\&quot; ],         \&quot;ResourceLevel\&quot;: 3       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000004\&quot; ],         \&quot;ResourceLevel\&quot;: 4       }     ]   }   ```     * On setting `DsmQuery` header to `SkipCurrent` full request payload will not be processed     withhout ResourceLevel 1, i.e full request payload will become as below.    ```   {     \&quot;Queries\&quot;: [       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000002\&quot; ],         \&quot;ResourceLevel\&quot;: 2       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000003\&quot; ],         \&quot;ResourceLevel\&quot;: 3       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000004\&quot; ],         \&quot;ResourceLevel\&quot;: 4       }     ]   }   ```
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User that belongs to a certain tenant.</param>
        /// <param name="deviceUuid">Device that belongs to a certain tenant.</param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="desiredResourceListV2Request"></param>
        /// <returns>ApiResponse of DesiredResourceListResponseV2Model</returns>
        public LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListResponseV2Model> GetDesiredResourceListWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListV2Request desiredResourceListV2Request)
        {
            // verify the required parameter 'desiredResourceListV2Request' is set
            if (desiredResourceListV2Request == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'desiredResourceListV2Request' when calling DesiredResourceListV2Api->GetDesiredResourceList");

            // A fresh options object per call, so headers and path values never carry over between
            // requests.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            // JSON is the only body type offered to the content-type selection.
            string[] _contentTypes = new string[] {
                "application/json"
            };

            // to determine the Accept header
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };

            // The header is added only when ClientUtils returns a value, so a null selection
            // leaves Content-Type unset rather than empty.
            String localVarHttpContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            // Offers both plain JSON and problem+json. As with Content-Type, the header is skipped
            // when the selection is null.
            String localVarHttpHeaderAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // These keys must match the placeholders {user-uuid} and {device-uuid} in the route
            // passed to Post below, or the ids will not be substituted. Guid arguments cannot be
            // null, so no check is made and any value is sent.
            localVarRequestOptions.PathParameters.Add("user-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(userUuid));
            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid));
            // The tenant id travels as the uem-tenant-uuid header, not in the route.
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid));
            // The request object becomes the body. It was checked for null above, so Data is never
            // null here.
            localVarRequestOptions.Data = desiredResourceListV2Request;

            // The optional DsmQuery header comes from the configuration's API key entry named
            // DsmQuery, and nothing is sent when that lookup yields null or an empty string.
            // Example: an entry of SkipCurrent adds a DsmQuery header carrying SkipCurrent, plus
            // any prefix the lookup applies.
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Post<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListResponseV2Model>("/v2/users/{user-uuid}/devices/{device-uuid}/desired-resource-list", localVarRequestOptions, this.Configuration);
            // The ExceptionFactory getter runs here and again on the next line, and each read
            // throws for a multicast delegate. The factory sees the operation name and the full
            // response and decides whether it is an error. A null result means the response is
            // returned as is.
            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("GetDesiredResourceList", localVarResponse);
                if (_exception != null) throw _exception;
            }

            // Returned with status, headers and Data intact, for callers that need more than the
            // body.
            return localVarResponse;
        }

        /// <summary>
        /// API endpoint to fetch and return the list of resources that should be delivered to a device when synchronization is initiated.  **Request Headers** * `DsmQuery` *(Optional)*    * This header can be set to `SkipCurrent` to ignore the resources that are considered.    * As an example to elaborate further, consider below request payload where resources considered  for UUID *00000000-0000-0000-0000-000000000001* has resourcelevel considered from 1 to 4.    ```   {     \&quot;Queries\&quot;: [       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000001\&quot; ],         \&quot;ResourceLevel\&quot;: 1       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000002\&quot; ],         \&quot;ResourceLevel\&quot;: 2       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000003\&quot; ],         \&quot;ResourceLevel\&quot;: 3       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000004\&quot; ],         \&quot;ResourceLevel\&quot;: 4       }     ]   }   ```     * On setting `DsmQuery` header to `SkipCurrent` full request payload will not be processed     withhout ResourceLevel 1, i.e full request payload will become as below.    ```   {     \&quot;Queries\&quot;: [       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000002\&quot; ],         \&quot;ResourceLevel\&quot;: 2       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000003\&quot; ],         \&quot;ResourceLevel\&quot;: 3       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000004\&quot; ],         \&quot;ResourceLevel\&quot;: 4       }     ]   }   ```
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User that belongs to a certain tenant.</param>
        /// <param name="deviceUuid">Device that belongs to a certain tenant.</param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="desiredResourceListV2Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of DesiredResourceListResponseV2Model</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListResponseV2Model> GetDesiredResourceListAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListV2Request desiredResourceListV2Request, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // ConfigureAwait(false) keeps the continuation off any captured synchronization
            // context, which avoids a deadlock when a caller blocks on this task.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListResponseV2Model> localVarResponse = await GetDesiredResourceListWithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, desiredResourceListV2Request, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// API endpoint to fetch and return the list of resources that should be delivered to a device when synchronization is initiated.  **Request Headers** * `DsmQuery` *(Optional)*    * This header can be set to `SkipCurrent` to ignore the resources that are considered.    * As an example to elaborate further, consider below request payload where resources considered  for UUID *00000000-0000-0000-0000-000000000001* has resourcelevel considered from 1 to 4.    ```   {     \&quot;Queries\&quot;: [       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000001\&quot; ],         \&quot;ResourceLevel\&quot;: 1       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000002\&quot; ],         \&quot;ResourceLevel\&quot;: 2       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000003\&quot; ],         \&quot;ResourceLevel\&quot;: 3       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000004\&quot; ],         \&quot;ResourceLevel\&quot;: 4       }     ]   }   ```     * On setting `DsmQuery` header to `SkipCurrent` full request payload will not be processed     withhout ResourceLevel 1, i.e full request payload will become as below.    ```   {     \&quot;Queries\&quot;: [       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000002\&quot; ],         \&quot;ResourceLevel\&quot;: 2       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000003\&quot; ],         \&quot;ResourceLevel\&quot;: 3       },       {         \&quot;ResourceUuids\&quot;: [ \&quot;00000000-0000-0000-0000-000000000004\&quot; ],         \&quot;ResourceLevel\&quot;: 4       }     ]   }   ```
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User that belongs to a certain tenant.</param>
        /// <param name="deviceUuid">Device that belongs to a certain tenant.</param>
        /// <param name="uemTenantUuid"></param>
        /// <param name="desiredResourceListV2Request"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (DesiredResourceListResponseV2Model)</returns>
        public async System.Threading.Tasks.Task<LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiResponse<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListResponseV2Model>> GetDesiredResourceListWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListV2Request desiredResourceListV2Request, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // verify the required parameter 'desiredResourceListV2Request' is set
            if (desiredResourceListV2Request == null)
                throw new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException(400, "Missing required parameter 'desiredResourceListV2Request' when calling DesiredResourceListV2Api->GetDesiredResourceList");

            // Built exactly as in the blocking version. Any change to headers, path keys or the
            // route must be made in both methods to keep them in step.
            LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions localVarRequestOptions = new LanvaRen.UEM.DesiredStateManagement.APIClient.Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };

            // to determine the Accept header
            string[] _accepts = new string[] {
                "application/json",
                "application/problem+json"
            };

            String localVarHttpContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String localVarHttpHeaderAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.PathParameters.Add("user-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(userUuid));
            localVarRequestOptions.PathParameters.Add("device-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(deviceUuid));
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid));
            localVarRequestOptions.Data = desiredResourceListV2Request;

            // Same DsmQuery rule as the blocking path: the header is added only for a non-empty
            // configured value.
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmQuery")))
            {
                localVarRequestOptions.HeaderParameters.Add("DsmQuery", this.Configuration.GetApiKeyWithPrefix("DsmQuery"));
            }

            // make the HTTP request
            var localVarResponse = await this.AsynchronousClient.PostAsync<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.DesiredResourceListResponseV2Model>("/v2/users/{user-uuid}/devices/{device-uuid}/desired-resource-list", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // The factory is consulted only after PostAsync has produced a response. If it yields
            // an exception, the returned task faults with that exception.
            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("GetDesiredResourceList", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Builds the policy assigned to ApiClient.AsyncRetryPolicy. The outer backoff policy is
        /// always created, and the 429 policy is added only when supportRetryAfterStatus is true.
        /// The logger may be null, in which case retries happen without logging.
        /// </summary>
        private static Polly.AsyncPolicy<System.Net.Http.HttpResponseMessage> GetDefaultPolicy(Microsoft.Extensions.Logging.ILogger logger, bool supportRetryAfterStatus = false)
        {
            // Retries in these cases: on HttpRequestException; on a TaskCanceledException, thrown
            // directly or nested, only when its token was not cancelled, so a timeout retries but
            // a caller's cancellation does not; on status codes of 500 and above, so 500, 502 or
            // 503 are retried; on 408; and on a Polly timeout rejection. Decorrelated
            // jitter produces three delays around a one-second median that tend to grow. The
            // jitter is seeded from Environment.TickCount, and fastFirst false makes even the
            // first retry wait.
            var retryPolicy = Polly.Policy<System.Net.Http.HttpResponseMessage>
                .Handle<System.Net.Http.HttpRequestException>()
                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .OrResult(response => (int)response.StatusCode >= 500 || response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
                .Or<Polly.Timeout.TimeoutRejectedException>()
                .WaitAndRetryAsync(
                    Polly.Contrib.WaitAndRetry.Backoff.DecorrelatedJitterBackoffV2(medianFirstRetryDelay: TimeSpan.FromSeconds(1), retryCount: 3, seed: Environment.TickCount, fastFirst: false),
                    onRetry: (result, timeSpan, retryCount, context) =>
                    {
                        // result.Result is null when an exception triggered the retry, so the
                        // status logs as empty. timeSpan.Seconds is only the seconds component of
                        // the delay, so a 1.7 s wait logs as 1 and a 65 s wait logs as 5.
                        logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                                           result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                    });

            // Without the flag, 429 responses are not retried at all, since 429 is neither 500 or
            // above nor 408.
            if (!supportRetryAfterStatus)
            {
                return retryPolicy;
            }

            // Inner throttling policy: it retries up to three times when the response is 429 or
            // null, taking each wait from GetRetryAfterDuration. Example: four 429 replies each
            // carrying Retry-After of 5 seconds give waits of 5, 5 and 5 seconds, and the fourth
            // 429 is then handed back to the outer policy, which does not retry it.
            var retryWithRetryAfterPolicy = Polly.Policy<System.Net.Http.HttpResponseMessage>
                .HandleResult(response => { return response == null || response.StatusCode == (System.Net.HttpStatusCode)429; })
                .WaitAndRetryAsync(
                    retryCount: 3,
                    sleepDurationProvider: (retryCount, response, context) => { return TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds); },
                    onRetryAsync: (result, timeSpan, retryCount, context) =>
                    {
                        // Same log format as the outer policy. timeSpan.Seconds again drops whole
                        // minutes, so a 90 s Retry-After wait logs as 30.
                        logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                                               result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                        return Task.CompletedTask;
                    });

            // WrapAsync makes the backoff policy the outer one and the 429 policy the inner one,
            // and each outer attempt runs the inner policy afresh. A 429 is retried only by the
            // inner policy. A 5xx status, a 408 or a handled exception produced inside passes out
            // and is retried by the outer policy, which restarts the inner retries. In the worst
            // case this allows four outer attempts of up to four sends each, sixteen requests in
            // total.
            return retryPolicy.WrapAsync(retryWithRetryAfterPolicy);
        }

        /// <summary>
        /// Turns a throttled response into a wait time, falling back to 10 seconds whenever the
        /// header gives nothing usable.
        /// </summary>
        private static TimeSpan GetRetryAfterDuration(Polly.DelegateResult<System.Net.Http.HttpResponseMessage> response)
        {
            var defaultDelay = TimeSpan.FromSeconds(10);

            // Null-safe at every step: a null DelegateResult, an exception outcome with no
            // response, or a response without Retry-After all fall back to the default.
            var retryAfter = response?.Result?.Headers?.RetryAfter;
            if (retryAfter is null)
            {
                return defaultDelay;
            }

            // When `Date` is not null, then this is an absolute timestamp we can use to calculate the Timespan since now.
            if (retryAfter.Date.HasValue)
            {
                // The wait is measured against UTC now. Example: a header date 30 seconds ahead
                // gives roughly 30 seconds, minus any time already spent since the response
                // arrived.
                return retryAfter.Date.Value - DateTime.UtcNow;
            }

            // If Delta is not null, we can use this TimeSpan. Otherwise the Retry-After header wasn't really helpful.
            // For resiliency, check the value is also above 1 second - otherwise use the default.
            if (retryAfter.Delta.GetValueOrDefault(defaultDelay).TotalSeconds > 1d)
            {
                // Example: a Delta of 20 s returns 20 s. A Delta of 1 s or 0.5 s fails the strict
                // greater-than-one test. A missing Delta is replaced by the 10 s default inside
                // the test, which passes, so 10 s is returned.
                return retryAfter.Delta.GetValueOrDefault(defaultDelay);
            }

            // Reached only when Delta is present but one second or less.
            return defaultDelay;
        }

    }
}
