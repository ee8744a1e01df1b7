/*
 * Describes when a targeted system update runs: which actions to take, a start date, and
 * optionally an end date, time zone, recurrence and time windows, all under snake_case JSON names.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate
{
    using Newtonsoft.Json;

    public class SchedulePolicy
    {
        [JsonProperty("actions")]
        public string[] Actions { get; set; }

        [JsonProperty("start_date")]
        public string StartDate { get; set; }

        /// <summary>
        /// Null optional fields are left out of the JSON instead of being written as null, whereas
        /// actions and start_date are always written.
        /// </summary>
        [JsonProperty("end_date", NullValueHandling = NullValueHandling.Ignore)]
        public string EndDate { get; set; }

        [JsonProperty("time_zone", NullValueHandling = NullValueHandling.Ignore)]
        public string TimeZone { get; set; }

        [JsonProperty("recurrence", NullValueHandling = NullValueHandling.Ignore)]
        public Recurrence Recurrence { get; set; }

        [JsonProperty("time_windows", NullValueHandling = NullValueHandling.Ignore)]
        public TimeWindow[] TimeWindows { get; set; }
    }
}
