using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible security component states
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<SecurityComponentState>))]
    public enum SecurityComponentState
    {
        /// <summary>
        /// Good
        /// </summary>
        Good = 0,
        /// <summary>
        /// Not Monitored
        /// </summary>
        NotMonitored = 1,
        /// <summary>
        /// Poor
        /// </summary>
        Poor = 2,
        /// <summary>
        /// Snooze
        /// </summary>
        Snooze = 3,
    }
}
