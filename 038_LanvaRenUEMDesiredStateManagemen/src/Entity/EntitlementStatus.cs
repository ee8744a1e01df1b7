/*
 * Entitlement outcomes with CONFLICTED at 0, so default(EntitlementStatus) is CONFLICTED rather
 * than UNKNOWN (3).
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EntitlementStatus
    {
        [EnumMember(Value = "CONFLICTED")]
        CONFLICTED = 0,
        [EnumMember(Value = "ASSIGNED_WITH_CONFLICT")]
        ASSIGNED_WITH_CONFLICT = 1,
        [EnumMember(Value = "ASSIGNED")]
        ASSIGNED = 2,
        /// <summary>
        /// UNKNOWN is the only member without an EnumMember value.
        /// </summary>
        UNKNOWN = 3
    }
}
