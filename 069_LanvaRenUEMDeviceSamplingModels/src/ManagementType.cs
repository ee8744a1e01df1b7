using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible management types
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ManagementType>))]
    public enum ManagementType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Declarative
        /// </summary>
        [EnumMember(Value = "DECLARATIVE")]
        Declarative = 1,
        /// <summary>
        /// Imperative
        /// </summary>
        [EnumMember(Value = "IMPERATIVE")]
        Imperative = 2,
    }
}
