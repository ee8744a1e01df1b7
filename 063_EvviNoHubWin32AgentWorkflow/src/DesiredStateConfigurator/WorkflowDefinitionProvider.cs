/*
 * Loads the definitions of a set of workflows from the devices gateway in a single POST request.
 * ProvideAsync collects the workflow ids from the given resources and attaches a token from
 * IAccessTokenProvider. It sends the request under a Polly retry policy for transient server
 * errors and client timeouts, then wraps the deserialized list in a Result. Error statuses and
 * exceptions are logged and become a failed Result carrying an empty list, so callers check the
 * Result rather than catching exceptions.
 */
using VELVEREN.Win32.Unified.Rest;
using Core.Model;
using Core.Provider;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using JsonSerializer = EvviNo.Hub.Win32Agent.Common.Serializer.JsonSerializer;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    /// <summary>
    /// Provides access to Hubs cache of workflow definitions
    /// </summary>
    public class WorkflowDefinitionProvider : IDefinitionProvider
    {
        /// <summary>
        /// The single placeholder takes the device id string from the settings unchanged.
        /// </summary>
        private const string WORKFLOWDEFINITIONURL = "/devicesgateway/devices/{0}/workflows/query";
        /// <summary>
        /// Retry delays are 2, 4 and 8 seconds, allowing up to four requests in total.
        /// </summary>
        private const int RetryAttempts = 3;
        private const int RetryTimeSpan = 2;
        private readonly IUemSecureRestClient restClient;
        private readonly ILogger<WorkflowDefinitionProvider> logger;
        private readonly IAccessTokenProvider accessTokenProvider;

        public WorkflowDefinitionProvider(IUemSecureRestClient restClient, ILogger<WorkflowDefinitionProvider> logger, IAccessTokenProvider accessTokenProvider)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            this.restClient = restClient;
            this.logger = logger;
            this.accessTokenProvider = accessTokenProvider;
        }

        /// <summary>
        /// Provides a list of workflow definitions
        /// </summary>
        /// <param name="workflowMetadata"> selector for definitions to load</param>
        /// <param name="deviceSettings">Hub device settings</param>
        /// <returns></returns>
        public async Task<Result<IEnumerable<WorkflowDefinition>>> ProvideAsync(IEnumerable<WorkflowResource> workflowMetadata, DeviceSettings deviceSettings)
        {
            try
            {
                var url = UrlHelper.BuildUrlWithPort(deviceSettings.HostName, UrlHelper.Scheme_HTTPS);
                url.Path = string.Format(WORKFLOWDEFINITIONURL, deviceSettings.DeviceId);

                // A null token is sent as a null AccessToken field, and the request still goes
                // out.
                AccessToken accessToken = await accessTokenProvider.GetTokenAsync();
                // WorkflowUuids is a lazy projection of workflowMetadata. It is enumerated when
                // the body is serialized and again for each log call, so workflowMetadata must
                // support being enumerated more than once.
                var body = new WorkflowBulkRequest { WorkflowUuids = workflowMetadata.Select(metadata => metadata.ResourceId), AccessToken = accessToken?.Token };

                this.logger.LogDebug("Load definitions for workflows : {@WorkflowUuids}", workflowMetadata.Select(m => m.ResourceId));

                // Only 500, 503 and 504 responses and HttpClient timeouts are retried. A 4xx
                // status returns at once and reaches the error branch below.
                var response = await Policy
                    .HandleResult<HttpResponseMessage>(message => message.StatusCode == HttpStatusCode.InternalServerError
                       || message.StatusCode == HttpStatusCode.GatewayTimeout
                       || message.StatusCode == HttpStatusCode.ServiceUnavailable)
                    .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested) // Polly doesn't retry on HttpClient's timeout (HttpClient.Timeout).
                    .WaitAndRetryAsync(RetryAttempts, retryAttempt => TimeSpan.FromSeconds(Math.Pow(RetryTimeSpan, retryAttempt)), (result, timespan, retryAttempt, context) =>
                    {
                        logger.LogWarning("Getting workflow definitions failed with status '{StatusCode}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.", result.Result?.StatusCode, timespan.TotalMilliseconds, retryAttempt);
                    })
                    .ExecuteAsync(() => this.restClient.PostAsJsonAsync(url.ToString(), body))
                    .ConfigureAwait(false);

                var content = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    // A deserialization error goes to the catch and becomes a failed Result.
                    return Result.Ok(new JsonSerializer().Deserialize<IEnumerable<WorkflowDefinition>>(content));
                }
                else
                {
                    this.logger.LogError("Getting workflow definitions failed with status '{StatusCode}' and the content is '{Content}'.", response.StatusCode, content);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Workflow definition fetch failed for workflows : {@WorkflowUuids}", workflowMetadata.Select(m => m.ResourceId));
            }

            // This line is reached after an error status or any caught exception. The empty list
            // lets callers iterate the value without checking for null.
            return Result.Fail<IEnumerable<WorkflowDefinition>>(Enumerable.Empty<WorkflowDefinition>());
        }
    }
}
