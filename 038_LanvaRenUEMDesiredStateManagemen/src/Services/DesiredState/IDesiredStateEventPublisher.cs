/*
 * Declares publishing of a device's desired resources together with the set of evaluated resource
 * types, returning a Result.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using System.Collections.Immutable;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    public interface IDesiredStateEventPublisher
    {
        /// <summary>
        /// isOfflineCheckin and dontUpdateFullStateDRLCache default to false, so callers may omit
        /// them.
        /// </summary>
        Task<LanvaRen.UEM.DesiredStateManagement.Result.Result> PublishAsync(List<DesiredResource> desiredState, DeviceStateEntity deviceState, ImmutableHashSet<ResourceType> evaluatedResourceTypes, CancellationToken cancellationToken, bool isOfflineCheckin = false, bool dontUpdateFullStateDRLCache = false);
    }
}
