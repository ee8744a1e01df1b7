/*
 * Device time window states. Newtonsoft's StringEnumConverter serializes them by EnumMember text
 * rather than by number, e.g. UpToDate as "UP_TO_DATE".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    #pragma warning disable CS1591
    [JsonConverter(typeof(StringEnumConverter))]
    #pragma warning restore CS1591
    public enum TimeWindowDeviceStatus
    {
        /// <summary>
        /// Unknown is 0, so an unset value serializes as "UNKNOWN".
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "NOT_AVAILABLE")]
        NotAvailable = 1,
        [EnumMember(Value = "FAILED")]
        Failed = 2,
        [EnumMember(Value = "UP_TO_DATE")]
        UpToDate = 3,
        [EnumMember(Value = "OUTDATED")]
        Outdated = 4,
    }
}
