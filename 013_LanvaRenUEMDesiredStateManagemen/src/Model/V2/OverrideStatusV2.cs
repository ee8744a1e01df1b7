/*
 * Tracks an override's progress as UNKNOWN, PENDING, COMPLETED or FAILED, numbered 1 to 4. Each is
 * sent in JSON as its EnumMember string.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum OverrideStatusV2
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        [EnumMember(Value = "PENDING")]
        PENDING = 2,

        [EnumMember(Value = "COMPLETED")]
        COMPLETED = 3,

        [EnumMember(Value = "FAILED")]
        FAILED = 4
    }
}
