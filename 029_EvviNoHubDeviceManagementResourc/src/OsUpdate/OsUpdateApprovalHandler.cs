/*
 * Asks the device management server to approve operating-system updates by posting install
 * overrides. Device settings supply the host, user and device identifiers for the overrides URL.
 * Every request is turned into one SOFTWARE_UPDATE install override, and all of them are sent in a
 * single POST under a retry policy for transient and too-many-requests failures. The one response
 * decides the status of every request, so all of them are reported as queued or all as failed.
 */
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.DeviceManagementResources.Updates.Entities;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common;

namespace EvviNo.Hub.DeviceManagementResources.OsUpdate
{
  using EvviNo.Hub.DeviceManagementResources.Updates;
  
    /// <summary>
    /// OsUpdate Approve Handler
    /// </summary>
    public class OsUpdateApprovalHandler : IOsUpdateApprovalHandler
    {

        /// <summary>
        /// Format placeholders are the user UUID and the device ID; user u and device d give
        /// "/devicesgateway/users/u/devices/d/resources/overrides".
        /// </summary>
        private const string DsmOverrideUrl = "/devicesgateway/users/{0}/devices/{1}/resources/overrides";
        /// <summary>
        /// Metadata key under which each override carries its request's update identifier.
        /// </summary>
        private const string UpdateIdentifier = "update_identifier";
        /// <summary>
        /// Sent as the Source of every override this handler creates.
        /// </summary>
        private const string Hub = "HUB";
        private readonly IRestClient restClient;
        private readonly ILogger<OsUpdateApprovalHandler> logger;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OsUpdateApprovalHandler"/> class.
        /// </summary>
        /// <param name="deviceSettingsProvider">deviceSettingsProvider</param>
        /// <param name="client">DSM Rest client</param>
        /// <param name="logger">logger</param>
        public OsUpdateApprovalHandler(IDeviceSettingsProvider deviceSettingsProvider, IRestClient client, ILogger<OsUpdateApprovalHandler> logger)
        {
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.restClient = client;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<IEnumerable<OsUpdateApprovalResult>> ApproveOsUpdateAsync(IEnumerable<OsUpdateApprovalRequest> osUpdateApprovalRequest)
        {
            // An empty input returns an empty result with a warning and makes no server call.
            if (!osUpdateApprovalRequest.Any())
            {
                logger.LogWarning("No Osupdate Approval requests recieved.");
                return Enumerable.Empty<OsUpdateApprovalResult >();
            }

            // Settings are fetched outside the try block, so a failure here propagates to the
            // caller instead of becoming failed results.
            var settings = await deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
            var url = new UriBuilder("https://", settings.HostName)
            {
                Path = string.Format(DsmOverrideUrl, settings.UserUuid, settings.DeviceId),
            };

            HttpResponseMessage response;
            try
            {
                // A new policy is built on every call. The callback only logs the status, delay
                // and attempt number before each retry, and the retry behavior itself comes from
                // HubRetryPolicy.
                var policy = HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap((result, timespan, retryAttempt, context) =>
                {
                    this.logger.LogWarning("Updating Overrides failed with status '{StatusCode}' for url '{Url}'. Delaying for {Delay}ms, then making retry {RetryAttempt}.", result?.Result?.StatusCode, url, timespan.TotalMilliseconds, retryAttempt);
                    return Task.CompletedTask;
                });

                // Enum values are sent by their member names through ToString, and each override
                // keeps its request's UUID as the resource UUID.
                var overrides = osUpdateApprovalRequest.Select(x => new Entities.Override
                {
                    ResourceUuid = x.Uuid.ToString(),
                    Action = LanvaRen.UEM.DesiredStateManagement.Entity.Overrides.OverrideActionType.INSTALL,
                    OverrideType = LanvaRen.UEM.DesiredStateManagement.Entity.Overrides.OverrideType.GENERIC.ToString(),
                    ResourceType = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType.SOFTWARE_UPDATE.ToString(),
                    Target = "com.lanvaren.winrtdm",
                    Source = Hub,
                    MetaData = new Dictionary<string, string>{{ UpdateIdentifier, x.UpdateIdentifier} },
                }).ToList();

                var requestBody = new DsmOverrideRequest()
                {
                    Overrides = overrides
                };

                // The policy wraps the whole POST, so every retry resends the full batch of
                // overrides.
                response = await policy.ExecuteAsync(
                    () => this.restClient.PostAsJsonAsync(url.ToString(), requestBody)).ConfigureAwait(false);

                // Only 200, 202 and 204 count as success; any other status, even another 2xx code
                // such as 201, marks every request as failed.
                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted || response.StatusCode == HttpStatusCode.NoContent)
                {
                    this.logger.LogDebug("Successfully updated overrides for OsUpdate Approval - {@OsUpdateApprovalRequest}", osUpdateApprovalRequest);
                    // The results are a deferred Select over the input, so each enumeration builds
                    // new result objects from the current request sequence.
                    return osUpdateApprovalRequest.Select(x => new OsUpdateApprovalResult
                    {
                        Uuid = x.Uuid,
                        UpdateIdentifier = x.UpdateIdentifier,
                        Status = OsUpdateApprovalValidationStatusCode.OsUpdateQueueForApproval
                    });
                }
                else
                {
                    // The response body is read only to log it next to the URL and the request
                    // body.
                    this.logger.LogError("Updating Overrides failed with status '{StatusCode}' for OsUpdate Approval -  '{@OsUpdateApprovalRequest}. URL - {Url}, body - {@RequestBody}. Response - {@ResponseBody}", response.StatusCode, osUpdateApprovalRequest, url, requestBody, await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    return osUpdateApprovalRequest.Select(x => new OsUpdateApprovalResult
                    {
                        Uuid = x.Uuid,
                        UpdateIdentifier = x.UpdateIdentifier,
                        Status = OsUpdateApprovalValidationStatusCode.OsUpdateQueueForApprovalFailed,
                        Description = $"Override API call for OsUpdate Approval failed with Status Code - {response.StatusCode}",
                    });
                }
            }
            catch (Exception ex)
            {
                // Exceptions from building the request, the POST or the policy land here, and each
                // request reports ex.Message as its description.
                this.logger.LogError(ex, "Override failed failed for url: {DSMURL}. Osupdate Approval Requests : {@OsUpdateApprovalRequest}", url, osUpdateApprovalRequest);

                return osUpdateApprovalRequest.Select(x => new OsUpdateApprovalResult
                {
                    Uuid = x.Uuid,
                    UpdateIdentifier = x.UpdateIdentifier,
                    Status = OsUpdateApprovalValidationStatusCode.OsUpdateQueueForApprovalFailed,
                    Description = ex.Message
                });
            }
        }
    }
}
