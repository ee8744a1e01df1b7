using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.TimeWindow.ResourceHandler
{
    /// <summary>
    /// Handler for time windows.
    /// Interface defines set of operations for a resource handler.
    /// </summary>
    public interface ITimeWindowHandler
    {
        /// <summary>
        /// Creates or updates time window by collecting payload from time window provider.
        /// </summary>
        /// <param name="resourceUuids">The unique identifiers.</param>
        /// <returns>task</returns>
        Task UpdateTimeWindowAsync(ICollection<Guid> resourceUuids);

        /// <summary>
        /// Deletes time windows.
        /// </summary>
        /// <param name="resourceUuids">The resource uuids.</param>
        /// <returns>task</returns>
        Task DeleteTimeWindowAsync(ICollection<Guid> resourceUuids);
    }
}
