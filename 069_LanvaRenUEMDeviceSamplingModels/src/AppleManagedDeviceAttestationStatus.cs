using System.Runtime.Serialization;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Result of the managed device attestation of an Apple device.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<AppleManagedDeviceAttestationStatus>))]
    public enum AppleManagedDeviceAttestationStatus
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown = 0,
        [EnumMember(Value = "PENDING_EVALUATION")]
        PendingEvaluation = 1,
        [EnumMember(Value = "COMPROMISED")]
        Compromised = 2,
        [EnumMember(Value = "NOT_COMPROMISED")]
        NotCompromised = 3
    }
}
