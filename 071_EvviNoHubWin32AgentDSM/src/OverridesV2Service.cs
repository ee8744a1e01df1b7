/*
 * Selects the server-sent overrides that match a list of local query filters. Each server override
 * is checked against each filter by recomputing a hash from that filter's hash context and
 * comparing it with the override's hash. It then compares the action type and, when the override
 * carries one, the resource UUID. The result is built synchronously and returned as a completed
 * task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Commons;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.DSM
{
    public class OverridesV2Service : IOverridesV2Service
    {
        private readonly ILogger<OverridesV2Service> logger;

        public OverridesV2Service(ILogger<OverridesV2Service> logger)
        {
            this.logger = logger;
        }

        /// <inheritdoc/>
        public Task<IList<OverridesV2Model>> FetchOverridesV2Async(ResourcesResponse resourcesResponse, IList<OverrideV2HashQueryFilterAttributeModel> blockQueryFilter, CancellationToken cancellationToken)
        {
            // An empty filter list returns an empty list without reading resourcesResponse, so
            // OverridesV2 is not touched in that case.
            if (!blockQueryFilter.Any())
            {
                return Task.FromResult<IList<OverridesV2Model>>(Enumerable.Empty<OverridesV2Model>().ToList());
            }

            List<OverridesV2Model> blockModel = new List<OverridesV2Model>();

            foreach (var block in resourcesResponse.OverridesV2)
            {
                foreach (var filterBlockData in blockQueryFilter)
                {
                    logger.LogDebug("OverridesV2Service: Comparing blocks {@Filter} and {@BlockesFromServer}", filterBlockData, block);

                    var blockHashFromServer = block.Hash;

                    // The hash is recomputed for every override and filter pair, so the work grows
                    // with overrides times filters.
                    var localHash = ComputeUtility.Hash(new HashContext
                    {
                        CustomerUuid = filterBlockData.HashContext.CustomerUuid,
                        DeviceType = filterBlockData.HashContext.DeviceType,
                        ResourceType = filterBlockData.HashContext.ResourceType,
                        ResourceIdentifierMetadata = filterBlockData.HashContext.ResourceIdentifierMetadata
                    });

                    logger.LogDebug("OverridesV2Service: Comparing blocks {@LocalHash} and {@BlockesFromServer}", localHash, blockHashFromServer);

                    if (blockHashFromServer == localHash)
                    {
                        // The enum's name string is compared with the filter's text using ordinary
                        // case-sensitive string equality.
                        if (block.ActionType.ToString() == filterBlockData.ActionType)
                        {
                            var blockUuidFromServer = block.ResourceUuid;

                            // A null server UUID matches any filter UUID; only a non-null UUID has
                            // to equal the filter's.
                            if (blockUuidFromServer != null)
                            {
                                var blockUuidFromFilter = filterBlockData.ResourceUuid;

                                if (blockUuidFromServer != blockUuidFromFilter)
                                    continue;
                            }

                            blockModel.Add(block);

                            // Breaking after the first matching filter adds each override at most
                            // once, even when several filters match it.
                            break;
                        }
                    }
                }
            }

            logger.LogDebug("OverridesV2Service: Found {Count} matching overrides for the provided filters.", blockModel.Count);

            return Task.FromResult<IList<OverridesV2Model>>(blockModel);
        }
    }
}
