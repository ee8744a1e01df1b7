/*
 * Whether a workflow trigger is a schedule, an event, both or none; JSON uses the EnumMember
 * names, such as SCHEDULE_AND_EVENT.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TriggerType
    {
        [EnumMember(Value = "NONE")]
        None,

        [EnumMember(Value = "SCHEDULE")]
        Schedule,

        [EnumMember(Value = "EVENT")]
        Event,

        [EnumMember(Value = "SCHEDULE_AND_EVENT")]
        ScheduleAndEvent
    }
}
