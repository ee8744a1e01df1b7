using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible item subscription statuses
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ItemSubscriptionStatus>))]
    public enum ItemSubscriptionStatus
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Requested
        /// </summary>
        [EnumMember(Value = "REQUESTED")]
        Requested = 1,
        /// <summary>
        /// Subscribed
        /// </summary>
        [EnumMember(Value = "SUBSCRIBED")]
        Subscribed = 2,
        /// <summary>
        /// Failed
        /// </summary>
        [EnumMember(Value = "FAILED")]
        Failed = 3,
    }
}
