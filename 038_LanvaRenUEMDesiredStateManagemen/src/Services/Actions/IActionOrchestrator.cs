/*
 * Runs resource actions for one device, user and tenant against the entitlements and desired
 * resources, then records their outcome.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public interface IActionOrchestrator
    {
        /// <summary>
        /// Uses the entitlements and desired resources to execute the given resource actions for
        /// the device, user and tenant identified by the three Guids.
        /// </summary>
        Task ExecuteAsync(ResourcesResponse entitlements, IEnumerable<ResourceAction> resourceActions,
            IEnumerable<DesiredResource> desiredResources, Guid deviceUuid, Guid userUuid, Guid tenantUuid,
            CancellationToken cancellationToken);

        /// <summary>
        /// Records the outcome after execution: it takes the collected results instead of actions
        /// and uses the same context as ExecuteAsync.
        /// </summary>
        Task UpdateActionStatusAsync(ResourcesResponse entitlements, IEnumerable<DesiredResource> desiredResources,
            Guid deviceUuid, Guid userUuid, Guid tenantUuid,
            IReadOnlyCollection<ResourceActionResult> resourceActionsResult, CancellationToken cancellationToken);
    }
}
