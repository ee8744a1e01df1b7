/*
 * Records app deployment statuses in a write-ahead store before they are reported. The single-item
 * method wraps its arguments in a one-element array and passes it to the batch method. The batch
 * method turns each tuple into an APPS resource status payload, serializes it to JSON, and stores
 * all entries with one upsert call. Failures are logged as warnings and never rethrown, so callers
 * carry on whether or not the write succeeded.
 */
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus.Entities;

namespace EvviNo.Hub.DeviceManagementResources.ResourceStatus
{
    public class DeploymentWriteAheadHelper : IDeploymentWriteAheadHelper
    {
        /// <summary>
        /// Receives each whole batch in a single UpsertManyAsync call.
        /// </summary>
        private readonly IWriteAheadStoreProvider writeAheadStoreProvider;
        private readonly ILogger<DeploymentWriteAheadHelper> logger;

        public DeploymentWriteAheadHelper(IWriteAheadStoreProvider writeAheadStoreProvider, ILogger<DeploymentWriteAheadHelper> logger)
        {
            this.writeAheadStoreProvider = writeAheadStoreProvider;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public Task PersistAppsStatusAsync(Guid resourceUuid, string appName, ResourceActionType actionType, ResourceActionStatus actionStatus)
        {
            return PersistAppsStatusManyAsync(
                new (Guid, string, ResourceActionType, ResourceActionStatus)[]
                {
                    (resourceUuid, appName, actionType, actionStatus)
                });
        }

        /// <inheritdoc/>
        public async Task PersistAppsStatusManyAsync(IEnumerable<(Guid resourceUuid, string appName, ResourceActionType actionType, ResourceActionStatus actionStatus)> items)
        {
            // Null or empty input returns at once, with no store call and no log entry. The
            // sequence is enumerated here and again in the loop, so a lazily computed sequence
            // runs twice.
            if (items is null || !items.Any())
            {
                return;
            }

            var entries = new List<WriteAheadStoreModel>();

            try
            {
                foreach (var (resourceUuid, appName, actionType, actionStatus) in items)
                {
                    var payload = new ResourceStatusRequestV1Model
                    {
                        ResourceUuid = resourceUuid,
                        Name = appName,
                        Type = SupportedResourceType.APPS,
                        Action = actionType,
                        ResourceActionStatus = actionStatus
                    };

                    // Entries are keyed by the resource UUID alone, so two items for the same
                    // resource in one batch get the same DeduplicationKey.
                    entries.Add(new WriteAheadStoreModel
                    {
                        PayloadType = "DeploymentStatus",
                        DeduplicationKey = resourceUuid.ToString(),
                        PayloadData = JsonConvert.SerializeObject(payload)
                    });
                }

                await writeAheadStoreProvider.UpsertManyAsync(entries).ConfigureAwait(false);
                logger.LogDebug("[WriteAhead] Persisted {Count} apps deployment status entries.", entries.Count);
            }
            catch (Exception ex)
            {
                // Every exception, from serialization or from the store, ends here and is not
                // rethrown. Count is the number of entries built before the failure: if the third
                // of five items throws while serializing, 2 is logged.
                logger.LogWarning(ex, "[WriteAhead] Failed to persist apps deployment status batch ({Count} entries). Status may be lost on service crash.", entries.Count);
            }
        }
    }
}
