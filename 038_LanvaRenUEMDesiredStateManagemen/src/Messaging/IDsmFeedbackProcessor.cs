/*
 * Declares how feedback is produced from action results, from resources paired with their
 * overrides, and from blocked override pairs, each scoped to a device and user.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging
{
    public interface IDsmFeedbackProcessor
    {
        Task ProcessActionResultsForFeedbackAsync(IEnumerable<ResourceActionResult> resourceActionResults, IEnumerable<DesiredResource> desiredResources,
            System.Guid deviceUuid, System.Guid userUuid, System.Guid tenantUuid, CancellationToken cancellationToken);

        Task ProcessResourcesAndOverridesForFeedbackAsync(IEnumerable<(DesiredResource resource, IEnumerable<OverrideModel> overrides)> resourcesAndOverrides, 
            System.Guid deviceUuid, System.Guid userUuid, System.Guid tenantUuid, CancellationToken cancellationToken);
        
        /// <summary>
        /// Unlike the two async members, this returns void and takes no tenant identifier; each
        /// tuple pairs a resource override with a compliance override.
        /// </summary>
        void ProcessBlockedOverridesForFeedback(IEnumerable<(OverrideModel resourceOverride, OverrideModel complianceOverride)> overrideModels, System.Guid deviceUuid,
            System.Guid userUuid, CancellationToken cancellationToken);
    }
}
