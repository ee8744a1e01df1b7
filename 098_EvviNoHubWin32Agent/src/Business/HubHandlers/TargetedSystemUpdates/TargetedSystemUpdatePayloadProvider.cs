/*
 * Fetches the details of targeted system updates from the hub's devices gateway for a batch of
 * update UUID and deployment version UUID pairs. It reads the device's host name and ID, builds
 * the query URL and attaches an access token if one can be obtained. The request is posted through
 * a retry policy that covers transient failures and too-many-requests responses. Any failure
 * yields a failed Result carrying an empty list rather than an exception.
 */
using LanvaRen.UEM.DesiredStateManagement;
using LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Win32Agent.Business.Requests.TargetedSystemUpdates;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace EvviNo.Hub.Win32Agent.Business.HubHandlers.TargetedSystemUpdates
{
    public class TargetedSystemUpdatePayloadProvider : ITargetedSystemUpdatePayloadProvider
    {
        private readonly IUemSecureRestClient restClient;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly ILogger<TargetedSystemUpdatePayloadProvider> logger;
        private readonly Core.Provider.IAccessTokenProvider accessTokenProvider;

        public TargetedSystemUpdatePayloadProvider(
            IUemSecureRestClient restClient,
            IDeviceSettingsProvider deviceSettingsProvider,
            ILogger<TargetedSystemUpdatePayloadProvider> logger,
            Core.Provider.IAccessTokenProvider accessTokenProvider)
        {
            this.restClient = restClient;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.logger = logger;
            this.accessTokenProvider = accessTokenProvider;
        }

        public async Task<Result<List<TargetedSystemUpdateDetails>>> GetTargetedSystemUpdatePayloadAsync(IList<(Guid TargetedSystemUpdateUuid, Guid DeploymentVersionUuid)> targetedSystemUpdateIdentifiers)
        {
            try
            {
                var deviceSettings = await deviceSettingsProvider.ProvideDeviceSettingsWithOnlyDeviceDetailsAsync().ConfigureAwait(false);
                // The host name and device ID form the URL. A blank host, a null or empty ID, or
                // an ID equal to EmptyGuidString (ignoring case) stops the call before any request
                // is sent.
                if (string.IsNullOrWhiteSpace(deviceSettings.HostName) ||
                    deviceSettings.DeviceId == null ||
                    deviceSettings.DeviceId.Length == 0 ||
                    string.Equals(deviceSettings.DeviceId, EvviNo.Hub.Common.Constants.EmptyGuidString, StringComparison.OrdinalIgnoreCase))
                {
                    logger.LogError("Targeted system update metadata fetch failed as host name or device UUID is not able to be obtained.");
                    return Result.Fail<List<TargetedSystemUpdateDetails>>(new List<TargetedSystemUpdateDetails>(0));
                }

                // The URL joins the host with the devices gateway query path for this device ID,
                // which is inserted as it is, without escaping.
                var url = $"https://{deviceSettings.HostName}{string.Format("/devicesgateway/devices/{0}/targeted-system-updates/query", deviceSettings.DeviceId)}";

                Core.Model.AccessToken accessToken = null;

                // A token failure only logs a warning; the request is still sent, with AccessToken
                // left null in the body.
                try
                {
                    accessToken = await accessTokenProvider.GetTokenAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Error while fetching access token.");
                }

                // Each input pair becomes one query entry, in the same order; the token travels in
                // the request body.
                var request = new BulkTargetedSystemUpdateRequestV1Model
                {
                    TargetedSystemUpdates = targetedSystemUpdateIdentifiers
                            .Select(id => new TargetedSystemUpdateQueryInfo
                            {
                                TargetedSystemUpdateUuid = id.TargetedSystemUpdateUuid,
                                DeploymentVersionUuid = id.DeploymentVersionUuid,
                            }).ToList(),
                    AccessToken = accessToken?.Token
                };

                // The callback runs before each retry and only logs the status code, the delay and
                // the attempt number. Polly leaves result.Result empty when the failure was an
                // exception, hence the null-conditional access.
                HttpResponseMessage response = await HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap((result, timespan, retryAttempt, context) =>
                {
                    logger.LogWarning(
                        "Get targeted system update metadata call failed with '{StatusCode}' for url '{Url}'." +
                        "Delaying for {TotalSeconds}s, then making retry {RetryAttempt}.",
                        result?.Result?.StatusCode,
                        url,
                        timespan.TotalSeconds,
                        retryAttempt);

                    return Task.CompletedTask;
                })
                .ExecuteAsync(() => restClient.PostAsJsonAsync(url, request))
                .ConfigureAwait(false);

                // Success needs a 2xx status, a body that deserializes and a non-empty Accepted
                // list. Every other outcome, including a non-success status, falls through to the
                // failed Result at the end.
                if (response.IsSuccessStatusCode)
                {
                    var metadataResponse = await response.ReadAsJsonAsync<BulkTargetedSystemUpdateResponseV1Model>().ConfigureAwait(false);
                    if (metadataResponse == null)
                    {
                        logger.LogError("Targeted system update metadata fetch failed as HTTP Response is not of proper type BulkTargetedSystemUpdateResponseV1Model.");
                    }
                    else
                    {
                        // Faults are logged but don't block success: a response with both faults
                        // and accepted entries still returns the accepted ones.
                        if (metadataResponse.Faults?.Any() == true)
                        {
                            LogMetaDataFaults(metadataResponse.Faults);
                        }
                        if (metadataResponse.Accepted?.Any() == true)
                        {
                            return Result.Ok(metadataResponse.Accepted);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from device settings, the HTTP call or deserialization are logged
                // with the identifiers and end as the same failed Result.
                logger.LogError(ex, "Targeted system update metadata fetch failed for system updates {@TargetedSystemUpdateIdentifiers}.", targetedSystemUpdateIdentifiers);
            }
            // The failed Result carries an empty list, so callers get a non-null value on every
            // failure path.
            return Result.Fail<List<TargetedSystemUpdateDetails>>(new List<TargetedSystemUpdateDetails>(0));
        }

        /// <summary>
        /// Writes one error entry per fault, with the UUID pair of the request item it refers to,
        /// the error code and the message.
        /// </summary>
        private void LogMetaDataFaults(List<Fault> faults)
        {
            foreach (var fault in faults)
            {
                logger.LogError(
                    "Targeted system update metadata fetch failed for request having update UUID {Uuid} and deployment version UUID {DeploymentVersionUuid} with error code {ErrorCode} and message {Message}",
                    fault.RequestItem.TargetedSystemUpdateUuid,
                    fault.RequestItem.DeploymentVersionUuid,
                    fault.ErrorCode,
                    fault.Message);
            }
        }
    }
}
