using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// The application group a selective application list sample is limited to.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ApplicationGroupTypes>))]
    public enum ApplicationGroupTypes
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "ALLOWED")]
        Allowed = 1,
        [EnumMember(Value = "BLOCKED")]
        Blocked = 2,
        [EnumMember(Value = "REQUIRED")]
        Required = 3
    }
}
