/*
 * Two sample kinds, named as strings by Newtonsoft's StringEnumConverter and the shared
 * System.Text.Json converter; Full is 0, so an unset value reads as Full, not as the partial kind.
 */
using LanvaRen.UEM.Extensions.Json;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using JsonStringEnumMemberAttribute = System.Text.Json.Serialization.JsonConverterAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonStringEnumMember(typeof(JsonStringEnumMemberConverter<WindowsSecurityInformationSampleType>))]
    public enum WindowsSecurityInformationSampleType
    {
        Full,
        BiosVerificationPartial
    }
}
