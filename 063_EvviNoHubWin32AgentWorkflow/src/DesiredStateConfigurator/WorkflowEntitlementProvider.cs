/*
 * Asks the devices gateway which workflows this device is entitled to by POSTing an empty object
 * to the entitlements query URL under the shared Hub retry policy. A 200 response is deserialized
 * into Resources. If that payload has the DSM feature flag set, the result becomes a failure
 * marked MarkToSkip, which callers can tell apart from an error. Every other status and every
 * exception ends in a failed Result with an empty Resources.
 */
using VELVEREN.Win32.Unified.Rest;
using Polly;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    /// <summary>
    /// Provides definitions of entitled workflows from Hub
    /// </summary>
    public class WorkflowEntitlementProvider : IMetadataProvider
    {
        private const string WORKFLOWMETADATAURL = "/devicesgateway/devices/{0}/entitlements/query";
        private readonly IUemSecureRestClient restClient;
        private readonly ILogger<WorkflowEntitlementProvider> logger;

        public WorkflowEntitlementProvider(IUemSecureRestClient restClient, ILogger<WorkflowEntitlementProvider> logger)
        {
            this.restClient = restClient;
            this.logger = logger;
        }

        /// <summary>
        /// Provides a definition of entitled workflows from Hub.
        /// </summary>
        /// <param name="settings">Hub device settings</param>
        /// <returns></returns>
        public async Task<Result<Resources>> ProvideAsync(DeviceSettings settings)
        {
            // The URL is built outside the try so the catch can log it. A null DeviceId leaves an
            // empty segment, giving a path ending in devices//entitlements/query.
            var url = $"https://{settings.HostName}" + string.Format(WORKFLOWMETADATAURL, settings?.DeviceId ?? string.Empty);
            try
            {
                // The callback only logs each retry and returns a completed task, because the
                // shared policy takes an asynchronous delegate.
                var retryPolicy = HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap((result, timespan, retryAttempt, context) =>
                {
                    logger.LogWarning("Getting entitlements failed with status '{StatusCode}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.", result?.Result?.StatusCode, timespan.TotalMilliseconds, retryAttempt);
                    return Task.CompletedTask;
                });

                // An empty object is sent as the body, so the device id in the path is the only
                // selector.
                var response = await retryPolicy.ExecuteAsync(() => this.restClient.PostAsJsonAsync(url, new object())).ConfigureAwait(false);

                var content = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // Only an exact 200 counts as success here, so another 2xx status such as 204 goes
                // to the error branch.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var resources = new JsonSerializer().Deserialize<Resources>(content);
                    // A null deserialized payload skips this check and is returned as a successful
                    // Result holding null.
                    if(resources != null && resources.IsDsmFeatureFlagEnabled)
                    {
                        logger.LogInformation("Dsm feature flag is enabled:  {Url}", url);
                        return Result.Fail(new Resources(), new ErrorInformation(ResultErrorCode.MarkToSkip, "Dsm feature flag is enabled"));
                    }

                    return Result.Ok(resources);
                }
                else
                {
                    this.logger.LogError("Getting entitlements failed with status '{StatusCode}' and the content is '{Content}'.", response.StatusCode, content);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Workflow metadata fetch failed for url : {WorkflowMetadataUrl}.", url);
            }

            // This line is reached after a non-200 status or any caught exception.
            return Result.Fail(new Resources());
        }
    }
}
