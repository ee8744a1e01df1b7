/*
 * OS update version scopes. StringEnumConverter writes the EnumMember text, such as "MINOR",
 * instead of the numbers 0 to 2.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OsUpdateVersionType
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 0,
        [EnumMember(Value = "ALL")]
        ALL = 1,
        [EnumMember(Value = "MINOR")]
        MINOR = 2
    }
}
