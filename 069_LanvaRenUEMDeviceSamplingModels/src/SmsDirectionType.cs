namespace LanvaRen.UEM.DeviceSampling.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using LanvaRen.UEM.Extensions.Json;
    using System.Text.Json.Serialization;

    
    /// <summary>
    /// Describes possible SMS direction types
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<SmsDirectionType>))]
    public enum SmsDirectionType
    {
        /// <summary>
        /// Outbound
        /// </summary>
        Outbound = 0,
        /// <summary>
        /// Inbound
        /// </summary>
        Inbound = 1,
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 2,
        /// <summary>
        /// Failed
        /// </summary>
        Failed = 3,
    }
}
