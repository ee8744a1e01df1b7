/*
 * Service run states, serialized as EnumMember strings by Newtonsoft and through
 * JsonStringEnumMemberConverter by System.Text.Json. Each member name is the same as its
 * EnumMember string, so name-based and member-based text agree. UNKNOWN is 0 and the default.
 */
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServices
{
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(LanvaRen.UEM.Extensions.Json.JsonStringEnumMemberConverter<WindowsServiceState>))]
    public enum WindowsServiceState
    {
        [System.Runtime.Serialization.EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 0,
        [System.Runtime.Serialization.EnumMember(Value = "CONTINUE_PENDING")]
        CONTINUE_PENDING = 1,
        [System.Runtime.Serialization.EnumMember(Value = "PAUSED")]
        PAUSED = 2,
        [System.Runtime.Serialization.EnumMember(Value = "PAUSE_PENDING")]
        PAUSE_PENDING = 3,
        [System.Runtime.Serialization.EnumMember(Value = "RUNNING")]
        RUNNING = 4,
        [System.Runtime.Serialization.EnumMember(Value = "START_PENDING")]
        START_PENDING = 5,
        /// <summary>
        /// These numbers are not the Win32 SERVICE_* state codes. STOPPED is 6 here, while Win32
        /// uses 1, so a raw Win32 state has to be mapped by name and not cast.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "STOPPED")]
        STOPPED = 6,
        [System.Runtime.Serialization.EnumMember(Value = "STOP_PENDING")]
        STOP_PENDING = 7
    }
}
