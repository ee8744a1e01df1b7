using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public interface IActionStore
    {
        /// <summary>
        /// Updates the action status in DSM and the 
        /// corresponding device-service.
        /// </summary>
        /// <param name="actionResults">The action results.</param>
        /// <param name="deviceUuid">The device uuid.</param>
        /// <param name="userUuid">The user uuid.</param>
        /// <returns></returns>
        Task UpdateActionsOnServerAsync(IEnumerable<ResourceActionResult> actionResults, Guid deviceUuid,
            Guid userUuid);

        /// <summary>
        /// Filters out actions that should not be posted back to the
        /// device-service during check-in/check-out.
        /// </summary>
        /// <param name="actionResults">The action results.</param>
        /// <returns>Filtered out action results including override sync status.</returns>
        Task<IEnumerable<ResourceActionResult>> FilterOutActionsForServerUpdateAsync(IEnumerable<ResourceActionResult> actionResults);
    }
}
