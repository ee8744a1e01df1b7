using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Dell data protection encryption status, numbered as the agent writes it into the disk
    /// encryption sample; Na (0) means the product is not installed or could not be read.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<DellDdpeStatus>))]
    public enum DellDdpeStatus
    {
        [EnumMember(Value = "NA")]
        Na = 0,
        [EnumMember(Value = "ENABLED")]
        Enabled = 1,
        [EnumMember(Value = "DISABLED")]
        Disabled = 2,
        [EnumMember(Value = "INVALID")]
        Invalid = 3
    }
}
