using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// BranchCache enablement of the device.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<BranchCacheEnabled>))]
    public enum BranchCacheEnabled
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "DISABLED")]
        Disabled = 1,
        [EnumMember(Value = "ENABLED_NO_PEERS")]
        EnabledNoPeers = 2,
        [EnumMember(Value = "ENABLED_WITH_PEERS")]
        EnabledWithPeers = 3
    }
}
