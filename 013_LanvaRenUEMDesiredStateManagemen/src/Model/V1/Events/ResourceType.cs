using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events
{
    /// <summary>
    /// Resource type of a device event.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ResourceType
    {
        [EnumMember(Value = "unknown")]
        Unknown = 1,

        [EnumMember(Value = "app")]
        App = 2,

        [EnumMember(Value = "app_resource")]
        App_resource = 3,

        [EnumMember(Value = "apn")]
        Apn = 4,

        [EnumMember(Value = "cert")]
        Cert = 5,

        [EnumMember(Value = "config_profile")]
        Config_profile = 6,

        [EnumMember(Value = "custom")]
        Custom = 7,

        [EnumMember(Value = "policy")]
        Policy = 8,

        [EnumMember(Value = "product")]
        Product = 9,

        [EnumMember(Value = "schedule")]
        Schedule = 10,

        [EnumMember(Value = "sec_policy")]
        Sec_policy = 11,

        [EnumMember(Value = "thresholds")]
        Thresholds = 12,

        [EnumMember(Value = "vpn_profile")]
        Vpn_profile = 13,

        [EnumMember(Value = "wifi")]
        Wifi = 14
    }
}
