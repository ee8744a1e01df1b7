/*
 * Holds the publish state of an assignment as a JSON string. It has no UNKNOWN member and starts
 * at PUBLISHED = 1.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum AssignmentStatusV2
    {
        [EnumMember(Value = "PUBLISHED")]
        PUBLISHED = 1,

        /// <summary>
        /// The wire string "NOTPUBLISHED" has no underscore and equals the member name exactly.
        /// </summary>
        [EnumMember(Value = "NOTPUBLISHED")]
        NOTPUBLISHED = 2,

        [EnumMember(Value = "PAUSED")]
        PAUSED = 3,

        [EnumMember(Value = "DEFERRED")]
        DEFERRED = 4
    }
}
