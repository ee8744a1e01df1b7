/*
 * Identifies a device platform or printer family in the V2 model. Each value converts to and from
 * JSON through its EnumMember string.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// There is no UNKNOWN member: ANDROID = 1 is the lowest defined value, and 0 matches nothing.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum DeviceTypeV2
    {
        [EnumMember(Value = "ANDROID")]
        ANDROID = 1,

        [EnumMember(Value = "APPLE")]
        APPLE = 2,

        [EnumMember(Value = "LINUX")]
        LINUX = 3,

        [EnumMember(Value = "APPLE_OS_X")]
        APPLEOSX = 4,

        [EnumMember(Value = "WIN_RT")]
        WINRT = 5,

        [EnumMember(Value = "WINDOWS_MOBILE")]
        WINDOWSMOBILE = 6,

        [EnumMember(Value = "ZEBRA_PRINTER")]
        ZEBRAPRINTER = 7,

        /// <summary>
        /// The wire text "DATA_MAX_O_NEIL_PRINTER" splits words differently from the member
        /// DATAMAXONEILPRINTER. JSON carries the string in the attribute.
        /// </summary>
        [EnumMember(Value = "DATA_MAX_O_NEIL_PRINTER")]
        DATAMAXONEILPRINTER = 8,

        [EnumMember(Value = "TOSHIBA_PRINTER")]
        TOSHIBAPRINTER = 9,

        [EnumMember(Value = "AVERY_DENNISON_PRINTER")]
        AVERYDENNISONPRINTER = 10,

        [EnumMember(Value = "IOT_PRINTER")]
        IOTPRINTER = 11
    }
}
