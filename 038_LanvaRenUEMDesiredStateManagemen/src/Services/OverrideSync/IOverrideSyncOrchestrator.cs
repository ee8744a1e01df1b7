using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.OverrideSync;

namespace LanvaRen.UEM.DesiredStateManagement.Services.OverrideSync
{
    /// <summary>
    /// Orchestrates override sync: groups requests, calls the client, applies overrides and updates checkpoints.
    /// </summary>
    public interface IOverrideSyncOrchestrator
    {
        void EnqueueOverrideSync(IReadOnlyList<Override> currentOverrides, OverrideSyncMode syncMode, DeviceStateEntity deviceState);

        Task<OverrideSyncOrchestratorResult> SyncOverridesAsync(IReadOnlyList<Override> currentOverrides, OverrideSyncMode syncMode, DeviceStateEntity deviceState, CancellationToken cancellationToken);
    }
}
