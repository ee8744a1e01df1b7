using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// State of an OS update on an Apple device. Unknown is 0, so an entry that never set it
    /// (every Windows update entry) still writes a defined member.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<AppleUpdateStatus>))]
    public enum AppleUpdateStatus
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "NONE")]
        None = 1,
        [EnumMember(Value = "DOWNLOAD_IN_PROGRESS")]
        DownloadInProgress = 2,
        [EnumMember(Value = "PREPARED")]
        Prepared = 3,
        [EnumMember(Value = "INSTALL_IN_PROGRESS")]
        InstallInProgress = 4,
        [EnumMember(Value = "FAILED")]
        Failed = 5,
        [EnumMember(Value = "INSTALLED")]
        Installed = 6,
        [EnumMember(Value = "NOT_ELIGIBLE")]
        NotEligible = 7
    }
}
