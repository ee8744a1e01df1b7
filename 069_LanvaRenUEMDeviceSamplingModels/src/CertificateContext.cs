using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Store a certificate was found in.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<CertificateContext>))]
    public enum CertificateContext
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "USER")]
        User = 1,
        [EnumMember(Value = "DEVICE")]
        Device = 2,
        [EnumMember(Value = "APP")]
        App = 3
    }
}
