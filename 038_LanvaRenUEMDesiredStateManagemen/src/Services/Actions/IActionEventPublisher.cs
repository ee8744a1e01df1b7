/*
 * Publishes events for a batch of actions, using their device states, and reports the outcome as a
 * Result.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Result;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public interface IActionEventPublisher
    {
        /// <summary>
        /// Takes both lists together, so one call publishes for the whole batch.
        /// </summary>
        Task<Result.Result> PublishAsync(List<ActionModel> actions, List<DeviceStateEntity> deviceStateList, CancellationToken cancellationToken);
    }
}
