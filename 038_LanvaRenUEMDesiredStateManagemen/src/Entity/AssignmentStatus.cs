/*
 * Assignment publishing states. Newtonsoft's StringEnumConverter writes them as their EnumMember
 * strings rather than as the numbers 0 to 3, e.g. NotPublished as "NOTPUBLISHED".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    #pragma warning disable CS1591
    [JsonConverter(typeof(StringEnumConverter))]
    #pragma warning restore CS1591
    public enum AssignmentStatus
    {
        [EnumMember(Value = "PUBLISHED")]
        Published = 0,
        [EnumMember(Value = "NOTPUBLISHED")]
        NotPublished = 1,
        [EnumMember(Value = "PAUSED")]
        Paused = 2,
        [EnumMember(Value = "DEFERRED")]
        Deferred = 3,
    }
}
