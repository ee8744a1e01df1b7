using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors
{
    /// <summary>
    /// Represents a processor for drift actions.
    /// </summary>
    public interface IDriftActionProcessor
    {
        /// <summary>
        /// Gets the name of the processor.
        /// </summary>
        string ProcessorName { get; }

        /// <summary>
        /// Processes the specified drift actions.
        /// </summary>
        Task ProcessActionsAsync(List<ResourceAction> resourceActionsForDevice,
            ResourcesResponse resourcesResponse, DeviceStateEntity device, List<DesiredResource> desiredResources,
            CancellationToken cancellationToken);
    }
}
