using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events
{
    /// <summary>
    /// Status of an action on the device.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum DeviceActionStatus
    {
        [EnumMember(Value = "action_requested")]
        Action_requested = 1,

        [EnumMember(Value = "action_sent")]
        Action_sent = 2,

        [EnumMember(Value = "action_initiated")]
        Action_initiated = 3,

        [EnumMember(Value = "action_completed")]
        Action_completed = 4,

        [EnumMember(Value = "action_failed")]
        Action_failed = 5,

        [EnumMember(Value = "action_canceled")]
        Action_canceled = 6
    }
}
