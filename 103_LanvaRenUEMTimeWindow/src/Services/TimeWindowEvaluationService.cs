/*
 * Answers whether the device is currently inside any active time window of a given type. It loads
 * the windows of that type from the repository and skips inactive ones. Each schedule is handed,
 * with its window's time zone, to the schedule evaluation service, and the first schedule that
 * matches ends the search. IsAvailable false means no windows of that type exist, so Value should
 * not be relied on. Otherwise Value reports whether any schedule matched.
 */
using LanvaRen.UEM.TimeWindow.Entities;
using LanvaRen.UEM.TimeWindow.Repositories;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.TimeWindow.Services;

public class TimeWindowEvaluationService : ITimeWindowEvaluationService
{
    #region Private Members

    private readonly ILogger logger;
    private readonly ITimeWindowRepository timeWindowRepository;
    private readonly ITimeWindowScheduleEvaluationService scheduleEvaluationService;

    #endregion

    #region Public Interface

    public TimeWindowEvaluationService(
        ILogger<TimeWindowEvaluationService> logger,
        ITimeWindowRepository timeWindowRepository,
        ITimeWindowScheduleEvaluationService scheduleEvaluationService)
    {
        this.logger = logger;
        this.timeWindowRepository = timeWindowRepository;
        this.scheduleEvaluationService = scheduleEvaluationService;
    }

    /// <summary>
    /// deviceTime lets a caller or test fix the evaluation instant; when it is null, the local
    /// clock is read once. That single instant is passed to every schedule check, so all windows
    /// are judged against the same moment.
    /// </summary>
    public async Task<TimeWindowEvaluationResult> EvaluateAsync(TimeWindowType type, DateTime? deviceTime = null)
    {
        // Capture local time for evaluation
        var now = deviceTime ?? DateTime.Now;
        var utcNow = now.ToUniversalTime();

        logger.LogDebug($"Evaluating Time Windows of type: {type}. Current Time: Local {now:o}, UTC: {utcNow:o}");

        // Fetch all time windows of the given type
        var timeWindows = await timeWindowRepository.GetByTypeAsync(type) ?? [];
        // A null repository result becomes an empty list just above, so both cases take this
        // branch.
        if (timeWindows.Count == 0)
        {
            logger.LogWarning($"No time windows found of type: {type}. Setting evaluation result to default behavior");
            return new TimeWindowEvaluationResult(false, false);
        }

        // Evaluate Enabled & Active Time Windows 
        foreach (var timeWindow in timeWindows)
        {
            // An inactive window contributes nothing, even when its schedules would match.
            if (!timeWindow.IsActive)
                continue;

            foreach (var schedule in timeWindow.Schedules)
            {
                // Is device processing time part of the schedule
                if (!scheduleEvaluationService.IsWithinSchedule(schedule, timeWindow.TimeZone, now))
                {
                    logger.LogDebug("Device is not in {@schedule}, {timeWindowUuid}", schedule,
                        timeWindow.TimeWindowUuid);
                    continue;
                }

                logger.LogInformation(
                    $"Device is currently IN a Time Window. Local Time: {now:o} (UTC: {utcNow:o}) Time Window: [Uuid: {timeWindow.TimeWindowUuid}, Type: {timeWindow.Type}, Time Zone: {timeWindow.TimeZone}, Version: {timeWindow.Version}] - Active Schedule: {schedule}",
                    schedule);

                return new TimeWindowEvaluationResult(true, true);
            }
        }

        logger.LogInformation(
            $"Device is not IN a Time Window. Evaluated {timeWindows.Count} Time Windows of type: {type}. Current Time: Local {now:O}, UTC: {utcNow:o}");

        return new TimeWindowEvaluationResult(true, false);
    }

    #endregion
}
