/*
 * Holds the JSON-mapped settings of a recurring schedule timer: an interval, its unit, and the
 * start and end of a random value range. The parameterless constructor gives 30 minutes with a 0
 * to 0 range, and the other constructor stores its arguments as given, without range checks.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using Newtonsoft.Json;

namespace LanvaRen.UEM.WorkflowEngine.Models
{
    public class ScheduleTimerConfiguration
    {
        public ScheduleTimerConfiguration()
        {
            Interval = 30;
            RecurrenceIntervalUnit = RecurrenceIntervalUnit.Minutes;
            RandomValueRangeStart = 0;
            RandomValueRangeEnd = 0;
        }

        public ScheduleTimerConfiguration(int interval, RecurrenceIntervalUnit recurrenceIntervalUnit, int randomValueRangeStart, int randomValueRangeEnd)
        {
            Interval = interval;
            RecurrenceIntervalUnit = recurrenceIntervalUnit;
            RandomValueRangeStart = randomValueRangeStart;
            RandomValueRangeEnd = randomValueRangeEnd;
        }

        /// <summary>
        /// Interval is a long but the constructor takes an int, so values beyond int range can only
        /// arrive through the setter or deserialization.
        /// </summary>
        [JsonProperty("interval")]
        public long Interval { get; set; }

        [JsonProperty("recurrence_interval_unit")]
        public RecurrenceIntervalUnit RecurrenceIntervalUnit { get; set; }

        [JsonProperty("random_value_range_start")]
        public int RandomValueRangeStart { get; set; }

        [JsonProperty("random_value_range_end")]
        public int RandomValueRangeEnd { get; set; }
    }
}
