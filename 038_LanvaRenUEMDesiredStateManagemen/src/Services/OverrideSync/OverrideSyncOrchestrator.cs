/*
 * Synchronizes a device's override list with a backend through batched POST requests, sending
 * either every override (full sync) or only what changed since the stored checkpoint (delta sync).
 * SyncOverridesAsync loads the checkpoint for the device and enrollment user. ExecuteSyncAsync
 * computes a new checkpoint and the sync items. SendBatchesAsync splits the items into batches of
 * 100, and ExecuteBatchesAsync posts them in order, passing each response's sync token to the next
 * request. A 422 carrying the full-sync error code triggers one retry as a full sync, and the
 * checkpoint is saved only after a success that was not skipped.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.OverrideSync;
using static LanvaRen.UEM.DesiredStateManagement.Utilities.Constants;

namespace LanvaRen.UEM.DesiredStateManagement.Services.OverrideSync
{
    internal class OverrideSyncOrchestrator : IOverrideSyncOrchestrator
    {
        /// <summary>
        /// Posts each batch and returns the HTTP status, the parsed response and an optional error
        /// code.
        /// </summary>
        private readonly IOverrideSyncApiClient apiClient;
        /// <summary>
        /// Holds one checkpoint string per device and enrollment user; delta syncs diff against it.
        /// </summary>
        private readonly ILocalCheckpointStore checkpointStore;
        private readonly ILogger<OverrideSyncOrchestrator> logger;

        public OverrideSyncOrchestrator(
            IOverrideSyncApiClient apiClient,
            ILocalCheckpointStore checkpointStore,
            ILogger<OverrideSyncOrchestrator> logger)
        {
            this.apiClient = apiClient;
            this.checkpointStore = checkpointStore;
            this.logger = logger;
        }

        /// <summary>
        /// Starts the sync on a thread-pool task and returns at once, so the caller gets no result.
        /// A timeout and any other exception are logged here and not rethrown, because nothing
        /// observes the discarded task.
        /// </summary>
        public void EnqueueOverrideSync(IReadOnlyList<Override> currentOverrides, OverrideSyncMode syncMode, DeviceStateEntity deviceState)
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    // The token source lives until the awaited sync finishes and the using scope
                    // ends, so the timeout covers the whole run, including a full-sync retry.
                    using var cts = new CancellationTokenSource(OverrideSyncConstants.FireAndForgetTimeout);
                    await this.SyncOverridesAsync(currentOverrides, syncMode, deviceState, cts.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException operationCanceledException)
                {
                    this.logger.LogError(operationCanceledException, "Fire-and-forget override sync timed out for device {DeviceUuid}.", deviceState.Uuid);
                }
                catch (System.Exception exception)
                {
                    this.logger.LogError(exception, "Fire-and-forget override sync failed for device {DeviceUuid}.", deviceState.Uuid);
                }
            });
        }

        /// <summary>
        /// The stored checkpoint is replaced only on a real success. After a failure the old
        /// checkpoint stays, so the next delta sync resends the same changes. A skipped run leaves
        /// it untouched because nothing changed.
        /// </summary>
        public async Task<OverrideSyncOrchestratorResult> SyncOverridesAsync(IReadOnlyList<Override> currentOverrides, OverrideSyncMode syncMode, DeviceStateEntity deviceState, CancellationToken cancellationToken)
        {
            var lastCheckpoint = await this.checkpointStore.GetCheckpointAsync(deviceState.Uuid, deviceState.EnrollmentUserUuid, cancellationToken).ConfigureAwait(false);
            var result = await this.ExecuteSyncAsync(currentOverrides, syncMode, lastCheckpoint, deviceState, cancellationToken).ConfigureAwait(false);

            if (result.IsSuccess && !result.WasSkipped)
            {
                await this.checkpointStore.SaveCheckpointAsync(deviceState.Uuid, deviceState.EnrollmentUserUuid, result.NewCheckpoint, cancellationToken).ConfigureAwait(false);
            }

            return result;
        }

        /// <summary>
        /// Maps each override ID to its ComputeHash value and serializes that map through a
        /// SortedDictionary, so key order is ascending and the same set of overrides always yields
        /// the same string. Null entries are skipped, and a later entry with a duplicate ID
        /// replaces the earlier one. For example, IDs 7 and 3 with hashes "b" and "a" serialize as
        /// {"3":"a","7":"b"}.
        /// </summary>
        internal static (Dictionary<long, string> CurrentMap, Dictionary<long, Override> OverridesById, string Checkpoint) ComputeCheckpoint(IReadOnlyList<Override> overrides)
        {
            var currentMap = new Dictionary<long, string>();
            var overridesById = new Dictionary<long, Override>();
            if (overrides == null)
            {
                return (currentMap,
                        overridesById,
                        string.Empty);
            }

            foreach (var current in overrides)
            {
                if (current == null)
                {
                    continue;
                }

                currentMap[current.OverrideId] = current.ComputeHash();
                overridesById[current.OverrideId] = current;
            }

            // An empty or null list gives an empty checkpoint, which ParseCheckpoint reads back as
            // an empty map.
            var checkpoint = currentMap.Count > 0
                ? JsonSerializer.Serialize(new SortedDictionary<long, string>(currentMap))
                : string.Empty;
            return (currentMap, overridesById, checkpoint);
        }

        /// <summary>
        /// Splits items into consecutive slices of batchSize, with the last slice holding the
        /// remainder. For example, 250 items with size 100 give ranges 0–99, 100–199 and 200–249,
        /// which is three batches. batchSize must be positive for the index to advance.
        /// </summary>
        internal static List<List<OverrideSyncItem>> BuildBatches(List<OverrideSyncItem> items, int batchSize)
        {
            var batches = new List<List<OverrideSyncItem>>();
            // Always send at least one empty batch so the backend can act on an empty override list.
            if (items == null || items.Count == 0)
            {
                batches.Add(new List<OverrideSyncItem>());
                return batches;
            }

            for (int index = 0; index < items.Count; index += batchSize)
            {
                var take = Math.Min(batchSize, items.Count - index);
                batches.Add(items.GetRange(index, take));
            }

            return batches;
        }

        /// <summary>
        /// Reverses ComputeCheckpoint. Empty input, a JSON null or unparsable text all give an
        /// empty map. The delta sync then treats every current override as new and sends no
        /// deletes.
        /// </summary>
        internal Dictionary<long, string> ParseCheckpoint(string checkpoint)
        {
            if (string.IsNullOrEmpty(checkpoint))
            {
                return new Dictionary<long, string>();
            }

            try
            {
                return JsonSerializer.Deserialize<Dictionary<long, string>>(checkpoint) ?? new Dictionary<long, string>();
            }
            catch (System.Exception exception)
            {
                this.logger.LogError(exception, "Failed to deserialize override sync checkpoint. Returning an empty checkpoint.");
                return new Dictionary<long, string>();
            }
        }

        /// <summary>
        /// Every override becomes an UPSERT in input order; a null list gives no items.
        /// </summary>
        private static List<OverrideSyncItem> BuildFullSyncItems(IReadOnlyList<Override> currentOverrides)
        {
            var syncItems = new List<OverrideSyncItem>();
            foreach (var current in currentOverrides ?? Array.Empty<Override>())
            {
                syncItems.Add(MapToSyncItem(current, OverrideSyncOperation.UPSERT));
            }

            return syncItems;
        }

        /// <summary>
        /// Copies the override into its wire form. A Guid.Empty resource UUID is sent as null
        /// rather than as an all-zero value.
        /// </summary>
        private static OverrideSyncItem MapToSyncItem(Override entity, OverrideSyncOperation operation)
        {
            return new OverrideSyncItem
            {
                Operation = operation,
                OverrideId = entity.OverrideId,
                UserUuid = entity.UserUuid,
                DeviceUuid = entity.DeviceUuid,
                ResourceUuid = entity.ResourceUuid == Guid.Empty ? null : entity.ResourceUuid,
                ResourceType = entity.ResourceType,
                ActionType = entity.ActionType,
                OverrideType = entity.OverrideType,
                Status = entity.Status,
                Source = entity.Source,
                SourceInfo = entity.SourceInfo,
                Target = entity.Target,
                Metadata = entity.MetaData,
                Version = entity.Version,
                Policy = entity.Policy,
                CreatedTime = entity.CreatedTime,
                LastModifiedTime = entity.LastModifiedTime
            };
        }

        /// <summary>
        /// Diffs the ID-to-hash maps. For example, previous {1:"a",2:"b"} and current {2:"c",3:"d"}
        /// give UPSERT 2 (hash changed), UPSERT 3 (new) and DELETE 1 (gone). Unchanged IDs are left
        /// out, and all upserts come before all deletes.
        /// </summary>
        private List<OverrideSyncItem> BuildDeltaSyncItems(Dictionary<long, string> currentMap, Dictionary<long, Override> overridesById, string lastCheckpoint)
        {
            var previousMap = this.ParseCheckpoint(lastCheckpoint);
            var syncItems = new List<OverrideSyncItem>();

            foreach (var current in currentMap)
            {
                if (!previousMap.TryGetValue(current.Key, out var previousHash) || !string.Equals(previousHash, current.Value, StringComparison.Ordinal))
                {
                    // The lookup always succeeds because ComputeCheckpoint fills both maps with
                    // the same keys.
                    syncItems.Add(MapToSyncItem(overridesById[current.Key], OverrideSyncOperation.UPSERT));
                }
            }

            foreach (var previousOverrideId in previousMap.Keys)
            {
                if (!currentMap.ContainsKey(previousOverrideId))
                {
                    // A removed override is no longer available, so the delete carries only its
                    // ID.
                    syncItems.Add(new OverrideSyncItem
                    {
                        Operation = OverrideSyncOperation.DELETE,
                        OverrideId = previousOverrideId
                    });
                }
            }

            return syncItems;
        }

        /// <summary>
        /// Any mode other than FullSync is handled as a delta. The new checkpoint is computed from
        /// the current overrides before anything is sent. It is returned on success whether the
        /// first attempt or the full-sync retry succeeded.
        /// </summary>
        private async Task<OverrideSyncOrchestratorResult> ExecuteSyncAsync(IReadOnlyList<Override> currentOverrides, OverrideSyncMode syncMode, string lastCheckpoint, DeviceStateEntity deviceState, CancellationToken cancellationToken)
        {
            var (currentMap, overridesById, newCheckpoint) = ComputeCheckpoint(currentOverrides);

            var syncItems = syncMode == OverrideSyncMode.FullSync
                ? BuildFullSyncItems(currentOverrides)
                : this.BuildDeltaSyncItems(currentMap, overridesById, lastCheckpoint);

            // Only an empty delta is skipped. An empty full sync is still sent as one empty batch,
            // so the backend can clear its list.
            if (syncItems.Count == 0 && syncMode != OverrideSyncMode.FullSync)
            {
                this.logger.LogDebug("No override changes detected for device {DeviceUuid}. Skipping {SyncMode}.", deviceState.Uuid, syncMode);
                return OverrideSyncOrchestratorResult.Skipped();
            }

            var batchResult = await this.SendBatchesAsync(syncItems, syncMode, deviceState, cancellationToken).ConfigureAwait(false);
            if (batchResult.IsSuccess)
            {
                return OverrideSyncOrchestratorResult.Success(newCheckpoint);
            }

            // Ordinary failures such as HTTP errors or failed items are returned without a retry.
            if (!batchResult.RequiresFullSync)
            {
                return OverrideSyncOrchestratorResult.Failure(batchResult.ErrorReason);
            }

            return await this.RetryAsFullSyncAsync(currentOverrides, newCheckpoint, deviceState, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Resends the whole current list as a full sync exactly once. Its outcome is final, even
        /// if it is rejected with the full-sync code again.
        /// </summary>
        private async Task<OverrideSyncOrchestratorResult> RetryAsFullSyncAsync(IReadOnlyList<Override> currentOverrides, string newCheckpoint, DeviceStateEntity deviceState, CancellationToken cancellationToken)
        {
            this.logger.LogWarning("DeltaSync rejected for device {DeviceUuid}. Retrying as FullSync.", deviceState.Uuid);

            var fullSyncItems = BuildFullSyncItems(currentOverrides);
            if (fullSyncItems.Count == 0)
            {
                this.logger.LogDebug("No overrides available for FullSync retry on device {DeviceUuid}. Sending an empty FullSync.", deviceState.Uuid);
            }

            var retryResult = await this.SendBatchesAsync(fullSyncItems, OverrideSyncMode.FullSync, deviceState, cancellationToken).ConfigureAwait(false);
            if (!retryResult.IsSuccess)
            {
                return OverrideSyncOrchestratorResult.Failure(retryResult.ErrorReason);
            }

            this.logger.LogInformation("FullSync retry completed successfully for device {DeviceUuid}.", deviceState.Uuid);
            return OverrideSyncOrchestratorResult.Success(newCheckpoint);
        }

        private async Task<BatchResult> SendBatchesAsync(List<OverrideSyncItem> syncItems, OverrideSyncMode syncMode, DeviceStateEntity deviceState, CancellationToken cancellationToken)
        {
            var batches = BuildBatches(syncItems, 100);
            this.logger.LogInformation(
                "Starting override {SyncMode} for device {DeviceUuid}: {ItemCount} items in {BatchCount} batch(es).",
                syncMode,
                deviceState.Uuid,
                syncItems.Count,
                batches.Count);

            return await this.ExecuteBatchesAsync(batches, syncMode, deviceState, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts the batches one after another. Each request carries its 1-based number, the total
        /// count and the previous response's sync token, which is null for the first batch. The
        /// loop stops at the first failed batch, so later batches are not sent. Cancellation throws
        /// before a batch and propagates to the caller.
        /// </summary>
        private async Task<BatchResult> ExecuteBatchesAsync(List<List<OverrideSyncItem>> batches, OverrideSyncMode syncMode, DeviceStateEntity deviceState, CancellationToken cancellationToken)
        {
            string token = null;
            for (int index = 0; index < batches.Count; index++)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var overrideSyncRequest = new OverrideSyncRequest
                {
                    SyncMode = syncMode,
                    BatchNo = index + 1,
                    BatchCount = batches.Count,
                    SyncToken = token,
                    Overrides = batches[index] ?? new List<OverrideSyncItem>()
                };

                // These ID lists are built only to feed the debug log entry below.
                var postedOverrideLst = overrideSyncRequest.Overrides.Where(item => item.Operation == OverrideSyncOperation.UPSERT).Select(item => item.OverrideId).ToList();
                var deletedOverrideLst = overrideSyncRequest.Overrides.Where(item => item.Operation == OverrideSyncOperation.DELETE).Select(item => item.OverrideId).ToList();
                this.logger.LogDebug(
                    "Override {SyncMode} batch {BatchNo}/{BatchCount} for device {DeviceUuid}: UPSERT override IDs: {@UpsertOverrideIds}; DELETE override IDs: {@DeletedOverrideIds}.",
                    syncMode,
                    overrideSyncRequest.BatchNo,
                    overrideSyncRequest.BatchCount,
                    deviceState.Uuid,
                    postedOverrideLst,
                    deletedOverrideLst);

                var (statusCode, response, errorCode) = await this.apiClient.PostOverrideSyncAsync(deviceState.EnrollmentUserUuid, deviceState.Uuid, overrideSyncRequest, cancellationToken).ConfigureAwait(false);
                var batchResult = this.HandleBatchResponse(statusCode, response, errorCode, overrideSyncRequest, deviceState);
                if (!batchResult.IsSuccess)
                {
                    return batchResult;
                }

                // A successful result implies a non-null response, so the next batch receives this
                // batch's token.
                token = response?.SyncToken;
            }

            return BatchResult.Success();
        }

        /// <summary>
        /// Classifies a batch response. HTTP 200 or 207 with a body and no failed items is a
        /// success, even for 207. HTTP 200 or 207 with no body or with any failed item is a plain
        /// failure. A 422 with the full-sync error code asks for a full sync. Every other status is
        /// a plain failure.
        /// </summary>
        private BatchResult HandleBatchResponse(int httpStatusCode, OverrideSyncResponse response, int? errorCode, OverrideSyncRequest request, DeviceStateEntity deviceState)
        {
            if (httpStatusCode == 200 || httpStatusCode == 207)
            {
                if (response == null)
                {
                    return BatchResult.Failure($"Batch {request.BatchNo}/{request.BatchCount} returned HTTP {httpStatusCode} with an empty response body.");
                }

                if (response.FailedCount > 0)
                {
                    this.logger.LogWarning(
                        "Override sync batch {BatchNo}/{BatchCount} for device {DeviceUuid} had {FailedCount} failures. Failed item details: {@FailedItems}.",
                        request.BatchNo,
                        request.BatchCount,
                        deviceState.Uuid,
                        response.FailedCount,
                        response.Faults);
                    return BatchResult.Failure($"Batch {request.BatchNo}/{request.BatchCount} had {response.FailedCount} failed item(s).");
                }

                this.logger.LogDebug("Override sync batch {BatchNo}/{BatchCount} for device {DeviceUuid} succeeded.", request.BatchNo, request.BatchCount, deviceState.Uuid);
                return BatchResult.Success();
            }

            // A 422 without an error code, or with a different one, falls through to the generic
            // failure.
            if (httpStatusCode == 422 && errorCode == OverrideSyncConstants.FullSyncRequiredErrorCode)
            {
                this.logger.LogWarning("Override sync rejected (422, error {ErrorCode}) for device {DeviceUuid} at batch {BatchNo}. FullSync required.", errorCode, deviceState.Uuid, request.BatchNo);
                return BatchResult.Failure($"Server rejected override sync with HTTP 422 (error {errorCode}) at batch {request.BatchNo}.", requiresFullSync: true);
            }

            this.logger.LogError(
                "Override sync failed with HTTP {StatusCode} (error {ErrorCode}) for device {DeviceUuid} at batch {BatchNo}.",
                httpStatusCode,
                errorCode,
                deviceState.Uuid,
                request.BatchNo);
            return BatchResult.Failure($"Server returned HTTP {httpStatusCode} (error {errorCode}) at batch {request.BatchNo}.");
        }

        /// <summary>
        /// Can only be created through Success or Failure; RequiresFullSync is true only when
        /// Failure is called with that flag set.
        /// </summary>
        private sealed class BatchResult
        {
            private BatchResult(bool isSuccess, string errorReason, bool requiresFullSync)
            {
                this.IsSuccess = isSuccess;
                this.ErrorReason = errorReason;
                this.RequiresFullSync = requiresFullSync;
            }

            public bool IsSuccess { get; }

            public string ErrorReason { get; }

            public bool RequiresFullSync { get; }

            public static BatchResult Success() => new BatchResult(true, null, false);

            public static BatchResult Failure(string errorReason, bool requiresFullSync = false) => new BatchResult(false, errorReason, requiresFullSync);
        }
    }
}
