using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.WUA.DeviceSensor.Business.Interfaces;
using Core.Provider;
using EvviNo.WUA.DeviceSensor.Business.Interfaces.SensorDataSync;

namespace EvviNo.WUA.DeviceSensor.Business.SensorDataSync
{
    /// <summary>
    /// Reconciles server sensor metadata with sensors installed locally, deletes the ones the
    /// server no longer lists and keeps the per-user "Unassigned" registry key in step with the
    /// result.
    /// </summary>
    public class MetadataProcessor : IProcessMetadata
    {
        private readonly IDesiredStateCalculator calculator;
        private readonly ISensorMetaDataQuery metaDataQuery;
        private readonly ICustomQueryProvider provider;
        private readonly ISensorRegistryManager sensorRegistryManager;
        private readonly ILogger<MetadataProcessor> logger;

        public MetadataProcessor(IDesiredStateCalculator calculator, ISensorMetaDataQuery metaDataQuery, ICustomQueryProvider provider, ISensorRegistryManager sensorRegistryManager, ILogger<MetadataProcessor> logger)
        {
            this.calculator = calculator;
            this.metaDataQuery = metaDataQuery;
            this.provider = provider;
            this.sensorRegistryManager = sensorRegistryManager;
            this.logger = logger;
        }

        public async Task<IEnumerable<DeviceSensorMetaData>> ProcessMetadataAsync(string userSid, bool deviceContextOnly)
        {
            List<DeviceSensorMetaData> metadata = (await metaDataQuery.GetSensorMetadataQueryAsync().ConfigureAwait(false)).ToList();
            List<Guid> serverState = metadata.Select(p => p.VersionUUID).ToList();

            // Get both lists upfront to enable management of "Unassigned" registry key
            List<Guid> agentStateAll = (await provider.GetAllCurrentSensorsAsync(userSid, false).ConfigureAwait(false)).ToList();
            // The context-filtered list is fetched only when deviceContextOnly is true; otherwise
            // both names refer to the same list, so no second query is made.
            List<Guid> agentState = deviceContextOnly ?
                (await provider.GetAllCurrentSensorsAsync(userSid, true).ConfigureAwait(false)).ToList() :
                agentStateAll;

            // The desired state is always computed against the full agent list, so NewSensors and
            // Obsoletes ignore deviceContextOnly; only the deletion set below is narrowed.
            DesiredState state = calculator.CalculateDesiredState(serverState, agentStateAll);

            // When deviceContextOnly is true, only the context-filtered sensors that are missing from the server are deleted.
            // When deviceContextOnly is false (full cycle), all obsolete sensors are processed.
            IEnumerable<Guid> obsoletes = deviceContextOnly ?
                agentState.Where(p => !serverState.Contains(p)).ToList() :
                state.Obsoletes;

            // Deletion runs before HandleEmptySample because the remaining list it receives
            // assumes these sensors are already gone.
            await provider.DeleteDeviceSensorsAsync(obsoletes, userSid).ConfigureAwait(false);

            // Calculate remaining sensors after deletions
            List<Guid> remainingAfterCleanup = agentStateAll
                .Except(obsoletes)  // Remove just-deleted sensors
                .ToList();
            // With server [] and agent [A, B], deleting [A] leaves [B], so a device-context-only
            // run clears the key instead of setting it.
            HandleEmptySample(userSid, agentStateAll, serverState, deviceContextOnly, remainingAfterCleanup);

            // Guid.Empty entries are dropped so an empty identifier never selects metadata.
            IEnumerable<Guid> validSensors = state.NewSensors.Where(p => !p.Equals(Guid.Empty));
            // Only metadata for sensors new to the agent is returned; sensors already installed
            // are not returned again.
            return metadata.Where(p => validSensors.Contains(p.VersionUUID));
        }

        /// <summary>
        /// Full sync returns every server sensor with a non-empty identifier, not just new ones, so
        /// installed sensors are handed back as well.
        /// </summary>
        public async Task<IEnumerable<DeviceSensorMetaData>> ProcessMetadataForSensorSyncAsync(string userSid, bool deviceContextOnly)
        {
            logger.LogInformation("Processing metadata for full sensor sync for user {UserSid}", userSid);

            List<DeviceSensorMetaData> metadata = (await metaDataQuery.GetSensorMetadataQueryAsync().ConfigureAwait(false)).ToList();
            List<Guid> agentState = (await provider.GetAllCurrentSensorsAsync(userSid, deviceContextOnly).ConfigureAwait(false)).ToList();
            
            // Get all current sensors regardless of deviceContextOnly for "Unassigned" registry key management
            List<Guid> agentStateAll = deviceContextOnly ? 
                (await provider.GetAllCurrentSensorsAsync(userSid, false).ConfigureAwait(false)).ToList() : 
                agentState;
            
            List<Guid> serverState = metadata.Select(p => p.VersionUUID).ToList();

            logger.LogInformation("Full sync metadata processing - Server sensors: [{ServerSensors}], Device sensors: [{DeviceSensors}] for user {UserSid}", 
                string.Join(", ", serverState), string.Join(", ", agentState), userSid);

            // Calculate obsolete sensors for deletion: device sensors NOT in server config
            List<Guid> deletedObsoletes = agentState.Where(p => !serverState.Contains(p)).ToList();
            await DeleteObsoleteSensorsAsync(userSid, agentState, serverState).ConfigureAwait(false);

            // Calculate remaining sensors after deletions
            List<Guid> remainingAfterCleanup = agentStateAll
                .Except(deletedObsoletes) // Remove just-deleted sensors
                .ToList();

            // Receives the full agent list, so USER sensors still count when deviceContextOnly is
            // true.
            HandleEmptySample(userSid, agentStateAll, serverState, deviceContextOnly, remainingAfterCleanup);

            IEnumerable<Guid> validSensors = serverState.Where(p => !p.Equals(Guid.Empty));
            return metadata.Where(p => validSensors.Contains(p.VersionUUID));
        }
        
        /**
         * This method checks for metadata retrieval from backend. If we don't get metadata, then set the key accordingly to send an empty json sample.
         * When deviceContextOnly is true, only perform "Unassigned" key management if there are no remaining sensors at all (DEVICE + USER).
         */
        private void HandleEmptySample(string userSid, List<Guid> agentStateBeforeCleanup, List<Guid> serverState, bool deviceContextOnly, List<Guid> remainingAfterCleanup)
        {
            // The key is set only when the server sends nothing and the agent had sensors; if both
            // are empty the key is left as it is.
            if (!serverState.Any() && agentStateBeforeCleanup.Any())
            {
                // For deviceContextOnly operations: only manage "Unassigned" key if NO sensors remain at all after deletions (DEVICE + USER)
                if (deviceContextOnly && remainingAfterCleanup.Any())
                {
                    // Some sensors outside the filtered context survive, so not all are unassigned
                    // and a stale key is removed.
                    sensorRegistryManager.DeleteSensorUnassignedRegistryKeyForUser(userSid);
                    logger.LogDebug("Cleared stale AllSensorsUnassignedForUser registry key for {UserSid} while USER sensors remain after device-context-only sync.", userSid);
                    return;
                }

                // No metadata from backend but agent had sensors - zero out sensors and mark as unassigned
                sensorRegistryManager.SetSensorUnassignedRegistryKeyForUser(userSid);
                logger.LogDebug("Updated AllSensorsUnassignedForUser registry key for {UserSid}", userSid);
            }
            else if (serverState.Any())
            {
                // Backend metadata exists for this environment - ensure "Unassigned" key is cleared
                sensorRegistryManager.DeleteSensorUnassignedRegistryKeyForUser(userSid);
            }
            // else: Both server and agent are empty - no action needed
        }

        /// <summary>
        /// Returns only metadata matching the requested identifiers, yet still deletes obsoletes
        /// and updates the "Unassigned" key against the whole server list.
        /// </summary>
        public async Task<List<DeviceSensorMetaData>> ProcessMetadataForSensorUuidsAsync(IEnumerable<string> sensorUuids, string userSid, bool deviceContextOnly)
        {
            var sensorUuidsList = sensorUuids?.ToList();
            // A null or empty request returns early, before any deletion or registry change.
            if (sensorUuidsList == null || sensorUuidsList.Count == 0)
            {
                logger.LogInformation("No sensor UUIDs provided, returning empty list.");
                return new List<DeviceSensorMetaData>();
            }

            List<DeviceSensorMetaData> allMetadata = (await metaDataQuery.GetSensorMetadataQueryAsync().ConfigureAwait(false)).ToList();
            logger.LogInformation("Retrieved sensor metadata for version_uuids: [{MetadataUuids}]", 
                string.Join(", ", allMetadata.Select(m => m.VersionUUID)));
            
            HashSet<Guid> requestedSensorGuids = ParseSensorGuids(sensorUuidsList);
            List<DeviceSensorMetaData> requestedMetadata = allMetadata.Where(m => requestedSensorGuids.Contains(m.VersionUUID)).ToList();

            logger.LogInformation("Found requested sensors in metadata: [{MatchedSensors}]", 
                string.Join(", ", requestedMetadata.Select(m => m.VersionUUID)));

            List<Guid> agentState = (await provider.GetAllCurrentSensorsAsync(userSid, deviceContextOnly).ConfigureAwait(false)).ToList();
            
            // Get all current sensors regardless of deviceContextOnly for complete "Unassigned" registry key management
            List<Guid> agentStateAll = deviceContextOnly ? 
                (await provider.GetAllCurrentSensorsAsync(userSid, false).ConfigureAwait(false)).ToList() : 
                agentState;
            
            // Obsoletes are judged against all server metadata, not the requested subset, so
            // unrequested sensors the server still assigns are kept.
            List<Guid> serverState = allMetadata.Select(p => p.VersionUUID).ToList();

            // Calculate obsolete sensors for deletion: device sensors NOT in server config 
            List<Guid> deletedObsoletes = agentState.Where(p => !serverState.Contains(p)).ToList();
            await DeleteObsoleteSensorsAsync(userSid, agentState, serverState).ConfigureAwait(false);
            
            // Calculate remaining sensors after deletions
            List<Guid> remainingAfterCleanup = agentStateAll
                .Except(deletedObsoletes) // Remove just-deleted sensors
                .ToList();

            HandleEmptySample(userSid, agentStateAll, serverState, deviceContextOnly, remainingAfterCleanup);

            return requestedMetadata;
        }

        /// <summary>
        /// Unparseable identifiers are logged and skipped, and duplicates collapse in the set; the
        /// result may be empty without an error.
        /// </summary>
        private HashSet<Guid> ParseSensorGuids(List<string> sensorUuidsList)
        {
            var requestedSensorGuids = new HashSet<Guid>();
            
            foreach (var uuid in sensorUuidsList)
            {
                if (Guid.TryParse(uuid, out var guid))
                {
                    requestedSensorGuids.Add(guid);
                }
                else
                {
                    logger.LogWarning("Invalid Sensor UUID format: {SensorUuid}", uuid);
                }
            }
            
            return requestedSensorGuids;
        }

        /// <summary>
        /// When there are no obsoletes, the provider is not called and nothing is logged.
        /// </summary>
        private async Task DeleteObsoleteSensorsAsync(string userSid, List<Guid> agentState, List<Guid> serverState)
        {
            List<Guid> obsoletes = agentState.Where(p => !serverState.Contains(p)).ToList();
            
            if (obsoletes.Any())
            {
                logger.LogInformation("Deleting obsolete sensors: [{ObsoleteSensors}] for user {UserSid}", 
                    string.Join(", ", obsoletes), userSid);
                await provider.DeleteDeviceSensorsAsync(obsoletes, userSid).ConfigureAwait(false);
            }
        }
    }
}
