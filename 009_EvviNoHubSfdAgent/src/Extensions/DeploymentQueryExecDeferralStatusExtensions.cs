using System;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.SfdAgent.Extensions
{
    /// <summary>
    /// DeploymentQueryExecDeferralStatusExtensions
    /// </summary>
    public static class DeploymentQueryExecDeferralStatusExtensions
    {
        /// <summary>
        /// Parses a datetime string and converts to universal time (UTC) for cross tz compat
        /// <param name="deferralStatusTimeStr">The ScheduleExec or StateUpdated datetime string to parse and convert to UTC</param>
        /// <param name="defaultTime">This return this value upon failure.</param>
        /// </summary>
        /// <returns>The parsed UTC time, specified default value otherwise.</returns>
        public static DateTime GetDeferralStatusTimeUtc(string deferralStatusTimeStr, DateTime defaultTime)
        {
            // Convert to universal time to avoid cross timezone deferral evaluation issues.
            if (!DateTime.TryParse(deferralStatusTimeStr, out var scheduleTime))
            {
                return defaultTime;
            }

            if (scheduleTime.Kind == DateTimeKind.Unspecified)
            {
                return new DateTime(scheduleTime.Ticks, DateTimeKind.Utc);
            }

            return scheduleTime.Kind == DateTimeKind.Utc ? scheduleTime : scheduleTime.ToUniversalTime();
        }

        /// <summary>
        /// Returns UTC time from local time for the deferral status.
        /// </summary>
        /// <param name="status">The deployment query deferral status object.</param>
        public static DateTime GetScheduleExecTimeUtc(this DeploymentQueryExecDeferralStatus status)
        {
            return GetDeferralStatusTimeUtc(status.ScheduleExec, DateTime.MinValue);
        }

        /// <summary>
        /// Returns UTC time from local time for the deferral status.
        /// </summary>
        /// <param name="status">The deployment query deferral status object.</param>
        public static DateTime GetStateUpdatedTimeUtc(this DeploymentQueryExecDeferralStatus status)
        {
            return GetDeferralStatusTimeUtc(status.StateUpdated, DateTime.MinValue);
        }

        /// <summary>
        /// Returns true if this is a buyout grace period deferral , false otherwise.
        /// </summary>
        /// <param name="status">The DeploymentQueryExecDeferralStatus result instance.</param>
        /// <param name="currentTimeUtc">The current time in UTC</param>
        public static bool IsFinalGraceDeferral(this DeploymentQueryExecDeferralStatus status, DateTime currentTimeUtc)
        {
            var execTime = GetScheduleExecTimeUtc(status);
            var startTime = GetStateUpdatedTimeUtc(status);
            var duration = execTime - startTime;
            // 29 and 31 minute grace periods indicate final grace deferrals vs snap offsets
            return duration.TotalMinutes > 29 && duration.TotalMinutes < 31 && execTime > currentTimeUtc;
        }
    }
}
