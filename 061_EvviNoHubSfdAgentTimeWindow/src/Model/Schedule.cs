/*
 * Root of a deserialized schedule. It holds start and optional end dates bounding which days
 * count, the time zone whose wall clock the windows use, a recurrence picking the days, the
 * windows within each day, and the listed actions.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace EvviNo.Hub.SfdAgent.TimeWindow.Model
{
    public class Schedule
    {
        [JsonPropertyName("start_date")]
        [JsonConverter(typeof(DateOnlyConverter))]
        public DateTime StartDate { get; set; }

        [JsonPropertyName("end_date")]
        [JsonConverter(typeof(DateOnlyConverter))]
        public DateTime? EndDate { get; set; }

        [JsonPropertyName("time_zone")]
        public TimezoneKind TimeZone { get; set; }

        [JsonPropertyName("recurrence")]
        public Recurrence Recurrence { get; set; }


        [JsonPropertyName("time_windows")]
        public List<TimeWindow> TimeWindows { get; set; }

        [JsonPropertyName("actions")]
        public List<ActionKind> Actions { get; set; }
    }
}
