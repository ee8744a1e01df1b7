/*
 * Thin pass-through over the time window repository for deleting, saving and listing device time
 * windows, with no checks or changes of its own. GetTimeWindowStatusAsync reads every stored
 * window and maps each one to a status record. That mapping marks every window UpToDate and copies
 * its uuid, version and last-updated time.
 */
using LanvaRen.UEM.TimeWindow.Entities;
using LanvaRen.UEM.TimeWindow.Extensions;
using LanvaRen.UEM.TimeWindow.Repositories;

namespace LanvaRen.UEM.TimeWindow.Services;

/// <summary>
/// Service for managing Time Windows CRUD operations.
/// </summary>
public class TimeWindowService: ITimeWindowService
{
    #region Private Members

    private readonly ITimeWindowRepository timeWindowRepository;

    #endregion

    #region Public Interface

    public TimeWindowService(ITimeWindowRepository timeWindowRepository)
    {
        this.timeWindowRepository = timeWindowRepository;
    }

    public async Task DeleteAsync(ICollection<Guid> timeWindowUuids)
    {
        await timeWindowRepository.DeleteAsync(timeWindowUuids);
    }

    public async Task SaveAsync(ICollection<DeviceTimeWindow> timeWindows)
    {
        await timeWindowRepository.SaveAsync(timeWindows);
    }

    public async Task<ICollection<DeviceTimeWindow>> GetAllAsync()
    {
        return await timeWindowRepository.GetAllAsync();
    }

    public async Task<ICollection<TimeWindowStatus>> GetTimeWindowStatusAsync()
    {
        var timeWindows = await timeWindowRepository.GetAllAsync();
        // ToList gives the caller a concrete collection rather than a lazy query.
        return timeWindows.Select(timeWindow => timeWindow.ToTimeWindowStatus()).ToList();
    }

    #endregion
}
