/*
 * Builds a client for two read-only endpoints that list resource assignments, one for a channel
 * and one for a user and device pair, each scoped to a tenant. Every constructor settles the
 * configuration, the synchronous client, the asynchronous client and the exception factory. All
 * but the last also create an ApiClient and attach a Polly retry policy to it. Each operation has
 * four forms: sync and async, each either returning the full ApiResponse or only its Data. The
 * full forms build a fresh RequestOptions, send a GET, then pass the response to ExceptionFactory,
 * which may turn it into a thrown exception. The retry policy retries transient failures with
 * jittered backoff and can also honour Retry-After on 429 responses.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Timeout;

using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public partial class ResourcesV1Api : IDisposable, IResourcesV1Api, IResourcesV1ApiAsync, Client.IApiAccessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV1Api"/> class
        /// using Configuration.Default
        /// </summary>
        /// <returns></returns>
        public ResourcesV1Api() : this((string)null)
        {
        }

        /// <summary>
        /// Sets the ExceptionFactory used with all API requests.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV1Api"/> class
        /// using Configuration.Default
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        public ResourcesV1Api(String basePath, Microsoft.Extensions.Logging.ILogger<ResourcesV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // The caller's base path is wrapped in a new Configuration and merged with
            // GlobalConfiguration.Instance; the merged object, not the raw string, is kept, so
            // later base path reads go through it.
            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );
            // The ApiClient is built from the merged BasePath and the optional logger; no
            // HttpClient is supplied on this path, and the instance is kept so Dispose can release
            // it.
            ApiClient = new Client.ApiClient(Configuration.BasePath, logger);
            // The same ApiClient object serves as both the synchronous and the asynchronous
            // client, so the sync and async operations share one transport and one configuration.
            this.Client = ApiClient;
            AsynchronousClient = ApiClient;
            // This replaces the field's initial factory, which always returns null, with the
            // shared default factory, so failed responses can now become exceptions.
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // The retry policy is built for each instance from this constructor's logger and flag,
            // and is only assigned to the ApiClient's AsyncRetryPolicy property.
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV1Api"/> class using Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        public ResourcesV1Api(Client.Configuration configuration, Microsoft.Extensions.Logging.ILogger<ResourcesV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // A null configuration is rejected with ArgumentNullException before any property is
            // set, so a partly built instance is never left behind.
            if (configuration == null) throw new ArgumentNullException("configuration");

            // The supplied configuration is merged with the global instance, and the merged result
            // is what the operations later pass on each request.
            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            // The BasePath comes from the merged configuration, not straight from the argument, so
            // any value the merge supplies is what the ApiClient uses.
            ApiClient = new Client.ApiClient(Configuration.BasePath, logger);
            this.Client = ApiClient;
            AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="handler">HTTP message handler.</param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        public ResourcesV1Api(HttpClient client, HttpClientHandler handler = null, Microsoft.Extensions.Logging.ILogger<ResourcesV1Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="basePath">The base path.</param>
        /// <param name="handler">HTTP message handler.</param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        public ResourcesV1Api(HttpClient client, String basePath, HttpClientHandler handler = null, Microsoft.Extensions.Logging.ILogger<ResourcesV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Only the HttpClient is required; the handler may stay null and is passed through to
            // the ApiClient unchanged.
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );
            // The caller's HttpClient and optional handler are handed to this ApiClient, which is
            // then stored and later disposed by Dispose.
            ApiClient = new Client.ApiClient(client, Configuration.BasePath, handler, logger);
            this.Client = ApiClient;
            AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="handler">HTTP message handler.</param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        public ResourcesV1Api(HttpClient client, Client.Configuration configuration, HttpClientHandler handler = null, Microsoft.Extensions.Logging.ILogger<ResourcesV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Configuration is checked before client, so when both are null the exception names
            // configuration.
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            // This follows the same sequence as the other HttpClient constructor, but the caller's
            // full Configuration takes the place of a bare base path.
            ApiClient = new Client.ApiClient(client, Configuration.BasePath, handler, logger);
            this.Client = ApiClient;
            AsynchronousClient = ApiClient;
            ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus"></param>
        /// <returns></returns>
        public ResourcesV1Api(Client.ISynchronousClient client, Client.IAsynchronousClient asyncClient, Client.IReadableConfiguration configuration, Microsoft.Extensions.Logging.ILogger<ResourcesV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // All three collaborators are required, and each is checked in parameter order, so the
            // first null argument is the one named in the exception.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // The supplied clients are stored as they are and may be different objects, so sync
            // and async calls can go through separate transports.
            this.Client = client;
            this.AsynchronousClient = asyncClient;
            // This configuration is stored directly and is not merged with
            // GlobalConfiguration.Instance, unlike in the other constructors.
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            if (ApiClient != null)
                ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            // ApiClient is only set by the other constructors or through its public setter, so an
            // instance built from interface clients disposes nothing here.
            ApiClient?.Dispose();
        }

        /// <summary>
        /// Holds the ApiClient if created
        /// </summary>
        public Client.ApiClient ApiClient { get; set; } = null;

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
            // This reads the stored configuration, which is the merged one in every constructor
            // except the interface-client one, where it is the caller's own.
            return this.Configuration.BasePath;
        }

        /// <summary>
        /// Gets or sets the configuration object
        /// </summary>
        /// <value>An instance of the Configuration</value>
        public Client.IReadableConfiguration Configuration { get; set; }

        /// <summary>
        /// Provides a factory method hook for the creation of exceptions.
        /// </summary>
        public Client.ExceptionFactory ExceptionFactory
        {
            // The check runs on every read, and each operation reads the property twice, once for
            // the null test and once to invoke it.
            get
            {
                // A combined delegate would run every factory in its invocation list but return
                // only the last result, so a delegate with more than one target is refused
                // instead.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    // The setter accepts a multicast delegate without complaint; this exception
                    // surfaces only at the next read, which is during an API call.
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // Setting null turns off error mapping: every operation skips the factory when it is
            // null and returns the response as it is.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Get Resource assignments for an entitled channel
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">Channel identifier</param>
        /// <param name="uemTenantUuid">uem_tenant_uuid is a unique UUID assigned to a UEM Organization Group.</param>
        /// <param name="type"> (optional)</param>
        /// <param name="source"> (optional)</param>
        /// <param name="overrideActionTarget"> (optional)</param>
        /// <returns>ResourcesMetaDataResponseV1Model</returns>
        public ResourcesMetaDataResponseV1Model GetChannelEntitledResources(Guid channelUuid, Guid uemTenantUuid, string type = default, string source = default, string overrideActionTarget = default)
        {
            // Status code and headers are dropped here; only the deserialized Data is returned,
            // and any failure the factory maps has already been thrown inside the call.
            Client.ApiResponse<ResourcesMetaDataResponseV1Model> localVarResponse = GetChannelEntitledResourcesWithHttpInfo(channelUuid, uemTenantUuid, type, source, overrideActionTarget);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Get Resource assignments for an entitled channel
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">Channel identifier</param>
        /// <param name="uemTenantUuid">uem_tenant_uuid is a unique UUID assigned to a UEM Organization Group.</param>
        /// <param name="type"> (optional)</param>
        /// <param name="source"> (optional)</param>
        /// <param name="overrideActionTarget"> (optional)</param>
        /// <returns>ApiResponse of ResourcesMetaDataResponseV1Model</returns>
        public Client.ApiResponse<ResourcesMetaDataResponseV1Model> GetChannelEntitledResourcesWithHttpInfo(Guid channelUuid, Guid uemTenantUuid, string type = default, string source = default, string overrideActionTarget = default)
        {
            // A new RequestOptions is built on every call, so headers, path and query values never
            // carry over between requests.
            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();

            // to determine the Content-Type header
            string[] _contentTypes = new string[] {
            };
            // The Content-Type list is empty because the GET sends no body; the header is added
            // only if the selector returns a value for that empty list.
            string localVarRequestContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarRequestContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarRequestContentType);

            // to determine the Accept header
            string[] _accepts = new string[] {
                    "application/json",
                    "application/problem+json"
                };

            // Both JSON and problem+json are offered, so error bodies in the problem format can
            // also be accepted by the server.
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // path parameters
            localVarRequestOptions.PathParameters.Add("channel-uuid", ClientUtils.ParameterToString(channelUuid)); // path parameter
            // query parameters
            if (type != null)
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "type", type));
            // Each optional filter is added only when it is not null; an empty string still
            // produces a query entry.
            if (source != null)
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "source", source));
            if (overrideActionTarget != null)
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "override_action_target", overrideActionTarget));
            // header parameters
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid));
            // The channel id fills the {channel-uuid} placeholder in the path template, while the
            // tenant id goes only in the uem-tenant-uuid header and never into the URL.
            var localVarResponse = this.Client.Get<ResourcesMetaDataResponseV1Model>("/channels/{channel-uuid}/resources", localVarRequestOptions, this.Configuration);
            // The factory is consulted after the call returns, so a non-null exception it builds
            // replaces the normal return.
            if (ExceptionFactory != null)
            {
                // The operation name is passed so the factory can name the failing operation; both
                // the sync and async forms pass the same name.
                Exception _exception = ExceptionFactory("GetChannelEntitledResources", localVarResponse);
                if (_exception != null) throw _exception;
            }

            // The full ApiResponse is returned, including its status and headers, for callers who
            // need more than the Data.
            return localVarResponse;
        }

        /// <summary>
        /// Get Resource assignments for an entitled channel
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">Channel identifier</param>
        /// <param name="uemTenantUuid">uem_tenant_uuid is a unique UUID assigned to a UEM Organization Group.</param>
        /// <param name="type"> (optional)</param>
        /// <param name="source"> (optional)</param>
        /// <param name="overrideActionTarget"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ResourcesMetaDataResponseV1Model</returns>
        public async System.Threading.Tasks.Task<ResourcesMetaDataResponseV1Model> GetChannelEntitledResourcesAsync(Guid channelUuid, Guid uemTenantUuid, string type = default, string source = default, string overrideActionTarget = default, System.Threading.CancellationToken cancellationToken = default)
        {
            // ConfigureAwait(false) keeps the continuation off any captured synchronization
            // context, so a caller blocking on the task cannot deadlock it.
            Client.ApiResponse<ResourcesMetaDataResponseV1Model> localVarResponse = await GetChannelEntitledResourcesWithHttpInfoAsync(channelUuid, uemTenantUuid, type, source, overrideActionTarget, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Get Resource assignments for an entitled channel
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="channelUuid">Channel identifier</param>
        /// <param name="uemTenantUuid">uem_tenant_uuid is a unique UUID assigned to a UEM Organization Group.</param>
        /// <param name="type"> (optional)</param>
        /// <param name="source"> (optional)</param>
        /// <param name="overrideActionTarget"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (ResourcesMetaDataResponseV1Model)</returns>
        public async System.Threading.Tasks.Task<Client.ApiResponse<ResourcesMetaDataResponseV1Model>> GetChannelEntitledResourcesWithHttpInfoAsync(Guid channelUuid, Guid uemTenantUuid, string type = default, string source = default, string overrideActionTarget = default, System.Threading.CancellationToken cancellationToken = default)
        {
            // The request is built exactly as in the sync form; only the send and the cancellation
            // token differ.
            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();

            // to determine the Content-Type header
            string[] _contentTypes = new string[] {
            };
            string localVarRequestContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarRequestContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarRequestContentType);

            // to determine the Accept header
            string[] _accepts = new string[] {
                    "application/json",
                    "application/problem+json"
                };

            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // path parameters
            localVarRequestOptions.PathParameters.Add("channel-uuid", ClientUtils.ParameterToString(channelUuid)); // path parameter
            // query parameters
            if (type != null)
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "type", type));
            if (source != null)
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "source", source));
            if (overrideActionTarget != null)
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "override_action_target", overrideActionTarget));
            // header parameters
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid));
            // Using GetAsync : https://datatracker.ietf.org/doc/draft-ietf-httpbis-safe-method-w-body/?include_text=1
            var localVarResponse = await this.AsynchronousClient.GetAsync<ResourcesMetaDataResponseV1Model>("/channels/{channel-uuid}/resources", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // The factory check is the same as in the sync form and runs after the awaited send,
            // so a mapped failure surfaces as a faulted task.
            if (ExceptionFactory != null)
            {
                // The same operation name as the sync form is used, so the factory cannot tell
                // which of the two made the call.
                Exception _exception = ExceptionFactory("GetChannelEntitledResources", localVarResponse);
                if (_exception != null) throw _exception;
            }

            // The awaited ApiResponse is returned in full.
            return localVarResponse;
        }

        /// <summary>
        /// Get Resource assignments for an entitled device, user
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User identifier</param>
        /// <param name="deviceUuid">Device identifier</param>
        /// <param name="uemTenantUuid">uem_tenant_uuid is a unique UUID assigned to a UEM Organization Group.</param>
        /// <param name="type"> (optional)</param>
        /// <param name="source"> (optional)</param>
        /// <param name="overrideActionTarget"> (optional)</param>
        /// <returns>ResourcesMetaDataResponseV1Model</returns>
        public ResourcesMetaDataResponseV1Model GetEntitledResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string type = default, string source = default, string overrideActionTarget = default)
        {
            // This delegates to the full form and keeps only Data; the tenant id and the optional
            // filters are passed through unchanged.
            Client.ApiResponse<ResourcesMetaDataResponseV1Model> localVarResponse = GetEntitledResourcesWithHttpInfo(userUuid, deviceUuid, uemTenantUuid, type, source, overrideActionTarget);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Get Resource assignments for an entitled device, user
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User identifier</param>
        /// <param name="deviceUuid">Device identifier</param>
        /// <param name="uemTenantUuid">uem_tenant_uuid is a unique UUID assigned to a UEM Organization Group.</param>
        /// <param name="type"> (optional)</param>
        /// <param name="source"> (optional)</param>
        /// <param name="overrideActionTarget"> (optional)</param>
        /// <returns>ApiResponse of ResourcesMetaDataResponseV1Model</returns>
        public Client.ApiResponse<ResourcesMetaDataResponseV1Model> GetEntitledResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string type = default, string source = default, string overrideActionTarget = default)
        {
            // A new options object per call keeps this operation's two path values apart from
            // those of any other request.
            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();

            // to determine the Content-Type header
            string[] _contentTypes = new string[] {
            };
            string localVarRequestContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarRequestContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarRequestContentType);

            // to determine the Accept header
            string[] _accepts = new string[] {
                    "application/json",
                    "application/problem+json"
                };

            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // path parameters
            localVarRequestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid)); // path parameter
            // Both identifiers are path parameters, and their keys must match the {user-uuid} and
            // {device-uuid} placeholders in the template below.
            localVarRequestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid)); // path parameter
            // query parameters
            if (type != null)
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "type", type));
            if (source != null)
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "source", source));
            if (overrideActionTarget != null)
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "override_action_target", overrideActionTarget));
            // header parameters
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid));
            // The route nests the device under the user, so both ids are needed; as in the channel
            // operation, the tenant travels only as a header.
            var localVarResponse = this.Client.Get<ResourcesMetaDataResponseV1Model>("/users/{user-uuid}/devices/{device-uuid}/resources", localVarRequestOptions, this.Configuration);
            if (ExceptionFactory != null)
            {
                // A non-null exception from the factory is thrown here, before the response
                // reaches the caller.
                Exception _exception = ExceptionFactory("GetEntitledResources", localVarResponse);
                if (_exception != null) throw _exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Get Resource assignments for an entitled device, user
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User identifier</param>
        /// <param name="deviceUuid">Device identifier</param>
        /// <param name="uemTenantUuid">uem_tenant_uuid is a unique UUID assigned to a UEM Organization Group.</param>
        /// <param name="type"> (optional)</param>
        /// <param name="source"> (optional)</param>
        /// <param name="overrideActionTarget"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ResourcesMetaDataResponseV1Model</returns>
        public async System.Threading.Tasks.Task<ResourcesMetaDataResponseV1Model> GetEntitledResourcesAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string type = default, string source = default, string overrideActionTarget = default, System.Threading.CancellationToken cancellationToken = default)
        {
            // This awaits the full async form and returns only Data; the cancellation token is
            // passed through to the send.
            Client.ApiResponse<ResourcesMetaDataResponseV1Model> localVarResponse = await GetEntitledResourcesWithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, type, source, overrideActionTarget, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Get Resource assignments for an entitled device, user
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User identifier</param>
        /// <param name="deviceUuid">Device identifier</param>
        /// <param name="uemTenantUuid">uem_tenant_uuid is a unique UUID assigned to a UEM Organization Group.</param>
        /// <param name="type"> (optional)</param>
        /// <param name="source"> (optional)</param>
        /// <param name="overrideActionTarget"> (optional)</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (ResourcesMetaDataResponseV1Model)</returns>
        public async System.Threading.Tasks.Task<Client.ApiResponse<ResourcesMetaDataResponseV1Model>> GetEntitledResourcesWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, string type = default, string source = default, string overrideActionTarget = default, System.Threading.CancellationToken cancellationToken = default)
        {
            // The request is built the same way as in the sync form, so the two stay in step
            // whenever a parameter is added.
            Client.RequestOptions localVarRequestOptions = new Client.RequestOptions();

            // to determine the Content-Type header
            string[] _contentTypes = new string[] {
            };
            string localVarRequestContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarRequestContentType != null)
                localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarRequestContentType);

            // to determine the Accept header
            string[] _accepts = new string[] {
                    "application/json",
                    "application/problem+json"
                };

            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null)
                localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // path parameters
            localVarRequestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid)); // path parameter
            // The device id is added after the user id, but lookup is by key, so the order does
            // not affect the built path.
            localVarRequestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid)); // path parameter
            // query parameters
            if (type != null)
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "type", type));
            if (source != null)
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "source", source));
            if (overrideActionTarget != null)
                localVarRequestOptions.QueryParameters.Add(ClientUtils.ParameterToMultiMap("", "override_action_target", overrideActionTarget));
            // header parameters
            localVarRequestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid));
            // Using GetAsync : https://datatracker.ietf.org/doc/draft-ietf-httpbis-safe-method-w-body/?include_text=1
            var localVarResponse = await this.AsynchronousClient.GetAsync<ResourcesMetaDataResponseV1Model>("/users/{user-uuid}/devices/{device-uuid}/resources", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // The check follows the awaited GetAsync; an exception thrown here faults the returned
            // task rather than being thrown synchronously.
            if (ExceptionFactory != null)
            {
                Exception _exception = ExceptionFactory("GetEntitledResources", localVarResponse);
                if (_exception != null) throw _exception;
            }

            // Status and headers stay available to callers of this full form.
            return localVarResponse;
        }

        /// <summary>
        /// Default policy definition.
        /// </summary>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(Microsoft.Extensions.Logging.ILogger logger, bool supportRetryAfterStatus = false)
        {
            // This callback is shared by both retry layers, so every retry, for any cause, gives
            // one log entry at information level.
            Func<DelegateResult<HttpResponseMessage>, TimeSpan, int, Context, Task> onRetry = (result, timeSpan, retryCount, context) =>
            {
                // When the attempt threw, result.Result is null and the status is logged empty.
                // The wait is logged as TimeSpan.Seconds, the seconds component, so a 1.8-second
                // wait is logged as 1.
                logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}", result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                // The callback does no async work and returns a completed task to fit Polly's
                // async onRetry signature.
                return Task.CompletedTask;
            };

            // Retries network exceptions, timeouts from TaskCanceledException whose token was not
            // cancelled (so a caller's own cancellation is not retried), status codes of 500 and
            // above, 408 and Polly timeout rejections. There are 3 retries, so at most 4 attempts,
            // with decorrelated jitter delays around a 1-second median, seeded from
            // Environment.TickCount, and no immediate first retry.
            var timeoutPolicy = Policy.Handle<HttpRequestException>()
                                      .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                                      .OrResult<HttpResponseMessage>(response => (int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout)
                                      .Or<TimeoutRejectedException>()
                                      .WaitAndRetryAsync(Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), 3, Environment.TickCount, false), onRetry);
            // Without the flag, 429 responses are not retried at all, because the timeout policy's
            // result test only covers codes of 500 and above and 408.
            if (supportRetryAfterStatus)
            {
                // Handles a null response or a 429, retrying up to 3 times and waiting for the
                // duration taken from that response's Retry-After header.
                var retryAfterPolicy = Policy.HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                                             .WaitAndRetryAsync(
                                                 retryCount: 3,
                                                 sleepDurationProvider: (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds),
                                                 onRetryAsync: onRetry);

                // The timeout policy is the outer layer and the Retry-After policy the inner one.
                // A 429 is retried up to 3 times inside one outer attempt; once those run out, the
                // 429 passes through the outer layer unretried, while each outer retry of a 5xx
                // starts a fresh inner cycle.
                return timeoutPolicy.WrapAsync(retryAfterPolicy);
            }

            // This is the policy used when Retry-After support is off.
            return timeoutPolicy;
        }

        /// <summary>
        /// Gets the retry after duration.
        /// </summary>
        /// <param name="response">Delegate result.</param>
        /// <returns></returns>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            // Ten seconds is used whenever the header is missing or gives a delta of one second or
            // less.
            var defaultRetryAfterDuration = TimeSpan.FromSeconds(10);
            // Each step is null-conditional, so a missing result, which is the case when the
            // attempt threw, or missing headers count the same as a missing header.
            var retryAfter = response?.Result?.Headers?.RetryAfter;

            // A null here covers both a missing Retry-After header and a missing response, so both
            // fall back to the same 10-second wait.
            if (retryAfter == null)
            {
                // This fixed fallback keeps a throttled client from retrying at once when the
                // server gave no hint.
                return defaultRetryAfterDuration;
            }

            // Retry-After can be an HTTP date or a number of seconds; the date form is checked
            // first.
            if (retryAfter.Date != null)
            {
                // The wait is the time remaining until the given UTC date; for example, a date 20
                // seconds ahead gives about 20 seconds.
                return retryAfter.Date.Value - DateTime.UtcNow;
            }

            // A delta header of 30 gives 30 seconds. A delta of 1 or 0 fails the greater-than-one
            // test and falls through to the 10-second default.
            if (retryAfter.Delta.GetValueOrDefault(defaultRetryAfterDuration).TotalSeconds > 1)
            {
                // This returns the server's requested delay as it stands once it exceeds one
                // second.
                return retryAfter.Delta.GetValueOrDefault(defaultRetryAfterDuration);
            }
            // This is reached when the header has neither a date nor a delta above one second.
            return defaultRetryAfterDuration;
        }
    }
}
