using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible media kinds
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<MediaKind>))]
    public enum MediaKind
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// ePub
        /// </summary>
        Epub = 1,
        /// <summary>
        /// iBooks Media
        /// </summary>
        Ibooks = 2,
        /// <summary>
        /// PDF
        /// </summary>
        Pdf = 3,
    }
}
