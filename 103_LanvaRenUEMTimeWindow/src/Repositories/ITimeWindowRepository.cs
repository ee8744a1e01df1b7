/*
 * Storage contract: GetByTypeAsync filters and returns TimeWindow, while saves and full reads use
 * DeviceTimeWindow.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.TimeWindow.Entities;

namespace LanvaRen.UEM.TimeWindow.Repositories;

public interface ITimeWindowRepository
{
    Task<ICollection<Entities.TimeWindow>> GetByTypeAsync(TimeWindowType timeWindowType);
    Task SaveAsync(ICollection<DeviceTimeWindow> timeWindows);
    /// <summary>
    /// Deletion goes by Guid identifiers, not by entity.
    /// </summary>
    Task DeleteAsync(ICollection<Guid> uuids);
    Task<ICollection<DeviceTimeWindow>> GetAllAsync();
}
