/*
 * Channel outcome codes, numbered implicitly 0 to 4 and serialized by name; Success is 0, so
 * default(WnsServerChannelStatus) and any unset field read as Success.
 */
using LanvaRen.UEM.Extensions.Json;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using JsonStringEnumMemberAttribute = System.Text.Json.Serialization.JsonConverterAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonStringEnumMember(typeof(JsonStringEnumMemberConverter<WnsServerChannelStatus>))]
    public enum WnsServerChannelStatus
    {
        Success,
        Expired,
        Throttled,
        Dropped,
        Disconnected,
    }
}
