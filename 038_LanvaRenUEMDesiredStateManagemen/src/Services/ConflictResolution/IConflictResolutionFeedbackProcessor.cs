using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution
{
    /// <summary>
    /// Implements required methods to update the conflict resolution state after internal operations.
    /// </summary>
    public interface IConflictResolutionFeedbackProcessor
    {
        /// <summary>
        /// Updates the conflict states retained in Idm.
        /// </summary>
        /// <param name="resourceActionResult">The action result from client or desired state runner.</param>
        /// <param name="deviceUuid">The device uuid.</param>
        /// <param name="userUuid">The user uuid.</param>
        /// <param name="tenantUuid">The tenant uuid.</param>
        /// <param name="cancellationToken">The cancellation token instance</param>
        /// <returns></returns>
        Task ProcessActionAckForConflictResolutionAsync(IEnumerable<ResourceActionResult> resourceActionResult, Guid deviceUuid, Guid userUuid, Guid tenantUuid, CancellationToken cancellationToken);

        /// <summary>
        /// Updates the conflict states retained in Idm.
        /// </summary>
        /// <param name="resourceScheduleResultMessage">The resource schedule result message from the desired state runner.</param>
        /// <param name="cancellationToken">The cancellation token instance</param>
        /// <returns></returns>
        Task ProcessResourceScheduleFeedbackAsync(ResourceScheduleExecutionResult resourceScheduleResultMessage, CancellationToken cancellationToken);
    }


}
