namespace LanvaRen.UEM.DeviceSampling.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using LanvaRen.UEM.Extensions.Json;
    using System.Text.Json.Serialization;

    
    /// <summary>
    /// Describes possible installation types
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<OperatingSystemInstallationType>))]
    public enum OperatingSystemInstallationType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Client
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "CLIENT")]
        Client = 1,
        /// <summary>
        /// Server
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "SERVER")]
        Server = 2,
        /// <summary>
        /// Server Core
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "SERVER_CORE")]
        ServerCore = 3,
        /// <summary>
        /// Nano Server
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "NANO_SERVER")]
        NanoServer = 4,
    }
}
