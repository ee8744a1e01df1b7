/*
 * Compliance states with two JSON converters, one for Newtonsoft and one for System.Text.Json.
 * Newtonsoft's StringEnumConverter writes the EnumMember value, such as "NON_COMPLIANT", rather
 * than the member name.
 */
using LanvaRen.UEM.Extensions.Json;
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [JsonConverter(typeof(JsonStringEnumMemberConverter<ComplianceStatusV2>))]
    public enum ComplianceStatusV2
    {
        [EnumMember(Value = "NOT_AVAILABLE")]
        NotAvailable = 0,

        [EnumMember(Value = "NON_COMPLIANT")]
        NonCompliant = 1,

        /// <summary>
        /// No member has the value 2, so casting 2 to this type gives an unnamed value.
        /// </summary>
        [EnumMember(Value = "COMPLIANT")]
        Compliant = 3,
    }
}
