/*
 * Service contract with the repository's save, delete and get-all operations on DeviceTimeWindow,
 * plus a query for status of time windows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.TimeWindow.Entities;

namespace LanvaRen.UEM.TimeWindow.Services;

public interface ITimeWindowService
{
    Task SaveAsync(ICollection<DeviceTimeWindow> timeWindows);
    Task DeleteAsync(ICollection<Guid> timeWindowUuids);
    Task<ICollection<DeviceTimeWindow>> GetAllAsync();
    Task<ICollection<TimeWindowStatus>> GetTimeWindowStatusAsync();
}
