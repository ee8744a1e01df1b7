/*
 * A second baseline state set that keeps BaselineStatus's numbers for its shared states
 * (FailedInstall 3, ConfirmedInstall 4, PendingReboot 10), so an int cast from
 * BaselineStatus.PENDING_REBOOT lands on PendingReboot.
 */
using System;
using System.Runtime.Serialization;

using LanvaRen.UEM.Extensions.Json;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using JsonStringEnumMemberAttribute = System.Text.Json.Serialization.JsonConverterAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonStringEnumMemberAttribute(typeof(JsonStringEnumMemberConverter<BaselineStatusV2>))]
    public enum BaselineStatusV2
    {
        /// <summary>
        /// None (0) and Unknown (1) carry no EnumMember, so Newtonsoft writes them as "None" and
        /// "Unknown"; PendingLogout, with no initializer, follows PendingReboot as 11.
        /// </summary>
        None,

        Unknown,

        [EnumMember(Value = "FAILED_INSTALL")]
        FailedInstall = 3,

        [EnumMember(Value = "CONFIRMED_INSTALL")]
        ConfirmedInstall = 4,

        [EnumMember(Value = "PENDING_REBOOT")]
        PendingReboot = 10,

        [EnumMember(Value = "PENDING_LOGOUT")]
        PendingLogout
    }
}
