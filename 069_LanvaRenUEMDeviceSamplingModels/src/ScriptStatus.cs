namespace LanvaRen.UEM.DeviceSampling.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using LanvaRen.UEM.Extensions.Json;
    using System.Text.Json.Serialization;


    /// <summary>
    /// Describes possible script statuses
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ScriptStatus>))]
    public enum ScriptStatus
    {
        /// <summary>
        /// Not Started
        /// </summary>
        NotStarted = 0,
        /// <summary>
        /// In Progress
        /// </summary>
        InProgress = 1,
        /// <summary>
        /// Executed
        /// </summary>
        Executed = 2,
        /// <summary>
        /// Failed
        /// </summary>
        Failed = 3,
        /// <summary>
        /// Blocked
        /// </summary>
        Blocked = 4,
    }
}
