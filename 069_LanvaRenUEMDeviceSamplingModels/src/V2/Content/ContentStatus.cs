using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Content
{
    /// <summary>
    /// State of one content item on the device.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ContentStatus>))]
    public enum ContentStatus
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "INSTALLED")]
        Installed = 1,
        [EnumMember(Value = "UNINSTALLED")]
        Uninstalled = 2,
        [EnumMember(Value = "VIEWED")]
        Viewed = 3
    }
}
