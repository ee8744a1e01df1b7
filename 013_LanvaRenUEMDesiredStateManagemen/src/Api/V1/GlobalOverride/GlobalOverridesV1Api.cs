/*
 * Wraps the create and delete calls of the global-overrides endpoint as synchronous and
 * asynchronous methods. Each constructor sets up three pieces of shared state: a merged
 * configuration, the synchronous and asynchronous clients, and the exception factory. When a
 * constructor builds its own ApiClient, it also installs a retry policy on it. Every operation
 * fills a RequestOptions with headers and a body or path value, sends it through the matching
 * client, and passes the response to the exception factory, throwing whatever the factory returns.
 * The retry policy retries server errors and timeouts with jittered backoff, and it can also wrap
 * an inner policy that waits out 429 responses.
 */
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.GlobalOverride;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Registry;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.GlobalOverride
{
    /// <summary>
    /// Represents Global Overrides V1 API.
    /// </summary>
    public class GlobalOverridesV1Api : IDisposable, IGlobalOverridesV1Api, IGlobalOverridesV1ApiAsync, IApiAccessor
    {
        /// <summary>
        /// The field starts as a delegate that always returns null, so no response becomes an
        /// exception until a constructor or the setter replaces it. Every constructor assigns the
        /// configuration's default factory.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalOverridesV1Api"/> class
        /// using Configuration object
        /// </summary>
        public GlobalOverridesV1Api() : this((string)null, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalOverridesV1Api"/> class
        /// using Configuration object
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">Set to true if you require the ability to retry after 429 response.</param>
        public GlobalOverridesV1Api(String basePath, ILogger<GlobalOverridesV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // The shared global configuration is merged with one that carries only the given base
            // path, and later requests and GetBasePath read the merged result. The parameterless
            // constructor reaches this point with a null base path.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );
            // One ApiClient serves as both the synchronous and the asynchronous client, so both
            // call styles share its logger, and Dispose releases that single instance.
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // The policy is built per instance from this constructor's logger and flag, so two
            // instances created with different supportRetryAfterStatus values keep separate retry
            // behaviour.
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalOverridesV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">Set to true if you require the ability to retry after 429 response.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public GlobalOverridesV1Api(Client.Configuration configuration, ILogger<GlobalOverridesV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // The check comes first, so nothing is merged or built from a null configuration.
            if (configuration == null) throw new ArgumentNullException("configuration");

            // The caller's full configuration is merged with the global instance here, including
            // the API keys that GetApiKeyWithPrefix reads later, not just a base path.
            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            this.ApiClient = new ApiClient(this.Configuration.BasePath, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalOverridesV1Api"/> class
        /// </summary>
        /// <param name="client"></param>
        /// <param name="handler"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">Set to true if you require the ability to retry after 429 response.</param>
        public GlobalOverridesV1Api(HttpClient client, HttpClientHandler handler = null, ILogger<GlobalOverridesV1Api> logger = null, bool supportRetryAfterStatus = false) : this(client, (string)null, handler, logger, supportRetryAfterStatus) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalOverridesV1Api"/> class
        /// </summary>
        /// <param name="client"></param>
        /// <param name="basePath"></param>
        /// <param name="handler"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">Set to true if you require the ability to retry after 429 response.</param>
        public GlobalOverridesV1Api(HttpClient client, String basePath, HttpClientHandler handler = null, ILogger<GlobalOverridesV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // The HttpClient is required but the handler may be null; both are handed unchanged to
            // the ApiClient constructor below.
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new Client.Configuration { BasePath = basePath }
            );

            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalOverridesV1Api"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="configuration"></param>
        /// <param name="handler"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">Set to true if you require the ability to retry after 429 response.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public GlobalOverridesV1Api(HttpClient client, Client.Configuration configuration, HttpClientHandler handler = null, ILogger<GlobalOverridesV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // Because configuration is checked before client, a call that passes null for both
            // reports the configuration argument.
            if (configuration == null) throw new ArgumentNullException("configuration");
            if (client == null) throw new ArgumentNullException("client");

            this.Configuration = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );

            this.ApiClient = new ApiClient(client, this.Configuration.BasePath, handler, logger);
            this.Client = this.ApiClient;
            this.AsynchronousClient = this.ApiClient;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalOverridesV1Api"/> class
        /// using synchronous and asynchronous clients and a configuration.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="asyncClient"></param>
        /// <param name="configuration"></param>
        /// <param name="logger"></param>
        /// <param name="supportRetryAfterStatus">Set to true if you require the ability to retry after 429 response.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public GlobalOverridesV1Api(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration, ILogger<GlobalOverridesV1Api> logger = null, bool supportRetryAfterStatus = false)
        {
            // All three arguments are required because nothing is built here: the given clients
            // and configuration are used exactly as passed, with no merge with the global
            // configuration.
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");
            
            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.Configuration.DefaultExceptionFactory;
            // This constructor does not assign ApiClient, so the retry policy is attached only if
            // the property already holds one. Otherwise the injected clients keep whatever retry
            // behaviour they carry.
            if (this.ApiClient != null)
            {
                ApiClient.AsyncRetryPolicy = GetDefaultPolicy(logger, supportRetryAfterStatus);
            }
        }

        /// <summary>
        /// Disposes resources if they were created by us
        /// </summary>
        public void Dispose()
        {
            // Only the ApiClient is disposed, and the null-conditional call makes Dispose a no-op
            // when it is unset. Clients passed to the interface constructor are therefore left to
            // their owner unless ApiClient has been assigned.
            this.ApiClient?.Dispose();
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
            // Returns the merged configuration's value, not the argument the constructor received.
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
                // A multicast delegate would run every factory but yield only the last one's
                // return value, so the getter refuses it. Every operation reads this property
                // after its request has been sent, so such an assignment makes each call throw
                // InvalidOperationException at that point.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set {
                // Any value is stored, including null, and a null factory disables the exception
                // check in every operation.
                _exceptionFactory = value;
            }
        }

        /// <summary>
        /// Creates a new global override 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Id of the UEM tenant</param>
        /// <param name="globalOverrideRequestModel">The request model</param>
        public void CreateGlobalOverride(Guid uemTenantUuid, GlobalOverrideRequestModel globalOverrideRequestModel)
        {
            // The ApiResponse is discarded; failures still surface because the WithHttpInfo method
            // throws whatever the exception factory produces.
            CreateGlobalOverrideWithHttpInfo(uemTenantUuid, globalOverrideRequestModel);
        }

        /// <summary>
        /// Creates a new global override 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Id of the UEM tenant</param>
        /// <param name="globalOverrideRequestModel">The request model</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<object> CreateGlobalOverrideWithHttpInfo(Guid uemTenantUuid, GlobalOverrideRequestModel globalOverrideRequestModel)
        {
            // verify the required parameter 'globalOverrideRequestModel' is set
            if (globalOverrideRequestModel == null)
                throw new ApiException(400, "Missing required parameter 'globalOverrideRequestModel' when calling GlobalOverridesV1Api->CreateGlobalOverride");

            // A new RequestOptions is created for each call, so headers added for one request
            // never leak into the next.
            Client.RequestOptions requestOptions = new Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/problem+json"
            };

            // The selector picks from the declared list, and the Content-Type header is added only
            // when it returns a non-null value.
            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) requestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            // Only application/problem+json is declared for Accept; as with Content-Type, a null
            // selection leaves the header out.
            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) requestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // header parameters
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid));

            // body parameters
            requestOptions.Data = globalOverrideRequestModel;

            // authentication (ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                // The key is looked up twice, once to test it and once to send it. When it is null
                // or empty, the request goes out without a DsmWrite header.
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request

            var response = this.Client.Post<Object>("/v1/global-overrides", requestOptions, this.Configuration);

            // The factory receives the operation name and the response. Whether a given status
            // code becomes an exception is decided there, not in this method; anything the factory
            // returns null for is returned to the caller.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("CreateGlobalOverride", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Creates a new global override 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Id of the UEM tenant</param>
        /// <param name="globalOverrideRequestModel">The request model</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task CreateGlobalOverrideAsync(Guid uemTenantUuid, GlobalOverrideRequestModel globalOverrideRequestModel, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // ConfigureAwait(false) lets the continuation run without the caller's synchronization
            // context. The response from the WithHttpInfo variant is dropped.
            await CreateGlobalOverrideWithHttpInfoAsync(uemTenantUuid, globalOverrideRequestModel, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a new global override 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Id of the UEM tenant</param>
        /// <param name="globalOverrideRequestModel">The request model</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<ApiResponse<Object>> CreateGlobalOverrideWithHttpInfoAsync(Guid uemTenantUuid, GlobalOverrideRequestModel globalOverrideRequestModel, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            // verify the required parameter 'globalOverrideRequestModel' is set
            if (globalOverrideRequestModel == null)
                throw new ApiException(400, "Missing required parameter 'globalOverrideRequestModel' when calling GlobalOverridesV1Api->CreateGlobalOverride");

            // Builds the same request as CreateGlobalOverrideWithHttpInfo, so a change to headers,
            // route or key handling must be made in both methods.
            Client.RequestOptions requestOptions = new Client.RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json"
            };
            String[] _accepts = new String[] {
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) requestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) requestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // header parameters
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid));

            // body parameters
            requestOptions.Data = globalOverrideRequestModel;

            // authentication (ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request

            var response = await this.AsynchronousClient.PostAsync<Object>("/v1/global-overrides", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // The cancellation token is passed only to PostAsync; once the response is back, the
            // factory check runs regardless of the token.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("CreateGlobalOverride", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Deletes global override 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Id of the UEM tenant</param>
        /// <param name="resourceUuid">Id of the resource to delete</param>
        public void DeleteGlobalOverride(Guid uemTenantUuid, Guid resourceUuid)
        {
            DeleteGlobalOverrideWithHttpInfo(uemTenantUuid, resourceUuid);
        }

        /// <summary>
        /// Deletes global override 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Id of the UEM tenant</param>
        /// <param name="resourceUuid">Id of the resource to delete</param>
        /// <returns>ApiResponse of Object(void)</returns>
        public ApiResponse<object> DeleteGlobalOverrideWithHttpInfo(Guid uemTenantUuid, Guid resourceUuid)
        {

            // Delete sends no body, so there is no required-parameter check. Both ids are Guids
            // and cannot be null, and a Guid.Empty value is still sent.
            Client.RequestOptions requestOptions = new Client.RequestOptions();

            // The content-type list is empty because there is no body. The header is added only if
            // the selector still returns something non-null for an empty list.
            String[] _contentTypes = new String[] {
            };
            String[] _accepts = new String[] {
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) requestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) requestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // path (resource-uuid)
            requestOptions.PathParameters.Add("resource-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(resourceUuid));

            // header parameters
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid));

            // authentication (ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                // Uses the same DsmWrite key lookup as the create operation; when the key is null
                // or empty, the delete request is sent without that header.
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request

            var response = this.Client.Delete<Object>("/v1/global-overrides/{resource-uuid}", requestOptions, this.Configuration);

            // The name "DeleteGlobalOverride" passed to the factory is what lets it tell which
            // operation produced the response.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("DeleteGlobalOverride", response);
                if (exception != null) throw exception;
            }

            return response;
        }

        /// <summary>
        /// Deletes global override 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Id of the UEM tenant</param>
        /// <param name="resourceUuid">Id of the resource to delete</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of void</returns>
        public async System.Threading.Tasks.Task DeleteGlobalOverrideAsync(Guid uemTenantUuid, Guid resourceUuid, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {
            await DeleteGlobalOverrideWithHttpInfoAsync(uemTenantUuid, resourceUuid, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes global override 
        /// </summary>
        /// <exception cref="LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="uemTenantUuid">Id of the UEM tenant</param>
        /// <param name="resourceUuid">Id of the resource to delete</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse</returns>
        public async System.Threading.Tasks.Task<ApiResponse<Object>> DeleteGlobalOverrideWithHttpInfoAsync(Guid uemTenantUuid, Guid resourceUuid, System.Threading.CancellationToken cancellationToken = default(CancellationToken))
        {

            // Mirrors DeleteGlobalOverrideWithHttpInfo. The resource id goes in as the
            // resource-uuid path parameter named in the route template, and the tenant id travels
            // only as a header.
            Client.RequestOptions requestOptions = new Client.RequestOptions();

            String[] _contentTypes = new String[] {
            };
            String[] _accepts = new String[] {
                "application/problem+json"
            };

            var localVarContentType = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarContentType != null) requestOptions.HeaderParameters.Add("Content-Type", localVarContentType);

            var localVarAccept = LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarAccept != null) requestOptions.HeaderParameters.Add("Accept", localVarAccept);

            // path (resource-uuid)
            requestOptions.PathParameters.Add("resource-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(resourceUuid));

            // header parameters
            requestOptions.HeaderParameters.Add("uem-tenant-uuid", LanvaRen.UEM.DesiredStateManagement.APIClient.Client.ClientUtils.ParameterToString(uemTenantUuid));

            // authentication (ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("DsmWrite")))
            {
                requestOptions.HeaderParameters.Add("DsmWrite", this.Configuration.GetApiKeyWithPrefix("DsmWrite"));
            }

            // make the HTTP request

            var response = await this.AsynchronousClient.DeleteAsync<Object>("/v1/global-overrides/{resource-uuid}", requestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            // As in the synchronous version, a null ExceptionFactory skips the check, and the
            // response is returned whatever its status.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("DeleteGlobalOverride", response);
                if (exception != null) throw exception;
            }

            return response;
        }


        /// <summary>
        /// Define a default resilient policy with various retry strategies.
        /// For example, see <a href="https://github.com/App-vNext/Polly/wiki/Retry#retry-forever-until-successful">Polly's retry strategies</a>.
        /// </summary>
        private static AsyncPolicy<HttpResponseMessage> GetDefaultPolicy(ILogger logger, bool supportRetryAfterStatus = false)
        {
            // Outer policy. It retries on HttpRequestException, on a TaskCanceledException
            // anywhere in the exception chain whose token reports no cancellation request, on
            // Polly timeout rejections, and on responses of 500 and above or equal to 408. For example, a
            // 500 or 503 is retried, while a 404 is returned as is. DecorrelatedJitterBackoffV2
            // yields three randomized, generally growing delays with a median first delay of one
            // second, so a call makes at most four attempts. Seeding from Environment.TickCount
            // gives instances created at different moments different delay sequences.
            var retryPolicy = Policy.Handle<HttpRequestException>()
                            .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested) // Retry timeout
                            .OrResult<HttpResponseMessage>(response=> ((int)response.StatusCode >= 500 || response.StatusCode == HttpStatusCode.RequestTimeout))
                            .Or<Polly.Timeout.TimeoutRejectedException>()
                            .WaitAndRetryAsync(Backoff.DecorrelatedJitterBackoffV2(medianFirstRetryDelay: TimeSpan.FromSeconds(1), retryCount: 3, seed: Environment.TickCount),
                            (result, timeSpan, retryCount, context) => {
                                        // The status code is null when an exception rather than a
                                        // response triggered the retry. TimeSpan.Seconds is the
                                        // whole-seconds component, so a 1.6 s delay logs as 1.
                                        logger?.LogInformation(
                                            "Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                                            result.Result?.StatusCode, timeSpan.Seconds, retryCount
                                        );
                                        return Task.CompletedTask; 
                                });

            // Without the flag, 429 responses meet none of the outer policy's conditions and go
            // straight back to the caller.
            if (!supportRetryAfterStatus)
            {
                return retryPolicy;
            }

            // Inner policy. It handles a null response or a 429 up to three times, and each wait
            // comes from GetRetryAfterDuration applied to the response that triggered it.
            var retryAfterPolicy = Policy.HandleResult<HttpResponseMessage>(response => response == null || response.StatusCode == (HttpStatusCode)429)
                            .WaitAndRetryAsync(3, 
                                    (retryCount, response, context) => TimeSpan.FromSeconds(GetRetryAfterDuration(response).TotalSeconds), 
                                    (result, timeSpan, retryCount, context) => {
                                    logger?.LogInformation(
                                                "Request failed with {0}. Waiting {1} before retry. Retry count {2}",
                                            result.Result?.StatusCode, timeSpan.Seconds, retryCount
                                    );
                                    return Task.CompletedTask;
                                });

            // WrapAsync makes retryPolicy the outer policy and retryAfterPolicy the inner one, so
            // each outer attempt runs the inner policy, which can make up to four calls itself: at
            // most 4 × 4 = 16 requests. A 429 still present after three inner retries passes
            // through the outer policy, which does not handle 429. A 503 returned inside goes
            // straight out to the outer policy for a backoff retry.
            return retryPolicy.WrapAsync(retryAfterPolicy);
        }


        /// <summary>
        /// Chooses the wait before retrying a 429: the Retry-After date or delta when usable,
        /// otherwise a 10-second default.
        /// </summary>
        private static TimeSpan GetRetryAfterDuration(DelegateResult<HttpResponseMessage> response)
        {
            // Default to 10 seconds
            var retryAfterDuration = TimeSpan.FromSeconds(10);

            // The null-conditional chain covers a DelegateResult that holds an exception instead
            // of a response, and a response without the header. Both fall back to 10 seconds.
            var retryAfterHeaderValue = response?.Result?.Headers?.RetryAfter;

            if (retryAfterHeaderValue == null)
            {
                return retryAfterDuration;
            }

            // Date form: a header naming a moment 30 seconds after the current UTC time yields a
            // wait of about 30 seconds.
            if (retryAfterHeaderValue.Date.HasValue)
            {
                return retryAfterHeaderValue.Date.Value - DateTime.UtcNow;
            }

            // Delta form: GetValueOrDefault supplies 10 seconds when Delta is absent, and that
            // value also passes the test and is returned. A delta of 5 seconds returns 5 seconds,
            // while a delta of 1 or 0 fails the strict comparison and falls back to 10 seconds.
            if (retryAfterHeaderValue.Delta.GetValueOrDefault(retryAfterDuration).TotalSeconds > 1)
            {
                return retryAfterHeaderValue.Delta.GetValueOrDefault(retryAfterDuration);
            }

            return retryAfterDuration;
        }
    }
}
