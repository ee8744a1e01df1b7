/*
 * Wraps two endpoints of the entitled-overrides service: a tenant-wide bulk delete, and an add for
 * one user's device. Each comes in a void form and a response-returning form, both synchronous and
 * asynchronous. The void methods delegate to the WithHttpInfo methods, which check the body, fill
 * a fresh RequestOptions with negotiation headers, the tenant header, path parameters and the
 * optional DsmWrite key, post through the stored client, and finally let ExceptionFactory turn the
 * response into an exception. Every constructor attaches the policy from GetDefaultPolicy to an
 * ApiClient when one is available, and GetRetryAfterDuration supplies the wait for 429 retries.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Contrib.WaitAndRetry;
using JsonSubTypes;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.EntitledOverrides;
namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.EntitledOverrides
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class EntitledOverridesV1Api : IDisposable, IEntitledOverridesV1Api, IEntitledOverridesV1ApiAsync, IApiAccessor
    {
        /// <summary>
        /// Merges the global configuration with one that sets only basePath, then builds a single
        /// ApiClient for the merged base path. The parameterless constructor reaches this overload
        /// with a null basePath through its string cast, which picks it over the Configuration
        /// overload.
        /// </summary>
        public EntitledOverridesV1Api(string basePath,
            ILogger<EntitledOverridesV1Api> logger = default,
            bool supportRetryAfterStatus = false)
        {
            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration {BasePath = basePath});
            ApiClient = new ApiClient(Configuration.BasePath, logger);

            // One ApiClient object backs both the synchronous and asynchronous paths, so disposing
            // ApiClient releases the client used by both.
            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            // Replaces the field's initial factory, which returns null for every response and so
            // never throws, with the configuration's default factory; callers may swap it
            // afterwards.
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // Set after the ApiClient exists because the policy is stored on that instance; with
            // supportRetryAfterStatus true the policy also retries 429 and null responses.
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitledOverridesV1Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger">The Microsoft Extensions Logger</param>
        /// <returns></returns>
        public EntitledOverridesV1Api(Client.Configuration configuration,
            ILogger<EntitledOverridesV1Api> logger = default,
            bool supportRetryAfterStatus = false)
        {
            // Rejected before the merge, so a null configuration never reaches
            // MergeConfigurations.
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance, 
                configuration);
            ApiClient = new ApiClient(Configuration.BasePath, logger);
            
            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitledOverridesV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        /// <returns></returns>
        public EntitledOverridesV1Api(ISynchronousClient client,
            IAsynchronousClient asyncClient,
            IReadableConfiguration configuration,
            ILogger<EntitledOverridesV1Api> logger = default,
            bool supportRetryAfterStatus = false)
        {
            // All three arguments are stored exactly as given: no merge with the global
            // configuration happens here, and no ApiClient is created.
            if (client == null) throw new ArgumentNullException(nameof(client));
            if (asyncClient == null) throw new ArgumentNullException(nameof(asyncClient));
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));

            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // The policy can only be attached when the async client is a concrete ApiClient; other
            // IAsynchronousClient implementations keep their own behaviour. The ApiClient property
            // stays null on this path, so Dispose does nothing for instances built this way.
            if (asyncClient is ApiClient apiClient)
                apiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitledOverridesV1Api"/> class
        /// </summary>
        /// <returns></returns>
        public EntitledOverridesV1Api() : this((string) null, null, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitledOverridesV1Api"/> class
        /// using HttpClient and HttpClientHandler
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler</param>
        /// <param name="logger">The Microsoft Extensions Logger</param>
        /// <returns></returns>
        public EntitledOverridesV1Api(
            HttpClient client,
            HttpClientHandler handler = default,
            ILogger<EntitledOverridesV1Api> logger = default,
            bool supportRetryAfterStatus = false) : this(client, (string) null, handler, logger, supportRetryAfterStatus)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitledOverridesV1Api"/> class
        /// using HttpClient and HttpClientHandler
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="basePath">The base path</param>
        /// <param name="handler">An optional instance of HttpClientHandler</param>
        /// <param name="logger">The Microsoft Extensions Logger</param>
        /// <returns></returns>
        public EntitledOverridesV1Api(
            HttpClient client,
            string basePath,
            HttpClientHandler handler = default,
            ILogger<EntitledOverridesV1Api> logger = default,
            bool supportRetryAfterStatus = false)
        {
            // Only the HttpClient is required; a null handler or logger is passed through to
            // ApiClient as is.
            if (client == null) throw new ArgumentNullException(nameof(client));

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath });
            // Wraps the caller's HttpClient instead of letting ApiClient create its own; the base
            // path comes from the merged configuration, not directly from the basePath argument.
            ApiClient = new ApiClient(client, Configuration.BasePath, handler, logger);
            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitledOverridesV1Api"/> class
        /// using HttpClient and HttpClientHandler
        /// </summary>
        /// <param name="client">An instance of HttpClient</param>
        /// <param name="handler">An optional instance of HttpClientHandler</param>
        /// <param name="configuration">An instance of Configuration</param>
        /// <param name="logger">The Microsoft Extensions Logger</param>
        /// <returns></returns>
        public EntitledOverridesV1Api(
            HttpClient client,
            Client.Configuration configuration,
            HttpClientHandler handler = default,
            ILogger<EntitledOverridesV1Api> logger = default,
            bool supportRetryAfterStatus = false)
        {
            // Configuration is checked before client, so when both are null the exception names
            // configuration.
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            if (client == null) throw new ArgumentNullException(nameof(client));

            Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration);
            ApiClient = new ApiClient(client, Configuration.BasePath, handler, logger);
            this.Client = ApiClient;
            this.AsynchronousClient = ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }
        
        /// <summary>
        /// The null-conditional call matters for the constructor taking client interfaces, which
        /// never sets ApiClient.
        /// </summary>
        public void Dispose() => ApiClient?.Dispose();
        
        /// <summary>
        /// Provides a factory method hook for the creation of exceptions.
        /// </summary>
        public Client.ExceptionFactory ExceptionFactory
        {
            get
            {
                // The factory's single return value decides whether a response becomes an
                // exception. With several subscribers only the last return value would be seen, so
                // a multicast delegate is rejected on every read, including the two reads each
                // request makes.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }
        /// <summary>
        /// Initial value maps every call to null, so no response would become an exception; every
        /// constructor overwrites it with the configuration's default factory.
        /// </summary>
        private Client.ExceptionFactory _exceptionFactory = (name, response) => null;
        public ApiClient ApiClient { get; set; }
        /// <summary>
        /// Client and AsynchronousClient are read on every request, so replacing them after
        /// construction redirects later calls, while the retry policy stays on whichever ApiClient
        /// it was set on.
        /// </summary>
        public IAsynchronousClient AsynchronousClient { get; set; }
        public ISynchronousClient Client { get; set; }

        /// <summary>
        /// Returns the base path of the current Configuration, which for the merging constructors
        /// is the merged value.
        /// </summary>
        public String GetBasePath() => Configuration.BasePath;

        /// <summary>
        /// Read at request time for the DsmWrite key and handed to the client with every post, so
        /// changes made after construction affect later requests.
        /// </summary>
        public IReadableConfiguration Configuration { get; set; }

        /// <summary>
        /// Bulk Deletes a list of entitled resources
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">uem tenant uuid</param>
        /// <param name="bulkDeleteEntitledOverridesRequestModel"></param>
        /// <returns></returns>
        public void BulkDeleteEntitledOverrides(Guid uemTenantUuid, BulkDeleteEntitledOverridesRequestModel bulkDeleteEntitledOverridesRequestModel)
        {
            // Discards the ApiResponse; failures surface only as exceptions thrown by the inner
            // call or by ExceptionFactory.
            BulkDeleteEntitledOverridesWithHttpInfo(uemTenantUuid, bulkDeleteEntitledOverridesRequestModel);
        }

        /// <summary>
        /// Bulk Deletes a list of entitled resources
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">uem tenant uuid</param>
        /// <param name="bulkDeleteEntitledOverridesRequestModel"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<object> BulkDeleteEntitledOverridesWithHttpInfo(Guid uemTenantUuid, BulkDeleteEntitledOverridesRequestModel bulkDeleteEntitledOverridesRequestModel)
        {
            // verify the required parameter 'bulkDeleteEntitledOverridesRequestModel' is set
            if (bulkDeleteEntitledOverridesRequestModel == null)
                throw new ApiException(400, "Missing required parameter 'bulkDeleteEntitledOverridesRequestModel' when calling EntitledOverridesV1Api->BulkDeleteEntitledOverrides");

            // A new RequestOptions for each call keeps headers, path parameters and body from
            // carrying over between requests.
            Client.RequestOptions requestOptions = new Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };

            // to determine the Content-Type header
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            // The header is added only when the selection yields a value; it describes the JSON
            // body assigned to Data below.
            if (localVarHttpContentType != null) requestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            string[] _accepts = new string[] {
                "application/json","application/problem+json"
            };


            // to determine the Accept header
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            // The Accept list includes application/problem+json so that error bodies in that
            // format are also accepted.
            if (localVarHttpHeaderAccept != null)
                requestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // The tenant travels as a header, not in the path; ParameterToString converts the Guid
            // to its string form.
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            // Data holds the model object itself; serialising it is left to the client.
            requestOptions.Data = bulkDeleteEntitledOverridesRequestModel;
            
            // DsmWrite is sent only when a non-empty key, including any configured prefix, exists;
            // otherwise the request goes out without it. The lookup runs twice, once to test and
            // once to add.
            if (!String.IsNullOrEmpty(Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var response = this.Client.Post<object>("/v1/entitled-overrides-delete", requestOptions, this.Configuration);

            // Reading ExceptionFactory goes through the getter, so a multicast factory throws
            // InvalidOperationException here, after the request has already been sent.
            if (ExceptionFactory != null)
            {
                // The operation name is passed so the factory can label the failure; a null result
                // means the response is returned to the caller whatever its status.
                Exception exception = ExceptionFactory("BulkDeleteEntitledOverrides", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Bulk Deletes a list of entitled resources
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">uem tenant uuid</param>
        /// <param name="bulkDeleteEntitledOverridesRequestModel"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task BulkDeleteEntitledOverridesAsync(Guid uemTenantUuid, BulkDeleteEntitledOverridesRequestModel bulkDeleteEntitledOverridesRequestModel, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context; the response is awaited and then dropped.
            await BulkDeleteEntitledOverridesWithHttpInfoAsync(uemTenantUuid, bulkDeleteEntitledOverridesRequestModel, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Bulk Deletes a list of entitled resources
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">uem tenant uuid</param>
        /// <param name="bulkDeleteEntitledOverridesRequestModel"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<ApiResponse<object>> BulkDeleteEntitledOverridesWithHttpInfoAsync(Guid uemTenantUuid, BulkDeleteEntitledOverridesRequestModel bulkDeleteEntitledOverridesRequestModel, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // verify the required parameter 'bulkDeleteEntitledOverridesRequestModel' is set
            if (bulkDeleteEntitledOverridesRequestModel == null)
                throw new ApiException(400, "Missing required parameter 'bulkDeleteEntitledOverridesRequestModel' when calling EntitledOverridesV1Api->BulkDeleteEntitledOverrides");

            // Built the same way as the synchronous path; only the send differs, which takes the
            // caller's cancellation token.
            Client.RequestOptions requestOptions = new Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };

            // to determine the Content-Type header
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) requestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            string[] _accepts = new string[] {
                "application/json","application/problem+json"
            };


            // to determine the Accept header
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null)
                requestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            requestOptions.Data = bulkDeleteEntitledOverridesRequestModel;
            
            // Same rule as the synchronous call: the header is present only when a non-empty
            // DsmWrite key is configured.
            if (!String.IsNullOrEmpty(Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var response = await AsynchronousClient.PostAsync<object>("/v1/entitled-overrides-delete", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // Same conversion as the synchronous path, applied once the awaited post has produced
            // a response.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("BulkDeleteEntitledOverrides", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Add Entitled Resources
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User uuid</param>
        /// <param name="deviceUuid">Device Uuid</param>
        /// <param name="uemTenantUuid">uem tenant uuid</param>
        /// <param name="entitledOverridesRequest"></param>
        /// <returns></returns>
        public void EntitledOverrideResources(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, EntitledOverridesRequest entitledOverridesRequest)
        {
            // Discards the ApiResponse; failures surface only as exceptions from the inner call.
            EntitledOverrideResourcesWithHttpInfo(userUuid, deviceUuid, uemTenantUuid, entitledOverridesRequest);
        }

        /// <summary>
        /// Add Entitled Resources
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User uuid</param>
        /// <param name="deviceUuid">Device Uuid</param>
        /// <param name="uemTenantUuid">uem tenant uuid</param>
        /// <param name="entitledOverridesRequest"></param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<object> EntitledOverrideResourcesWithHttpInfo(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, EntitledOverridesRequest entitledOverridesRequest)
        {
            // verify the required parameter 'entitledOverridesRequest' is set
            if (entitledOverridesRequest == null)
                throw new ApiException(400, "Missing required parameter 'entitledOverridesRequest' when calling EntitledOverridesV1Api->EntitledOverrideResources");

            // Unlike the bulk delete, this request also fills path parameters, so it needs its own
            // RequestOptions.
            Client.RequestOptions requestOptions = new Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };

            // to determine the Content-Type header
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) requestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            string[] _accepts = new string[] {
                "application/json","application/problem+json"
            };


            // to determine the Accept header
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null)
                requestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // The keys are the names of the {user-uuid} and {device-uuid} placeholders in the path
            // template below; a key that does not match leaves its placeholder unfilled.
            requestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid)); // path parameter
            requestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid)); // path parameter
            // The tenant still goes in a header even though the user and device are identified in
            // the path.
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            requestOptions.Data = entitledOverridesRequest;
            
            // The header is added only when a non-empty DsmWrite key is configured.
            if (!String.IsNullOrEmpty(Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var response = this.Client.Post<object>("/v1/users/{user-uuid}/devices/{device-uuid}/resources/entitled-overrides", requestOptions, this.Configuration);

            // Same conversion step as the bulk delete, labelled EntitledOverrideResources so the
            // factory can tell the two operations apart.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("EntitledOverrideResources", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Add Entitled Resources
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User uuid</param>
        /// <param name="deviceUuid">Device Uuid</param>
        /// <param name="uemTenantUuid">uem tenant uuid</param>
        /// <param name="entitledOverridesRequest"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task EntitledOverrideResourcesAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, EntitledOverridesRequest entitledOverridesRequest, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // Awaits the response-returning variant and drops its result.
            await EntitledOverrideResourcesWithHttpInfoAsync(userUuid, deviceUuid, uemTenantUuid, entitledOverridesRequest, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Add Entitled Resources
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="userUuid">User uuid</param>
        /// <param name="deviceUuid">Device Uuid</param>
        /// <param name="uemTenantUuid">uem tenant uuid</param>
        /// <param name="entitledOverridesRequest"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<ApiResponse<object>> EntitledOverrideResourcesWithHttpInfoAsync(Guid userUuid, Guid deviceUuid, Guid uemTenantUuid, EntitledOverridesRequest entitledOverridesRequest, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // verify the required parameter 'entitledOverridesRequest' is set
            if (entitledOverridesRequest == null)
                throw new ApiException(400, "Missing required parameter 'entitledOverridesRequest' when calling EntitledOverridesV1Api->EntitledOverrideResources");

            // Mirrors the synchronous request construction so both paths send identical headers,
            // path values and body.
            Client.RequestOptions requestOptions = new Client.RequestOptions();

            string[] _contentTypes = new string[] {
                "application/json"
            };

            // to determine the Content-Type header
            string localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) requestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            string[] _accepts = new string[] {
                "application/json","application/problem+json"
            };


            // to determine the Accept header
            string localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null)
                requestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // Same placeholder names as the synchronous path; the two must stay in step with the
            // template string.
            requestOptions.PathParameters.Add("user-uuid", ClientUtils.ParameterToString(userUuid)); // path parameter
            requestOptions.PathParameters.Add("device-uuid", ClientUtils.ParameterToString(deviceUuid)); // path parameter
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", ClientUtils.ParameterToString(uemTenantUuid)); // header parameter
            requestOptions.Data = entitledOverridesRequest;
            
            if (!String.IsNullOrEmpty(Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request
            var response = await AsynchronousClient.PostAsync<object>("/v1/users/{user-uuid}/devices/{device-uuid}/resources/entitled-overrides", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // A null result from the factory lets the response, whatever its status, reach the
            // caller.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("EntitledOverrideResources", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Builds the policy stored on ApiClient.AsyncRetryPolicy: a jittered-backoff retry for
        /// transport failures and server errors, optionally wrapped around a Retry-After-driven
        /// retry for 429 responses.
        /// </summary>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            // Retries HttpRequestException, a TaskCanceledException (including one found as an
            // inner exception) whose token reports no cancellation request, Polly
            // TimeoutRejectedException, and responses with status 500 or above, or 408. For example,
            // 500, 502 or 503 is retried, while any other 4xx is returned as is.
            // DecorrelatedJitterBackoffV2 yields three delays with a one-second median first
            // delay, seeded from Environment.TickCount, giving at most 4 attempts.
            var defaultPolicy =
                Policy
                    .Handle<HttpRequestException>()
                    .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested) // Gateway timeout
                    .OrResult<HttpResponseMessage>(response =>
                        (int) response.StatusCode >= 500 || // Server error
                        response.StatusCode == HttpStatusCode.RequestTimeout) // Request timeout
                    .Or<Polly.Timeout.TimeoutRejectedException>() // Server timeout
                    .WaitAndRetryAsync(Backoff.DecorrelatedJitterBackoffV2(TimeSpan.FromSeconds(1), 3, Environment.TickCount),
                        onRetryAsync: (result, timeSpan, retryCount, context) =>
                        {
                            // result.Result is null when the failure was an exception, so the
                            // status logs as empty in that case; retryCount is 1 on the first
                            // retry.
                            logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                                result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                            return Task.CompletedTask;
                        });

            // Without the flag, a 429 is neither in the outer handle set nor covered elsewhere, so
            // it is returned after one attempt.
            if (supportRetryAfterStatus)
            {
                // Handles only a null response or status 429; any other status, or an exception,
                // passes straight through to the outer policy.
                var retryAfterPolicy = Policy.HandleResult<HttpResponseMessage>(
                        response => response == null || response.StatusCode == (HttpStatusCode) 429)
                    .WaitAndRetryAsync(3, (retryCount, response, context) =>
                        {
                            // The wait comes from the failed response's Retry-After header, so
                            // each of the three retries may wait a different length.
                            var retryAfter = GetRetryAfterDuration(response);
                            return TimeSpan.FromSeconds(retryAfter.TotalSeconds);
                        },
                        onRetryAsync: (result, timeSpan, retryCount, context) =>
                        {
                            // Uses the same message format as the outer policy, so the two retry
                            // loops differ in the log only by the status and wait shown.
                            logger?.LogInformation("Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                                result.Result?.StatusCode, timeSpan.Seconds, retryCount);
                            return Task.CompletedTask;
                        });

                // defaultPolicy is the outer policy, so each outer attempt runs the inner 429
                // policy with up to 4 tries, and a 429 still left after those is returned because
                // the outer policy does not handle it. Worst case, if every outer attempt sees
                // three 429s followed by a 502, that is 4 × 4 = 16 HTTP calls.
                return defaultPolicy.WrapAsync(retryAfterPolicy);
            }

            // Returned unwrapped when supportRetryAfterStatus is false, so 429 responses reach the
            // caller after a single attempt.
            return defaultPolicy;
        }

        /// <summary>
        /// Get the RetryAfter Timespan
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            // Used when the header is absent, when the DelegateResult carries an exception rather
            // than a response, or when the delta is one second or less.
            var defaultInterval = TimeSpan.FromSeconds(10);
            var retryAfter = response?.Result?.Headers?.RetryAfter;
            if (retryAfter == null)
                return defaultInterval;
            // An absolute Retry-After date becomes a wait relative to the current UTC time; for
            // example, a date 30 seconds ahead gives about 30 seconds.
            if (retryAfter.Date.HasValue)
            {
                return retryAfter.Date.Value - DateTime.UtcNow;
            }

            // A delta above one second is used as sent: Retry-After: 5 gives 5 seconds, while
            // Retry-After: 1 or 0 falls through to 10 seconds. GetValueOrDefault also covers a
            // header that carries neither a date nor a delta.
            if (retryAfter.Delta.GetValueOrDefault(defaultInterval).TotalSeconds > 1)
            {
                return retryAfter.Delta.GetValueOrDefault(defaultInterval);
            }

            return defaultInterval;
        }
    }
}
