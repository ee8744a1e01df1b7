/*
 * Decides whether a Schedule allows execution at a given UTC instant, and finds the next window
 * start within a fixed horizon. Both public methods first validate the schedule and then move the
 * instant onto the schedule's wall clock, UTC or the machine's local zone. A day qualifies when it
 * lies within the start and end dates and matches the daily or weekly recurrence, and its windows
 * are then laid over that day. IsExecutionWindowOpen checks today, and also yesterday when a
 * window passes midnight. GetNextWindowStart calls it first and then looks for the earliest future
 * start today or tomorrow. The class holds no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.TimeWindow.Model;

namespace EvviNo.Hub.SfdAgent.TimeWindow
{
    public static class TimeWindowValidator
    {
        /// <summary>
        /// Upper bound enforced by IsValidRecurrence; intervals from 1 to 999 inclusive pass.
        /// </summary>
        private const int MaxRecurrenceInterval = 999;

        /// <summary>
        /// Returns Broken for an invalid schedule. It returns Open when now falls inside one of
        /// today's windows, or inside a window of yesterday that runs past midnight, and Closed
        /// otherwise.
        /// </summary>
        public static TimeWindowResult IsExecutionWindowOpen(Schedule schedule, DateTime nowInUtc)
        {
            if (!IsValidSchedule(schedule))
                return TimeWindowResult.Broken;

            // The Kind of nowInUtc matters here. ToUniversalTime treats an Unspecified value as
            // local, ToLocalTime treats it as UTC, and both leave a value that already has the
            // target kind unchanged.
            DateTime now = schedule.TimeZone == TimezoneKind.UTC ? nowInUtc.ToUniversalTime() : nowInUtc.ToLocalTime();
            DateTime today = now.Date;

            // 1) Check today's candidate directly (covers windows that start today).
            if (IsWindowActiveForDate(schedule, today, now))
                return TimeWindowResult.Open;

            // 2) Only consider previous day when a window can cross midnight.
            DateTime yesterday = today.AddDays(-1);
            // A window at 23:00 lasting 120 minutes ends at 01:00, so at 00:30 only yesterday's
            // window contains now. If no window passes midnight, every window of yesterday ends
            // before today begins and cannot contain now.
            if (HasCrossMidnightWindow(schedule.TimeWindows))
            {
                if (IsWindowActiveForDate(schedule, yesterday, now))
                    return TimeWindowResult.Open;
            }

            return TimeWindowResult.Closed;
        }

        /// <summary>
        /// Returns nowInUtc when a window is already open. Otherwise it returns the UTC time of the
        /// earliest window start between now and now plus the horizon, or null when the schedule is
        /// invalid or no window starts in that span. Only today and tomorrow are searched.
        /// </summary>
        public static DateTime? GetNextWindowStart(Schedule schedule, DateTime nowInUtc)
        {
            if (!IsValidSchedule(schedule))
                return null;

            var windowStatus = IsExecutionWindowOpen(schedule, nowInUtc);
            if (windowStatus == TimeWindowResult.Open)
                return nowInUtc;

            // The same span limits both the tomorrow check below and each candidate start in
            // GetEarliestWindowStartForDate.
            TimeSpan horizon = SfdConstants.Tasks.RequiredAppsCheckHorizon;

            // Evaluate in schedule timezone (recurrence + window times are in that wall-clock)
            DateTime now = ToScheduleTime(schedule, nowInUtc);
            DateTime today = now.Date;

            // 1) Check today first
            var todayCandidate = GetEarliestWindowStartForDate(schedule, today, now, horizon);
            if (todayCandidate != null)
            {
                return ToUtc(schedule, todayCandidate.Value);
            }

            // 2) Check tomorrow only if it starts within horizon
            DateTime tomorrow = today.AddDays(1);
            // Tomorrow is searched only when its midnight lies within the horizon. If the horizon
            // were six hours and now were 20:00, midnight would be four hours away, so tomorrow
            // counts, but any window starting after 02:00 is still dropped by the limit.
            if ((tomorrow - now) <= horizon)
            {
                var tomorrowCandidate = GetEarliestWindowStartForDate(schedule, tomorrow, now, horizon);
                if (tomorrowCandidate == null) return null;
                return ToUtc(schedule, tomorrowCandidate.Value);
            }

            return null;
        }

        /// <summary>
        /// Applies the same date bounds and recurrence as IsWindowActiveForDate, then keeps the
        /// earliest start on dateOnly that is neither before now nor after now plus horizon.
        /// Durations play no part.
        /// </summary>
        private static DateTime? GetEarliestWindowStartForDate(Schedule schedule, DateTime dateOnly, DateTime now, TimeSpan horizon)
        {
            // Basic date bounds
            if (dateOnly < schedule.StartDate.Date) return null;
            if (schedule.EndDate.HasValue && dateOnly > schedule.EndDate.Value.Date) return null;

            // Check recurrence
            if (!DoesRecurrenceMatch(schedule, dateOnly)) return null;

            DateTime Limit = now.Add(horizon);

            DateTime? best = null;
            foreach (var window in schedule.TimeWindows)
            {
                // A start from TimeOnlyConverter lies between 0 and 1439 minutes, so it stays on
                // dateOnly; for example, 90 gives 01:30.
                DateTime start = dateOnly.AddMinutes(window.StartTimeInMinutes);

                // Only future starts (now <= start <= now+horizon)
                if (start >= now && start <= Limit)
                {
                    if (best == null || start < best.Value)
                        best = start;
                }
            }

            return best;
        }

        /// <summary>
        /// Same conversion as in IsExecutionWindowOpen. The result is the wall-clock time against
        /// which dates, recurrence and window starts are compared.
        /// </summary>
        private static DateTime ToScheduleTime(Schedule schedule, DateTime utc)
        {
            return schedule.TimeZone == TimezoneKind.UTC
                ? utc.ToUniversalTime()
                : utc.ToLocalTime();
        }

        /// <summary>
        /// Reverses ToScheduleTime. A UTC wall-clock value only gets its Kind set, while a local
        /// one is marked Local and then converted to UTC with the machine's time zone rules.
        /// </summary>
        private static DateTime ToUtc(Schedule schedule, DateTime scheduleTime)
        {
            return schedule.TimeZone == TimezoneKind.UTC
                ? DateTime.SpecifyKind(scheduleTime, DateTimeKind.Utc)
                : DateTime.SpecifyKind(scheduleTime, DateTimeKind.Local).ToUniversalTime();
        }

        /// <summary>
        /// True when any window's end, start plus duration, reaches a full day. For example, 22:00
        /// (1320) plus 180 gives 1500 minutes, whose Days part is 1. An end of exactly 1440 counts
        /// as well.
        /// </summary>
        private static bool HasCrossMidnightWindow(List<Model.TimeWindow> timeWindows)
        {
            for (int i = 0; i < timeWindows.Count; i++)
            {
                var w = timeWindows[i];
                int endMinutes = w.StartTimeInMinutes + w.DurationInMinutes;
                if (TimeSpan.FromMinutes(endMinutes).Days > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks, in order, for null, a default StartDate, an undefined TimeZone, the recurrence
        /// and the windows. It logs the first failure as an error and returns false there; EndDate,
        /// durations and Actions are not checked.
        /// </summary>
        private static bool IsValidSchedule(Model.Schedule schedule)
        {
            if (schedule == null)
            {
                Logger.TraceSource.Error($"Schedule is null.");
                return false;
            }

            if (schedule.StartDate == default)
            {
                Logger.TraceSource.Error($"Schedule StartDate cannot be default {schedule.StartDate}");
                return false;
            }

            // The converters' Enum.TryParse accepts numeric text, so an undefined value such as 7
            // can arrive here; IsDefined rejects it.
            if (!Enum.IsDefined(typeof(TimezoneKind), schedule.TimeZone))
            {
                Logger.TraceSource.Error($"Schedule TimeZone is not defined: {schedule.TimeZone}");
                return false;
            }

            if (!IsValidRecurrence(schedule.Recurrence)) return false;
            if (!IsValidTimeWindows(schedule.TimeWindows)) return false;

            return true;
        }

        /// <summary>
        /// ByDay is required only for WEEKLY; a DAILY recurrence may leave it null.
        /// </summary>
        private static bool IsValidRecurrence(Model.Recurrence recurrence)
        {
            if (recurrence == null)
            {
                Logger.TraceSource.Error("Recurrence is null.");
                return false;
            }

            if (!Enum.IsDefined(typeof(FrequencyKind), recurrence.Frequency))
            {
                Logger.TraceSource.Error($"Recurrence Frequency is not defined: {recurrence.Frequency}");
                return false;
            }

            // DoesRecurrenceMatch uses Interval as a modulus, so zero has to be rejected here; a
            // modulus of zero would throw DivideByZeroException.
            if (recurrence.Interval <= 0)
            {
                Logger.TraceSource.Error($"Recurrence Interval must be greater than zero: {recurrence.Interval}");
                return false;
            }

            if (recurrence.Interval > MaxRecurrenceInterval)
            {
                Logger.TraceSource.Error($"Recurrence Interval must not exceed {MaxRecurrenceInterval}: {recurrence.Interval}");
                return false;
            }

            if (recurrence.Frequency == FrequencyKind.WEEKLY)
            {
                if (recurrence.ByDay == null || recurrence.ByDay.Count == 0)
                {
                    Logger.TraceSource.Error("Recurrence ByDay is required for Weekly frequency and cannot be null or empty.");
                    return false;
                }

                // Numeric text read by DayOfWeekListConverter can give values outside Sunday to
                // Saturday, such as 9, which this rejects.
                if (recurrence.ByDay.Any(day => !Enum.IsDefined(typeof(DayOfWeek), day)))
                {
                    Logger.TraceSource.Error("Recurrence ByDay contains invalid DayOfWeek values.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only presence is checked; start times and durations are accepted as they are.
        /// </summary>
        private static bool IsValidTimeWindows(List<Model.TimeWindow> timeWindows)
        {
            if (timeWindows == null || timeWindows.Count == 0)
            {
                Logger.TraceSource.Error("TimeWindows cannot be null or empty.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tests whether now lies in any window anchored on baseDate. Because baseDate may be
        /// yesterday, a window that runs past midnight is reached from the day it starts.
        /// Rejections are logged at information level.
        /// </summary>
        private static bool IsWindowActiveForDate(Schedule schedule, DateTime baseDate, DateTime now)
        {
            DateTime baseDateOnly = baseDate.Date;
            DateTime scheduleStartDate = schedule.StartDate.Date;

            if (baseDateOnly < scheduleStartDate)
            {
                Logger.TraceSource.Information($"Base date {baseDateOnly:d} is before schedule StartDate {scheduleStartDate:d}.");
                return false;
            }

            if (schedule.EndDate.HasValue && baseDateOnly > schedule.EndDate.Value.Date)
            {
                Logger.TraceSource.Information($"Base date {baseDateOnly:d} is after schedule EndDate {schedule.EndDate.Value.Date:d}.");
                return false;
            }

            if (!DoesRecurrenceMatch(schedule, baseDateOnly))
            {
                Logger.TraceSource.Information($"Recurrence pattern does not match for base date {baseDateOnly:d}.");
                return false;
            }

            var windows = schedule.TimeWindows;
            for (int i = 0; i < windows.Count; i++)
            {
                var window = windows[i];
                DateTime windowStart = baseDateOnly.AddMinutes(window.StartTimeInMinutes);
                // With both bounds included, 08:00 plus 60 minutes is still open at exactly
                // 09:00:00, and a zero duration matches only the exact start instant.
                DateTime windowEnd = windowStart.AddMinutes(window.DurationInMinutes); // windowEnd is inclusive

                if (now >= windowStart && now <= windowEnd)
                {
                    Logger.TraceSource.Information($"Current time {now:o} is within window starting at {windowStart:o} and ending at {windowEnd:o}.");
                    return true;
                }
            }

            Logger.TraceSource.Information($"Current time {now:o} did not fall within any of the {windows.Count} configured windows for date {baseDateOnly:d}.");
            return false;
        }

        /// <summary>
        /// DAILY counts whole days since StartDate, so interval 3 matches days 0, 3, 6 and so on.
        /// WEEKLY requires the weekday to be in ByDay and the number of Monday-based weeks since
        /// the start week to be a multiple of Interval.
        /// </summary>
        private static bool DoesRecurrenceMatch(Schedule schedule, DateTime baseDateOnly)
        {
            var recurrence = schedule.Recurrence;
            DateTime scheduleStartOnly = schedule.StartDate.Date;

            // Both values are midnight dates, so the difference is a whole number of days.
            int totalDays = (baseDateOnly - scheduleStartOnly).Days;

            if (totalDays < 0)
            {
                return false;
            }

            if (recurrence.Frequency == FrequencyKind.DAILY)
            {
                return totalDays % recurrence.Interval == 0;
            }
            else if (recurrence.Frequency == FrequencyKind.WEEKLY)
            {
                if (recurrence.ByDay == null || !recurrence.ByDay.Contains(baseDateOnly.DayOfWeek))
                {
                    Logger.TraceSource.Information($"Base date {baseDateOnly:d} DayOfWeek {baseDateOnly.DayOfWeek} is not in Recurrence ByDay.");
                    return false;
                }

                DateTime scheduleWeekStart = StartOfWeek(scheduleStartOnly, DayOfWeek.Monday);
                DateTime baseWeekStart = StartOfWeek(baseDateOnly, DayOfWeek.Monday);
                // With interval 2 and a Wednesday start, the Monday five days later is in week 1
                // and fails, while the Monday after that, in week 2, matches. Days of the start
                // week that come before the start are already refused by the totalDays check.
                int weekDiff = (baseWeekStart - scheduleWeekStart).Days / 7;

                return weekDiff % recurrence.Interval == 0;
            }

            // Reached only for a frequency other than DAILY or WEEKLY, which validation already
            // excludes.
            return false;
        }

        /// <summary>
        /// Steps back to the latest startOfWeek day, or stays on dt if it is one. For a Sunday,
        /// Sunday (0) minus Monday (1) gives -1, (7 - 1) % 7 = 6, so it goes back six days to
        /// Monday.
        /// </summary>
        private static DateTime StartOfWeek(DateTime dt, DayOfWeek startOfWeek = DayOfWeek.Monday)
        {
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            return dt.AddDays(-1 * diff).Date;
        }
    }
}
