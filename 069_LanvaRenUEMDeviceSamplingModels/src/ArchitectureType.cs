using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Architecture an application was built for.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ArchitectureType>))]
    public enum ArchitectureType
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "X86_32BIT")]
        X8632Bit = 1,
        [EnumMember(Value = "X86_64BIT")]
        X8664Bit = 2,
        [EnumMember(Value = "ARM_32BIT")]
        Arm32Bit = 3,
        [EnumMember(Value = "ARM_64BIT")]
        Arm64Bit = 4
    }
}
