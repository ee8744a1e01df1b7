using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.TimeWindow;
using EvviNo.Hub.SfdAgent.TimeWindow.Model;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Encapsulates time-window (schedule) logic for recipe execution.
    /// Stateless with respect to execution progress: decisions depend solely on current time.
    /// </summary>
    public class SchedulePolicy
    {
        /// <summary>
        /// Storage record of the policy that holds the schedules.
        /// </summary>
        private readonly IStateRecord policyRecord;

        /// <summary>
        /// Schedules read from the state store, if any.
        /// </summary>
        private readonly IReadOnlyList<Schedule> schedules;

        /// <summary>
        /// Constructs a policy using the schedules stored for the given manifest.
        /// </summary>
        /// <param name="manifestId">The manifest id whose schedules are stored.</param>
        /// <param name="stateStore">The state store used to lookup the schedules stored after enroll command.</param>
        public SchedulePolicy(Guid manifestId, IStateStore stateStore)
        {
            if (stateStore.OpenRecord("Policy", manifestId.AsString(false), true, out policyRecord) && policyRecord.Exists())
            {
                schedules = GetSchedulesFromStore();
            }

            (policyRecord as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Indicates whether a schedule was supplied.
        /// </summary>
        public bool HasSchedule => schedules != null && schedules.Any();

        /// <summary>
        /// Determines whether the current UTC time falls within any of the supplied schedules.
        /// Edge rules:
        /// - Null or empty schedule list → window is open (execute immediately).
        /// - Invalid schedule → window is open (execute immediately).
        /// </summary>
        /// <param name="schedules">The time window schedules to check against.</param>
        /// <param name="nowInUtc">The current UTC time.</param>
        /// <returns>
        /// <c>true</c> if the current time is within the window or if the window is open by default;
        /// <c>false</c> if the current time is outside all defined windows.
        /// </returns>
        public static bool IsWindowOpen(IReadOnlyList<Schedule> schedules, DateTime nowInUtc)
        {
            // No schedules → always allow
            if (schedules == null || !schedules.Any())
            {
                Logger.TraceSource.Information("No schedules provided. Proceeding with execution.");
                return true;
            }

            foreach (var schedule in schedules)
            {
                var result = TimeWindowValidator.IsExecutionWindowOpen(schedule, nowInUtc);

                switch (result)
                {
                    case TimeWindowResult.Open:
                        Logger.TraceSource.Information("Current time is within one of the defined windows. Proceeding.");
                        return true;

                    case TimeWindowResult.Broken:
                        Logger.TraceSource.Warning("Invalid schedule encountered during window check. Reverts to default behavior: execute immediately.");
                        return true;

                    case TimeWindowResult.Closed:
                        Logger.TraceSource.Information("Current time is outside one of the defined windows. Continuing to check other schedules.");
                        continue;
                }
            }
            Logger.TraceSource.Information("Current time is outside all defined windows. Skipping execution.");
            return false;
        }

        /// <summary>
        /// Retrieves schedules for a specific action from the loaded schedules.
        /// </summary>
        /// <param name="actionKind">Action kind to filter by.</param>
        /// <returns>Read-only list of schedules containing the specified action.</returns>
        public IReadOnlyList<Schedule> GetSchedulesForAction(ActionKind actionKind)
        {
            if (!HasSchedule)
            {
                Logger.TraceSource.Information($"No schedules available for action: {actionKind}");
                return Array.Empty<Schedule>();
            }

            var filteredSchedules = schedules
                .Where(s => s != null && s.Actions != null && s.Actions.Contains(actionKind))
                .ToList();

            Logger.TraceSource.Information($"Found {filteredSchedules.Count} schedules for action: {actionKind}");
            
            return filteredSchedules;
        }

        /// <summary>
        /// Determines whether the current UTC time falls within a window for a specific action.
        /// </summary>
        /// <param name="actionKind">The action kind to check.</param>
        /// <param name="nowInUtc">The current time in UTC.</param>
        /// <returns>True if the action can execute now; otherwise False.</returns>
        public bool IsWindowOpenForAction(ActionKind actionKind, DateTime nowInUtc)
        {
            var actionSchedules = GetSchedulesForAction(actionKind);
            
            // Special handling for Configure action: also check Install schedules
            if (actionKind == ActionKind.Configure)
            {
                // Combine Configure and Install schedules
                actionSchedules = actionSchedules.Concat(GetSchedulesForAction(ActionKind.INSTALL)).Distinct().ToList();
            }
            
            return IsWindowOpen(actionSchedules, nowInUtc);
        }

        /// <summary>
        /// Computes the earliest next window start (UTC) across all schedules for a specific action.
        /// Returns null when no schedules exist or no next window start is found.
        /// </summary>
        /// <param name="actionKind">The action kind to get window start for.</param>
        /// <param name="nowInUtc">The current time in UTC.</param>
        /// <returns>The earliest next window start time for the action, or null if unavailable.</returns>
        public DateTime? GetNextWindowStartForAction(ActionKind actionKind, DateTime nowInUtc)
        {
            if (!HasSchedule)
            {
                return null;
            }

            var actionSchedules = GetSchedulesForAction(actionKind);
            
            // Special handling for Configure action: also get Install schedules
            if (actionKind == ActionKind.Configure)
            {
                actionSchedules = actionSchedules.Concat(GetSchedulesForAction(ActionKind.INSTALL)).Distinct().ToList();
            }
            
            DateTime? earliest = null;
            foreach (var schedule in actionSchedules)
            {
                var next = TimeWindowValidator.GetNextWindowStart(schedule, nowInUtc);
                if (next.HasValue)
                {
                    if (!earliest.HasValue || next.Value < earliest.Value)
                    {
                        earliest = next.Value;
                    }
                }
            }

            if (earliest.HasValue)
            {
                Logger.TraceSource.Information($"Next window for action {actionKind} is {earliest:o}.");
            }
            else
            {
                Logger.TraceSource.Information($"No future window found for action {actionKind} within safety-net horizon.");
            }

            return earliest;
        }

        /// <summary>
        /// Retrieves schedules from the state store.
        /// </summary>
        /// <returns>A read-only list of schedules, or empty if none are found.</returns>
        private IReadOnlyList<Schedule> GetSchedulesFromStore()
        {
            try
            {
                var schedulesData = policyRecord.GetValue<string>("Schedules", null);

                if (string.IsNullOrWhiteSpace(schedulesData))
                {
                    Logger.TraceSource.Warning("Schedules do not exist for this manifest Id");
                    return Array.Empty<Schedule>();
                }

                Logger.TraceSource.Information("Schedules read from policy record: " + schedulesData);

                var schedules = JsonSerializer.Deserialize<IReadOnlyList<Schedule>>(schedulesData);
                return schedules ?? Array.Empty<Schedule>();
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Error occurred while reading schedules: {e}");
                return Array.Empty<Schedule>();
            }
        }
    }
}
