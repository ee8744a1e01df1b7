/*
 * Reports the status of a device action for V2 events as EnumMember strings in JSON. Unlike
 * ActionStatusV2, it has SUCCESS and DEVICE_STATE_CONFIRMED. IN_PROGRESS is 7 here but 3 there, so
 * map between them by name.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.Events
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum DeviceActionStatusV2
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        [EnumMember(Value = "INITIALIZED")]
        INITIALIZED = 2,

        [EnumMember(Value = "SUCCESS")]
        SUCCESS = 3,

        [EnumMember(Value = "FAILED")]
        FAILED = 4,

        [EnumMember(Value = "BLOCKED")]
        BLOCKED = 5,

        [EnumMember(Value = "DEVICE_STATE_CONFIRMED")]
        DEVICESTATECONFIRMED = 6,

        [EnumMember(Value = "IN_PROGRESS")]
        INPROGRESS = 7
    }
}
