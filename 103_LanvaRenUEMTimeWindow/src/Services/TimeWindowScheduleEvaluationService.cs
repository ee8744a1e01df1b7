/*
 * Decides whether an instant falls inside one schedule. The public entry point dispatches on the
 * schedule's runtime type together with its FrequencyType. Each check builds UTC start and end
 * instants from the schedule's dates and time strings through CreateUtcDate, then compares them
 * with the instant in UTC. Daily and weekly checks first reject days outside StartDate–EndDate
 * through IsOutsideActiveRange. A once schedule instead runs continuously from its start date and
 * time to its end date and time.
 */
using LanvaRen.UEM.TimeWindow.Entities;
using System.Globalization;

using DayOfWeek = LanvaRen.UEM.TimeWindow.Entities.DayOfWeek;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.TimeWindow.Services;

/// <summary>
/// Service for evaluating if a specific time falls within a configured schedule.
/// </summary>
public class TimeWindowScheduleEvaluationService : ITimeWindowScheduleEvaluationService
{
    #region Private Members

    private readonly ILogger logger;

    #endregion

    #region Public Interface

    public TimeWindowScheduleEvaluationService(ILogger<TimeWindowScheduleEvaluationService> logger)
    {
        this.logger = logger;
    }

    public bool IsWithinSchedule(BaseSchedule schedule, TimeWindowTimeZone timeZone, DateTime localTime)
    {
        // The runtime type and FrequencyType must agree. A mismatch, a plain BaseSchedule or a
        // Monthly schedule yields false.
        return schedule switch
        {
            OnceSchedule when schedule.FrequencyType == FrequencyType.Once => IsWithinSchedule(
                (OnceSchedule)schedule,
                timeZone,
                localTime),
            DailySchedule when schedule.FrequencyType == FrequencyType.Daily => IsWithinSchedule(
                (DailySchedule)schedule,
                timeZone,
                localTime),
            WeeklySchedule when schedule.FrequencyType == FrequencyType.Weekly => IsWithinSchedule(
                (WeeklySchedule)schedule,
                timeZone,
                localTime),
            _ => false
        };
    }

    #endregion

    #region Frequency-Specific Checks

    private bool IsWithinSchedule(OnceSchedule schedule, TimeWindowTimeZone timeZone, DateTime localTime)
    {
        var timeUtc = localTime.ToUniversalTime();

        var startUtc = CreateUtcDate(timeZone, schedule.StartDate, schedule.StartTime);
        // A null EndDate is replaced by the evaluation date, so the schedule ends at EndTime
        // today. With EndTime also null, that end is today's midnight, and any later instant today
        // falls outside.
        var endUtc = CreateUtcDate(timeZone, schedule.EndDate ?? localTime, schedule.EndTime);

        // Both bounds are inclusive.
        var result = timeUtc >= startUtc && timeUtc <= endUtc;

        logger.LogDebug(
            $"Once Schedule Check: Local:{localTime:o}/UTC: {timeUtc:o} is within start: {startUtc:o} - end: {endUtc:o}. Time Zone: {timeZone}: Result {result}",
            schedule);

        return result;
    }

    private bool IsWithinSchedule(DailySchedule schedule, TimeWindowTimeZone timeZone, DateTime localTime)
    {
        if (IsOutsideActiveRange(schedule, timeZone, localTime))
            return false;

        var timeUtc = localTime.ToUniversalTime();
        var startUtc = CreateUtcDate(timeZone, localTime, schedule.StartTime);
        // Start and end are both built on the evaluation day. A schedule whose EndTime is earlier
        // than StartTime, for example 22:00:00 to 02:00:00, therefore never matches.
        var endUtc = CreateUtcDate(timeZone, localTime, schedule.EndTime);

        var result = timeUtc >= startUtc && timeUtc <= endUtc;

        logger.LogDebug(
            $"Daily Schedule Check: Local:{localTime:o}/UTC: {timeUtc:o} is within start: {startUtc:o} - end: {endUtc:o}. Time Zone: {timeZone}: Result {result}");

        return result;
    }

    private bool IsWithinSchedule(WeeklySchedule schedule, TimeWindowTimeZone timeZone, DateTime localTime)
    {
        if (IsOutsideActiveRange(schedule, timeZone, localTime))
            return false;

        var timeUtc = localTime.ToUniversalTime();

        // In Local mode the local weekday is used, otherwise the UTC weekday. Near midnight the
        // two can differ: at UTC−5, Monday 21:00 local is Tuesday 02:00 UTC.
        var dayOfWeek = (DayOfWeek) (timeZone == TimeWindowTimeZone.Local ? localTime : timeUtc).DayOfWeek;
        if (schedule.FrequencyInterval.All(o => o != dayOfWeek))
        {
            logger.LogDebug($"Weekly Schedule Check: {dayOfWeek} is not in allowed frequency intervals", schedule);
            return false;
        }

        var startUtc = CreateUtcDate(timeZone, localTime, schedule.StartTime);
        var endUtc = CreateUtcDate(timeZone, localTime, schedule.EndTime);

        var result = timeUtc >= startUtc && timeUtc <= endUtc;

        logger.LogDebug(
            $"Schedule Check: Local:{localTime:o}/UTC: {timeUtc:o} is within start: {startUtc:o} - end: {endUtc:o}. Time Zone: {timeZone}: Result {result}",
            schedule);

        return result;
    }

    /// <summary>
    /// Compares calendar dates only, inclusive at both ends, in the zone the window uses. For a
    /// non-Local zone, StartDate is rebuilt as UTC midnight of its UTC date. A null EndDate becomes
    /// the evaluation instant, so the range never ends before today.
    /// </summary>
    private bool IsOutsideActiveRange(
        BaseSchedule schedule,
        TimeWindowTimeZone timeZone,
        DateTime localTime)
    {
        var zonedDate = timeZone == TimeWindowTimeZone.Local ? localTime : localTime.ToUniversalTime();
        var startDate = timeZone == TimeWindowTimeZone.Local
            ? schedule.StartDate
            : CreateUtcDate(timeZone, schedule.StartDate);
        var endDate = timeZone == TimeWindowTimeZone.Local
            ? schedule.EndDate ?? localTime
            : CreateUtcDate(timeZone, schedule.EndDate ?? localTime);

        if (zonedDate.Date < startDate.Date || zonedDate.Date > endDate.Date)
        {
            logger.LogDebug(
                $"Schedule is outside the active range. Time Zone: {timeZone}, Local: {localTime:o}, Zoned Date: {zonedDate:o}, start: {startDate:o}, end: {endDate:o}. {schedule}",
                schedule);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Keeps only the calendar date of date, converted to UTC first unless the zone is Local, and
    /// appends time or midnight. The result is parsed with the exact pattern MM/dd/yyyy HH:mm:ss,
    /// so a time not in 24-hour HH:mm:ss form makes ParseExact throw FormatException. Local parses
    /// as local wall time, other zones as UTC, and the result is returned in UTC. For example,
    /// Local on a UTC+2 device with time 08:00:00 gives 06:00 UTC on that day.
    /// </summary>
    private DateTime CreateUtcDate(TimeWindowTimeZone timeZone, DateTime date, string? time = null)
    {
        var zonedDate = timeZone == TimeWindowTimeZone.Local ? date : date.ToUniversalTime();
        var dateTime = FormattableString.Invariant($"{zonedDate:MM/dd/yyyy} {time ?? "00:00:00"}");

        return DateTime.ParseExact(
                dateTime,
                "MM/dd/yyyy HH:mm:ss",
                CultureInfo.InvariantCulture,
                timeZone == TimeWindowTimeZone.Local
                    ? DateTimeStyles.AssumeLocal
                    : DateTimeStyles.AssumeUniversal)
            .ToUniversalTime();
    }

    #endregion
}
