/*
 * Holds the V2 baseline status values. Newtonsoft's StringEnumConverter writes them as strings
 * using their EnumMember values, so FailedInstall is serialized as "FAILED_INSTALL". Unknown has
 * no EnumMember and is written as "Unknown".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace VELVEREN.Win32.BaselineGPO.Model.Sample.V2
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BaselineStatusV2
    {
        Unknown = 0,
        [EnumMember(Value = "FAILED_INSTALL")]
        FailedInstall = 3,
        [EnumMember(Value = "CONFIRMED_INSTALL")]
        ConfirmedInstall = 4,
        [EnumMember(Value = "PENDING_REBOOT")]
        PendingReboot = 10,
        [EnumMember(Value = "PENDING_LOGOUT")]
        PendingLogout = 11
    }
}
