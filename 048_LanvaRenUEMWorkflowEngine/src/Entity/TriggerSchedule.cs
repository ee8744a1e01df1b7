/*
 * Schedule intervals whose numbers equal their hours, so FourHours casts to 4 and TwentyFourHours
 * to 24, while JSON uses the EnumMember names such as FOUR_HOURS.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TriggerSchedule
    {
        [EnumMember(Value = "UNKOWN")]
        UnKnown,

        [EnumMember(Value = "FOUR_HOURS")]
        FourHours = 4,

        [EnumMember(Value = "SIX_HOURS")]
        SixHours = 6,

        [EnumMember(Value = "EIGHT_HOURS")]
        EightHours = 8,

        [EnumMember(Value = "TWELVE_HOURS")]
        TwelveHours = 12,

        [EnumMember(Value = "TWENTY_FOUR_HOURS")]
        TwentyFourHours = 24
    }
}
