using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes how an application was delivered to an Apple device.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<AppleApplicationSource>))]
    public enum AppleApplicationSource
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "APP_STORE_VENDABLE")]
        AppStoreVendable = 1,
        [EnumMember(Value = "DEVICE_BASED_VPP")]
        DeviceBasedVpp = 2,
        [EnumMember(Value = "BETA_APP")]
        BetaApp = 3,
        [EnumMember(Value = "ADHOC_CODE_SIGNED")]
        AdhocCodeSigned = 4
    }
}
