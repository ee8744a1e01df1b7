/*
 * Reports the deployment results of resources on this device to the server and resends results
 * kept in a write-ahead store from earlier sessions. SendStatus posts a batch and, on 202
 * Accepted, deletes the store entries keyed by each reported ResourceUuid. Any other outcome is
 * logged and leaves the entries in place. FlushPendingStatusAsync runs one flush at a time: it
 * loads DeploymentStatus entries, deletes unreadable ones and those with Unknown status, and
 * passes the rest to SendStatus as a single batch. Neither public method lets an exception reach
 * its caller.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Common.Error;

namespace EvviNo.Hub.DeviceManagementResources.ResourceStatus
{
    public class DeploymentStatusReporter : IDeploymentStatusReporter
    {
        /// <summary>
        /// Tag under which this reporter's entries are read and deleted in the write-ahead store;
        /// entries of other payload types are not touched here.
        /// </summary>
        public const string DeploymentStatusPayloadType = "DeploymentStatus";

        private const string DeploymentStatusUrl = "/devicesgateway/devices/{0}/resources/status";
        private readonly IUemSecureRestClient restClient;
        private readonly IHelper helper;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IWriteAheadStoreProvider writeAheadStoreProvider;
        private readonly ILogger<DeploymentStatusReporter> logger;
        /// <summary>
        /// With one slot, a second flush caller waits for the first to release instead of being
        /// skipped. SendStatus never takes this semaphore, so a flush can call it while holding it.
        /// </summary>
        private readonly SemaphoreSlim flushSingleFlight = new SemaphoreSlim(1, 1);

        public DeploymentStatusReporter(
            IUemSecureRestClient restClient,
            IHelper helper,
            IUnifiedHandler unifiedHandler,
            IWriteAheadStoreProvider writeAheadStoreProvider,
            ILogger<DeploymentStatusReporter> logger)
        {
            this.restClient = restClient;
            this.helper = helper;
            this.unifiedHandler = unifiedHandler;
            this.writeAheadStoreProvider = writeAheadStoreProvider;
            this.logger = logger;
        }

        public async Task SendStatus(IReadOnlyCollection<ResourceStatusRequestV1Model> resourceStatusRequestV1Model)
        {
            string url = default;
            try
            {
                var serverName = helper.GetServerName();
                var deviceUuid = await unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);

                url = $"https://{serverName}" + string.Format(DeploymentStatusUrl, deviceUuid);

                // result?.Result?.StatusCode is null when a retry follows an exception rather than
                // a response.
                var retryPolicy = HubRetryPolicy.GetTransientAndTooManyRequestsRetryPolicyWrap((result, timespan, retryAttempt, context) =>
                {
                    logger.LogWarning(
                        "[Status Reporting] Sending status for deployments failed with '{StatusCode}' for url '{url}'. Delaying for {TotalMilliseconds}ms, then making retry {retryAttempt}.",
                        result?.Result?.StatusCode, url, timespan.TotalMilliseconds, retryAttempt);
                    return Task.CompletedTask;
                });

                logger.LogDebug("[Status Reporting] Resource deployment status request payload : {resourceStatusRequestV1Model}", JsonConvert.SerializeObject(resourceStatusRequestV1Model));

                var result = await retryPolicy.ExecuteAsync(() => restClient.PostAsJsonAsync(url, resourceStatusRequestV1Model)).ConfigureAwait(false);

                // Only 202 counts as delivered. A 200 or any other status takes the error branch
                // and keeps the persisted entries for the next flush.
                if (result.StatusCode == HttpStatusCode.Accepted)
                {
                    // Successfully delivered — clean up write-ahead entries for the reported apps.
                    await DeletePersistedEntriesForReportedApps(resourceStatusRequestV1Model).ConfigureAwait(false);
                }
                else
                {
                    // The response body is read inside the try, so a failure while reading it is
                    // caught below.
                    logger.LogError("[Status Reporting] Reporting resource deployment status request failed with status '{StatusCode}' for apps. URL - {url}, body - {resourceStatusRequestV1Model}. Response - {Response}", result.StatusCode,url, JsonConvert.SerializeObject(resourceStatusRequestV1Model),await result.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                // SendStatus does not propagate failures; entries persisted in the write-ahead store are
                // flushed again later. Suppressing this exception ensures the caller never terminates the Hub.
                logger.LogError(ex, "[Status Reporting] Reporting resource deployment status request failed");
            }
        }

        /// <summary>
        /// Store failures during a load or delete are logged here. Send failures never arrive here,
        /// because SendStatus catches its own.
        /// </summary>
        public async Task FlushPendingStatusAsync()
        {
            await flushSingleFlight.WaitAsync().ConfigureAwait(false);
            try
            {
                await FlushPendingStatusCoreAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "[Status Reporting] Error flushing pending deployment status entries.");
            }
            finally
            {
                flushSingleFlight.Release();
            }
        }

        private async Task FlushPendingStatusCoreAsync()
        {
            var pendingEntries = await writeAheadStoreProvider.GetByPayloadTypeAsync(DeploymentStatusPayloadType).ConfigureAwait(false);

            if (!pendingEntries.Any())
            {
                logger.LogDebug("[Status Reporting] No pending deployment status entries to flush.");
                return;
            }

            logger.LogInformation("[Status Reporting] Found {Count} pending deployment status entries from previous session. Flushing...", pendingEntries.Count());

            // Deserialize the persisted status models
            var statusModels = new List<ResourceStatusRequestV1Model>();
            var corruptKeys = new List<string>();
            // Each entry is parsed on its own, so one bad payload does not stop the rest. Corrupt
            // entries are collected by DeduplicationKey for deletion.
            foreach (var entry in pendingEntries)
            {
                try
                {
                    // A missing PayloadData becomes an empty string, which Newtonsoft turns into
                    // null rather than an exception, so it takes the null branch.
                    var model = JsonConvert.DeserializeObject<ResourceStatusRequestV1Model>(entry.PayloadData ?? string.Empty);
                    if (model == null)
                    {
                        // Guard against entries that are non-empty but deserialize to null (e.g. "null" JSON literal).
                        logger.LogWarning("[Status Reporting] Deserialized null model for pending entry Id={Id}, Key={Key}. Removing corrupt entry.", entry.Id, entry.DeduplicationKey);
                        corruptKeys.Add(entry.DeduplicationKey);
                        continue;
                    }
                    statusModels.Add(model);
                }
                catch (JsonException ex)
                {
                    logger.LogWarning(ex, "[Status Reporting] Failed to deserialize pending entry Id={Id}, Key={Key}. Removing corrupt entry.", entry.Id, entry.DeduplicationKey);
                    corruptKeys.Add(entry.DeduplicationKey);
                }
            }

            // Delete any corrupt entries by deduplication key (targeted deletion — legitimate pending entries are untouched).
            if (corruptKeys.Count > 0)
            {
                // Corrupt entries are deleted before anything is sent, so later flushes do not
                // reload them.
                await writeAheadStoreProvider.DeleteByDeduplicationKeysAsync(DeploymentStatusPayloadType, corruptKeys).ConfigureAwait(false);
            }

            // Filter out entries with UNKNOWN status — these are pre-queue placeholders and are not sent to the server.
            var sendableEntries = new List<ResourceStatusRequestV1Model>();
            var unknownStatusModels = new List<ResourceStatusRequestV1Model>();
            foreach (var model in statusModels)
            {
                // Example: with three entries, one Unknown and two with other statuses, one is
                // deleted and two are sent.
                if (model.ResourceActionStatus == ResourceActionStatus.UNKNOWN)
                {
                    unknownStatusModels.Add(model);
                }
                else
                {
                    sendableEntries.Add(model);
                }
            }

            if (unknownStatusModels.Count > 0)
            {
                logger.LogWarning("[Status Reporting] Found {Count} pending entries with UNKNOWN status (pre-queue placeholder). These will not be sent to the server: {@Entries}", 
                    unknownStatusModels.Count,
                    unknownStatusModels.Select(s => new { s.ResourceUuid, s.Action, s.Name }));
            }

            // Delete any UNKNOWN status entries by deduplication key.
            if (unknownStatusModels.Count > 0)
            {
                // The DeduplicationKey is the ResourceUuid; Distinct avoids passing the same key twice.
                var keysToDelete = unknownStatusModels.Select(u => u.ResourceUuid.ToString()).Distinct();
                await writeAheadStoreProvider.DeleteByDeduplicationKeysAsync(DeploymentStatusPayloadType, keysToDelete).ConfigureAwait(false);
            }

            if (sendableEntries.Count > 0)
            {
                logger.LogInformation("[Status Reporting] Sending {Count} pending deployment statuses: {@Statuses}",
                    sendableEntries.Count,
                    sendableEntries.Select(s => new { s.ResourceUuid, s.Action, s.ResourceActionStatus, s.Name }));
                // The batch follows the normal send path, so its entries are deleted only on a
                // 202; otherwise they stay for the next flush.
                await SendStatus(sendableEntries).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Deletes any WriteAheadStore entries that correspond to the statuses just reported.
        /// Uses ResourceUuid as the deduplication key.
        /// </summary>
        private async Task DeletePersistedEntriesForReportedApps(
            IReadOnlyCollection<ResourceStatusRequestV1Model> reportedModels)
        {
            // Runs only after a 202; a failure here is logged as a warning and does not reach
            // SendStatus's catch.
            try
            {
                var keys = reportedModels.Select(m => m.ResourceUuid.ToString());
                // A false result from the store is not logged.
                if (await writeAheadStoreProvider.DeleteByDeduplicationKeysAsync(DeploymentStatusPayloadType, keys).ConfigureAwait(false))
                {
                    logger.LogDebug("[Status Reporting] Cleaned up write-ahead entries after successful status report.");
                }
            }
            catch (Exception ex)
            {
                // Entries that survive a failed cleanup are loaded by the next flush and sent to
                // the server again.
                logger.LogWarning(ex, "[Status Reporting] Failed to clean up write-ahead entries after successful send. They will be cleaned on next flush.");
            }
        }
    }
}
