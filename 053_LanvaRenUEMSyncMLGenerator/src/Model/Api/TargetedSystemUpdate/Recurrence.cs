/*
 * A repeating schedule given as a frequency string, an integer interval and the days it applies to
 * as strings from by_day.
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate
{
    public class Recurrence
    {
        [JsonProperty("frequency")]
        public string Frequency { get; set; }

        [JsonProperty("interval")]
        public int Interval { get; set; }

        [JsonProperty("by_day")]
        public string[] ByDay { get; set; }
    }
}
