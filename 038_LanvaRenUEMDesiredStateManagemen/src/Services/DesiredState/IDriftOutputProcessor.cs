/*
 * Declares the step that turns a device's drift outputs into resource actions, given the
 * entitlement response, desired resources, a reprocess interval and resource types that block
 * removal.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    public interface IDriftOutputProcessor
    {
        /// <summary>
        /// driftProperties defaults to null, so callers may omit it.
        /// </summary>
        Task<IEnumerable<ResourceAction>> ProcessDriftOutputToGenerateActionsAsync(
            DeviceStateEntity deviceState,
            IEnumerable<DriftOutput> driftOutput,
            ResourcesResponse entitlementResponse,
            DesiredResources desiredResources,
            double reprocessActionTimeInterval,
            List<ResourceType> blockRemoveActionResourceTypes,
            CancellationToken cancellationToken,
            Dictionary<string, string>? driftProperties = null);
    }
}
