/*
 * Wraps time-window statuses so Newtonsoft writes them under a "time_windows" key; the collection
 * starts as an empty list.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.TimeWindow
{
    using LanvaRen.UEM.TimeWindow.Entities;
    using System.Collections.Generic;
    using System.Text.Json.Serialization;

    public class TimeWindowSampleData
    {
        [Newtonsoft.Json.JsonProperty("time_windows")]
        public ICollection<TimeWindowStatus> TimeWindows { get; set; } = new List<TimeWindowStatus>();
    }
}
