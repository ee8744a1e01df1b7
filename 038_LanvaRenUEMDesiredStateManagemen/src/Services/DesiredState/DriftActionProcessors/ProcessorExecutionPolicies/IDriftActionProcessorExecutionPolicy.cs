using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors.ProcessorExecutionPolicies
{
    /// <summary>
    /// Represents a policy for executing drift action processors.
    /// </summary>
    public interface IDriftActionProcessorExecutionPolicy
    {
        string ProcessorName { get; }

        /// <summary>
        /// Determines whether the drift action processor should execute, for a specific device.
        /// </summary>
        Task<bool> ShouldExecuteAsync(
            DeviceStateEntity device,
            ResourcesResponse resourcesResponse,
            CancellationToken cancellationToken);
    }
}
