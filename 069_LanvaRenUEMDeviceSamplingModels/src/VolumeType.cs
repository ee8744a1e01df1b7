/*
 * Lists the two volume kinds, which Newtonsoft.Json writes as "OPERATING_SYSTEM" and "DATA"
 * through their EnumMember values. Numerically OperatingSystem is 0, so it is default(VolumeType),
 * and Data is 1.
 */
using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using JsonStringConverter = Newtonsoft.Json.Converters.StringEnumConverter;


namespace LanvaRen.UEM.DeviceSampling.Models
{
    using JsonStringMemberConverter = JsonStringEnumMemberConverter<VolumeType>;

    [Newtonsoft.Json.JsonConverter(typeof(JsonStringConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringMemberConverter))]
    public enum VolumeType
    {
        [EnumMember(Value = "OPERATING_SYSTEM")]
        OperatingSystem = 0,

        [EnumMember(Value = "DATA")]
        Data
    }
}
