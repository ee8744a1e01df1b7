using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// AC line status of the device, in the numbering Windows reports in SYSTEM_POWER_STATUS.ACLineStatus:
    /// 0 battery, 1 AC power, 255 not known.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<AcLineStatus>))]
    public enum AcLineStatus
    {
        [EnumMember(Value = "OFFLINE")]
        Offline = 0,
        [EnumMember(Value = "ONLINE")]
        Online = 1,
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 255
    }
}
