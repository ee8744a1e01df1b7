/*
 * Names the kinds of override in the V2 model, exchanged as JSON strings. The wire text
 * "ONETIME_PERSISTABLE" has no underscore after ONE, while "ONE_TIME" does.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum OverrideTypeV2
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 1,

        [EnumMember(Value = "ONE_TIME")]
        ONETIME = 2,

        [EnumMember(Value = "PERMANENT")]
        PERMANENT = 3,

        [EnumMember(Value = "ONETIME_PERSISTABLE")]
        ONETIMEPERSISTABLE = 4,

        [EnumMember(Value = "RULE")]
        RULE = 5
    }
}
