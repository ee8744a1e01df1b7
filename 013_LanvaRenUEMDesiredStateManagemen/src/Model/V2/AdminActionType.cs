/*
 * Enumerates the admin action types CLEAR_PASSCODE, DEVICE_LOCK and MAXIMUM_RESIDENT_USERS. They
 * are written to and read from JSON as the underscored EnumMember strings.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum AdminActionType
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        [EnumMember(Value = "CLEAR_PASSCODE")]
        CLEARPASSCODE = 2,

        [EnumMember(Value = "DEVICE_LOCK")]
        DEVICELOCK = 3,

        [EnumMember(Value = "MAXIMUM_RESIDENT_USERS")]
        MAXIMUMRESIDENTUSERS = 4
    }
}
