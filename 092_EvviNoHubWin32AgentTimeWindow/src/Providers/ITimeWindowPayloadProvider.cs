using LanvaRen.UEM.TimeWindow.Entities;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.TimeWindow.Providers
{
    /// <summary>
    /// Interface that defines methods to get time window payload from the resource server.
    /// </summary>
    public interface ITimeWindowPayloadProvider
    {
        /// <summary>
        /// Gets the time windows.
        /// </summary>
        /// <param name="resourceUuids">The resource uuids.</param>
        /// <returns>List of time windows.</returns>
        Task<ICollection<DeviceTimeWindow>> GetTimeWindowsAsync(ICollection<Guid> resourceUuids);
    }
}
