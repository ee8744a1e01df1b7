/*
 * Processes the results of resource actions reported for one device, user and tenant.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public interface IActionResultProcessor
    {
        /// <summary>
        /// The metaData dictionary travels with the results and desired resources, so the
        /// processing can use extra key-value context.
        /// </summary>
        Task ProcessActionResultAsync(IEnumerable<ResourceActionResult> resourceActionResult,
            IEnumerable<DesiredResource> desiredResources, Guid deviceUuid, Guid userUuid, Guid tenantUuid,
            IDictionary<string, string> metaData, CancellationToken cancellationToken);
    }
}
