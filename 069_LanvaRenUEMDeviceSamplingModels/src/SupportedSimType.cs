namespace LanvaRen.UEM.DeviceSampling.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using LanvaRen.UEM.Extensions.Json;
    using System.Text.Json.Serialization;


    /// <summary>
    /// Describes possible supported sim types
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<SupportedSimType>))]
    public enum SupportedSimType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        /// <summary>
        /// Managed eSIM
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "MANAGED_ESIM")]
        ManagedEsim = 1,
        /// <summary>
        /// Unmanaged eSIM
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "UNMANAGED_ESIM")]
        UnmanagedEsim = 2,
        /// <summary>
        /// Unmanaged SIM
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "UNMANAGED_SIM")]
        UnmanagedSim = 3,
    }
}
