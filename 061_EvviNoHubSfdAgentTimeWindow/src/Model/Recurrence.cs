/*
 * Says how often a schedule repeats. As TimeWindowValidator reads it, DAILY means every Interval
 * days from the start, and WEEKLY means the ByDay weekdays of every Interval-th week.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace EvviNo.Hub.SfdAgent.TimeWindow.Model
{
    public class Recurrence
    {
        [JsonPropertyName("frequency")]
        public FrequencyKind Frequency { get; set; }

        [JsonPropertyName("interval")]
        public int Interval { get; set; }

        [JsonPropertyName("by_day")]
        [JsonConverter(typeof(DayOfWeekListConverter))]
        public List<DayOfWeek> ByDay { get; set; }
    }
}
