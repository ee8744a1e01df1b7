/*
 * One window within a day: its start in minutes after midnight, read from "HH:mm", plus a length
 * in minutes that may run past midnight.
 */
using System.Text.Json.Serialization;

namespace EvviNo.Hub.SfdAgent.TimeWindow.Model
{
    public class TimeWindow
    {
        [JsonPropertyName("start_time")]
        [JsonConverter(typeof(TimeOnlyConverter))]
        public int StartTimeInMinutes { get; set; }

        [JsonPropertyName("duration_in_minutes")]
        public int DurationInMinutes { get; set; }
    }
}
