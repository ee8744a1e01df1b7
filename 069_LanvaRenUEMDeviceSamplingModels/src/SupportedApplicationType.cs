using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible supported application types
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<SupportedApplicationType>))]
    public enum SupportedApplicationType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Internal
        /// </summary>
        [EnumMember(Value = "INTERNAL")]
        Internal = 1,
        /// <summary>
        /// Public
        /// </summary>
        [EnumMember(Value = "PUBLIC")]
        Public = 2,
        /// <summary>
        /// Purchased
        /// </summary>
        [EnumMember(Value = "PURCHASED")]
        Purchased = 3,
        /// <summary>
        /// SDK
        /// </summary>
        [EnumMember(Value = "CUSTOMB2B")]
        CustomB2B = 4,
        /// <summary>
        /// Web
        /// </summary>
        [EnumMember(Value = "WEB")]
        Web = 5,
        /// <summary>
        /// Product
        /// </summary>
        [EnumMember(Value = "PRODUCT")]
        Product = 6,
    }
}
