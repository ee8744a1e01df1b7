using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Battery capacity and performance health overall status.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<BatteryHealth>))]
    public enum BatteryHealth
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "COLD")]
        Cold = 1,
        [EnumMember(Value = "DEAD")]
        Dead = 2,
        [EnumMember(Value = "GOOD")]
        Good = 3,
        [EnumMember(Value = "HEALTH_OVER_VOLTAGE")]
        HealthOverVoltage = 4,
        [EnumMember(Value = "OVERHEAT")]
        Overheat = 5,
        [EnumMember(Value = "UNSPECIFIED_FAILURE")]
        UnspecifiedFailure = 6,
        [EnumMember(Value = "NON_GENUINE")]
        NonGenuine = 7,
        [EnumMember(Value = "SERVICE_RECOMMENDED")]
        ServiceRecommended = 8,
        [EnumMember(Value = "UNSUPPORTED")]
        Unsupported = 9
    }
}
