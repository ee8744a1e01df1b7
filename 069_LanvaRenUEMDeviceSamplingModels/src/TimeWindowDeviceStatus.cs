using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible device statuses with regards to a time window
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<TimeWindowDeviceStatus>))]
    public enum TimeWindowDeviceStatus
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Not Available
        /// </summary>
        [EnumMember(Value = "NOT_AVAILABLE")]
        NotAvailable = 1,
        /// <summary>
        /// Failed
        /// </summary>
        [EnumMember(Value = "FAILED")]
        Failed = 2,
        /// <summary>
        /// Up To Date
        /// </summary>
        [EnumMember(Value = "UP_TO_DATE")]
        UpToDate = 3,
        /// <summary>
        /// Outdated
        /// </summary>
        [EnumMember(Value = "OUTDATED")]
        Outdated = 4,
    }
}
