using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes where an application list sample was collected.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<AppSampleSource>))]
    public enum AppSampleSource
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "MDM")]
        MDM = 1,
        [EnumMember(Value = "LANVAREN_WINDOWS_PROTECTION_AGENT")]
        LanvarenWindowsProtectionAgent = 2,
        [EnumMember(Value = "WINDOWS_APP_DEPLOYMENT")]
        WindowsAppDeployment = 3,
        [EnumMember(Value = "MAC_OS_MUNKI")]
        MacOsMunki = 4,
        [EnumMember(Value = "BEACON")]
        Beacon = 5
    }
}
