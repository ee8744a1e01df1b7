/*
 * One window in which an update may run, given as a start time string and a length in minutes.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate
{
    using Newtonsoft.Json;

    public class TimeWindow
    {
        [JsonProperty("start_time")]
        public string StartTime { get; set; }

        [JsonProperty("duration_in_minutes")]
        public int DurationInMinutes { get; set; }
    }
}
