using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Cellular technology of the device.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<CellularTechnology>))]
    public enum CellularTechnology
    {
        [EnumMember(Value = "NONE")]
        None = 0,
        [EnumMember(Value = "CDMA")]
        Cdma = 1,
        [EnumMember(Value = "GSM")]
        Gsm = 2,
        [EnumMember(Value = "GSM_AND_CDMA")]
        GsmAndCdma = 3,
        [EnumMember(Value = "LTE")]
        Lte = 4
    }
}
