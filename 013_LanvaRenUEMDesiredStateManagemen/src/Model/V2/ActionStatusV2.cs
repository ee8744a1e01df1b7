/*
 * Lists the states an action can be in for the V2 model, serialized through StringEnumConverter as
 * the EnumMember strings. INPROGRESS is sent and read as "IN_PROGRESS", and values start at 1,
 * leaving 0 unnamed.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ActionStatusV2
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        [EnumMember(Value = "INITIALIZED")]
        INITIALIZED = 2,

        [EnumMember(Value = "IN_PROGRESS")]
        INPROGRESS = 3,

        [EnumMember(Value = "PROCESSED")]
        PROCESSED = 4,

        [EnumMember(Value = "FAILED")]
        FAILED = 5,

        [EnumMember(Value = "BLOCKED")]
        BLOCKED = 6
    }
}
