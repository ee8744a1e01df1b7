using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Why an OS update is pending on an Apple device.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<AppleUpdatePendingReason>))]
    public enum AppleUpdatePendingReason
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "SYSTEM_SETTINGS")]
        SystemSettings = 1,
        [EnumMember(Value = "INSTALL_TONIGHT")]
        InstallTonight = 2,
        [EnumMember(Value = "AUTO_UPDATE")]
        AutoUpdate = 3,
        [EnumMember(Value = "NOTIFICATION")]
        Notification = 4,
        [EnumMember(Value = "SETUP_ASSISTANT")]
        SetupAssistant = 5,
        [EnumMember(Value = "COMMAND_LINE")]
        CommandLine = 6,
        [EnumMember(Value = "MDM")]
        MDM = 7,
        [EnumMember(Value = "DECLARATION")]
        Declaration = 8
    }
}
