/*
 * Declares one asynchronous entry point that takes a device's resource actions, entitlement
 * response, device state and desired resources, matching the parameters of
 * IDriftActionProcessor.ProcessActionsAsync.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors
{
    public interface IDriftActionProcessorPipeline
    {
        Task ExecuteAsync(
            List<ResourceAction> actions,
            ResourcesResponse resourcesResponse,
            DeviceStateEntity device,
            List<DesiredResource> desiredResources,
            CancellationToken cancellationToken);
    }
}
