using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible types that can apply to a sample entity
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<SampleEntityType>))]
    public enum SampleEntityType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Configuration
        /// </summary>
        [EnumMember(Value = "CONFIGURATION")]
        Configuration = 1,
        /// <summary>
        /// Activation
        /// </summary>
        [EnumMember(Value = "ACTIVATION")]
        Activation = 2,
        /// <summary>
        /// Asset
        /// </summary>
        [EnumMember(Value = "ASSET")]
        Asset = 3,
        /// <summary>
        /// Management
        /// </summary>
        [EnumMember(Value = "MANAGEMENT")]
        Management = 4,
    }
}
