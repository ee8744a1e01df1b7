/*
 * Holds the V2 compliance levels, numbered 0 to 3, serialized through StringEnumConverter as their
 * EnumMember strings, such as NonCompliant written as "NON_COMPLIANT".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace VELVEREN.Win32.BaselineGPO.Model.Sample.V2
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ComplianceStatusV2
    {
        [EnumMember(Value = "NOT_AVAILABLE")]
        NotAvailable = 0,
        [EnumMember(Value = "NON_COMPLIANT")]
        NonCompliant = 1,
        [EnumMember(Value = "INTERMEDIATE")]
        Intermediate = 2,
        [EnumMember(Value = "COMPLIANT")]
        Compliant = 3,
    }
}
