using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible context value that can apply to a subscription
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<SubscriptionContext>))]
    public enum SubscriptionContext
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// User
        /// </summary>
        [EnumMember(Value = "USER")]
        User = 1,
        /// <summary>
        /// Device
        /// </summary>
        [EnumMember(Value = "DEVICE")]
        Device = 2,
    }
}
