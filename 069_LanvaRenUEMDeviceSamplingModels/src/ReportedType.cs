namespace LanvaRen.UEM.DeviceSampling.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using LanvaRen.UEM.Extensions.Json;
    using System.Text.Json.Serialization;


    /// <summary>
    /// Describes possible reported types
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<ReportedType>))]
    public enum ReportedType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Win32
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "WIN32")]
        Win32 = 1,
        /// <summary>
        /// Windows Modern
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "WINDOWS_MODERN")]
        WindowsModern = 2,
    }
}
