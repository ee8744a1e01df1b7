using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Describes possible key protector types
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<KeyProtectorType>))]
    public enum KeyProtectorType
    {
        /// <summary>
        /// Numerical Password
        /// </summary>
        [EnumMember(Value = "NUMERICAL_PASSWORD")]
        NumericalPassword = 0,
        /// <summary>
        /// TPM
        /// </summary>
        [EnumMember(Value = "TPM")]
        Tpm = 1,
    }
}
