/*
 * Lists Windows app architectures, serialized as text. Each EnumMember value spells its member
 * name exactly, so Newtonsoft.Json output stays fixed even if a member is later renamed.
 */
using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    using JsonStringConverter = Newtonsoft.Json.Converters.StringEnumConverter;
    using JsonStringMemberConverter = JsonStringEnumMemberConverter<WindowsAppArchitecture>;

    [Newtonsoft.Json.JsonConverter(typeof(JsonStringConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringMemberConverter))]
    public enum WindowsAppArchitecture
    {
        /// <summary>
        /// Unknown is 0 and the default value. The rest follow in order, from X86_32_BIT as 1
        /// through ARM64_64_BIT as 6.
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,

        [EnumMember(Value = "X86_32_BIT")]
        X86_32_BIT,

        [EnumMember(Value = "X64_32_BIT")]
        X64_32_BIT,

        [EnumMember(Value = "X64_64_BIT")]
        X64_64_BIT,

        [EnumMember(Value = "ARM_32_BIT")]
        ARM_32_BIT,

        [EnumMember(Value = "ARM64_32_BIT")]
        ARM64_32_BIT,

        [EnumMember(Value = "ARM64_64_BIT")]
        ARM64_64_BIT
    }
}
