/*
 * Processor architecture of an application, written to and read from JSON as the EnumMember
 * strings rather than as numbers: X8664Bit travels as X86_64BIT, for example.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VELVEREN.Win32.Agent.Entity.ApplicationDetails
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ArchitectureType
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown,
        [EnumMember(Value = "X86_32BIT")]
        X8632Bit,
        [EnumMember(Value = "X86_64BIT")]
        X8664Bit,
        [EnumMember(Value = "ARM_32BIT")]
        Arm32Bit,
        [EnumMember(Value = "ARM_64BIT")]
        Arm64Bit
    }
}
