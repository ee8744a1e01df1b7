using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible sample sources for managed apps that the samples originated from
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ManagedAppSampleSource>))]
    public enum ManagedAppSampleSource
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// MDM
        /// </summary>
        [EnumMember(Value = "MDM")]
        MDM = 1,
        /// <summary>
        /// DDM
        /// </summary>
        [EnumMember(Value = "DDM")]
        DDM = 2,
    }
}
