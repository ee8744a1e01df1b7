namespace LanvaRen.UEM.DeviceSampling.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using LanvaRen.UEM.Extensions.Json;
    using System.Text.Json.Serialization;

    
    /// <summary>
    /// Describes possible suspended statuses
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<SuspendedStatus>))]
    public enum SuspendedStatus
    {
        /// <summary>
        /// Not Suspended
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "NOT_SUSPENDED")]
        NotSuspended = 0,
        /// <summary>
        /// Suspended
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "SUSPENDED")]
        Suspended = 1,
        /// <summary>
        /// Suspended Scheduled
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "SUSPENDED_SCHEDULED")]
        SuspendedScheduled = 2,
    }
}
