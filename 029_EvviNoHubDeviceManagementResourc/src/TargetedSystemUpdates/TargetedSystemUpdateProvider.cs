/*
 * Reads the list of targeted updates assigned to the device from the local cache through the
 * communication handler, asking for the entry named TargetedSystemUpdates. Each entry's
 * identifiers, article, status and revision are logged at debug level before the list is returned.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.TargetedUpdates;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates
{
    /// <inheritdoc cref="ITargetedSystemUpdateProvider"/>
    public class TargetedSystemUpdateProvider : ITargetedSystemUpdateProvider
    {
        private readonly IHandleCommunication communicationHandler;
        private readonly ILogger<TargetedSystemUpdateProvider> logger;

        public TargetedSystemUpdateProvider(IHandleCommunication communicationHandler, ILogger<TargetedSystemUpdateProvider> logger)
        {
            this.communicationHandler = communicationHandler;
            this.logger = logger;
        }

        public async Task<IEnumerable<TargetedSystemUpdateData>> GetTargetedSystemUpdatesAsync()
        {
            try
            {
                var updates = await communicationHandler.GetDataAsync<List<TargetedSystemUpdateData>>("TargetedSystemUpdates", null).ConfigureAwait(false);

                // Null and an empty list both yield an empty array, so callers never receive null.
                if (updates == null || updates.Count == 0)
                {
                    logger.LogDebug("No targeted system updates found in HubCacheDB");
                    return Array.Empty<TargetedSystemUpdateData>();
                }

                logger.LogDebug("Retrieved {Count} targeted system updates from HubCacheDB", updates.Count);

                // Logging each entry costs one debug call per update even when debug output is
                // off.
                foreach (var update in updates)
                {
                    logger.LogDebug("HubCacheDB Update UUID: {Uuid}, Deployment Version UUID: {DeploymentVersionUuid}, External Update UUID: {ExternalUpdateUuid}, Article ID: {ArticleId}, Status: {Status}, Revision Number: {RevisionNumber}",
                        update.Uuid,
                        update.DeploymentVersionUuid,
                        update.ExternalUpdateUuid,
                        update.ArticleId,
                        update.Status,
                        update.RevisionNumber);
                }

                // The cached list is returned as is, without filtering by status.
                return updates;
            }
            catch (Exception ex)
            {
                // Any exception from the fetch is logged and turned into an empty array, so
                // callers cannot tell an error apart from having no assigned updates.
                logger.LogError(ex, "Error retrieving or parsing targeted system updates from HubCacheDB");

                return Array.Empty<TargetedSystemUpdateData>();
            }
        }
    }
}
