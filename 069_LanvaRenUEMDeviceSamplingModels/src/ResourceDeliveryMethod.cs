using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible resource delivery methods
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ResourceDeliveryMethod>))]
    public enum ResourceDeliveryMethod
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// DDM
        /// </summary>
        [EnumMember(Value = "DDM")]
        DDM = 1,
        /// <summary>
        /// MDM
        /// </summary>
        [EnumMember(Value = "MDM")]
        MDM = 2,
    }
}
