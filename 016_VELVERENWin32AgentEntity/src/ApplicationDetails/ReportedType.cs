/*
 * Kind of application as reported, written to JSON as strings by the StringEnumConverter.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace VELVEREN.Win32.Agent.Entity.ApplicationDetails
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ReportedType
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown,
        [EnumMember(Value = "WIN32")]
        Win32,
        [EnumMember(Value = "WINDOWS_MODERN")]
        WindowsModern,
        /// <summary>
        /// With no EnumMember, this and the members below serialize under their own names, so Appx
        /// is written as Appx.
        /// </summary>
        Appx,
        Exe,
        MsiOrExe,
        MarketPlaceApp,
        ReportedByOsDerivative,
    }
}
