/*
 * Maps one workflow trigger from JSON by property name: a type, event names, a schedule time in
 * minutes and device-state change events.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity.Workflow
{
    public class WorkflowTriggerResponseModel
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Both lists start as null, so an absent events or trigger_metadata field leaves null, not
        /// an empty list.
        /// </summary>
        [JsonProperty("events")]
        public IEnumerable<string> TriggerEvent { get; set; } = null;

        [JsonProperty("schedule_time")]
        public long ScheduleTriggerValueInMins { get; set; }

        [JsonProperty("trigger_metadata")]
        public IEnumerable<string> DeviceStateChangeEvents { get; set; } = null;
    }
}
