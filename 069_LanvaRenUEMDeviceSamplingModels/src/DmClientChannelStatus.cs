using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// Status of the device management client push channel.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<DmClientChannelStatus>))]
    public enum DmClientChannelStatus
    {
        Success = 0,
        FailureInvalidPfn = 1,
        FailureInvalidRevokedPfn = 2,
        FailureInvalidExpiredDeviceAuthMsa = 3,
        FailureNoChannelUriAssigned = 4,
        FailureChannelUriExpired = 5,
        FailureChannelUriFailedRevoked = 6,
        FailureOmadmSessionPowerConnectivityLimitation = 7,
        PendingActivation = 8,
        PendingRetrieval = 9
    }
}
