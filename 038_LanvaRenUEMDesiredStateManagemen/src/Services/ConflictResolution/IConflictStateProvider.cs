using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution
{
    /// <summary>
    /// Interface to handle conflict state actions.
    /// </summary>
    public interface IConflictStateProvider
    {
        /// <summary>
        /// Updates a collection of conflict state actions for actions in bulk.
        /// </summary>
        /// <param name="actions">The actions updated through public DSM apis.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        Task UpdateConflictResolutionStatesAsync(IEnumerable<ActionModel> actions, CancellationToken cancellationToken);

        /// <summary>
        /// Updates the conflict state using a full device state.
        /// </summary>
        /// <param name="deviceState">The full device state.</param>
        /// <param name="resourceTypes">The resource types getting updated.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        Task UpdateConflictResolutionStatesAsync(DeviceStateEntity deviceState, IEnumerable<ResourceType> resourceTypes, CancellationToken cancellationToken);
    }
}
