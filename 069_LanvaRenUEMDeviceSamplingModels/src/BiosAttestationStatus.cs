using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    /// <summary>
    /// BIOS verification result as the agent writes it into the Windows security information
    /// sample; the numbers are the ones the agent reports, the 1xx values come from its diagnostic mode.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<BiosAttestationStatus>))]
    public enum BiosAttestationStatus
    {
        NoBiosAttestationUtilityInstalled = 0,
        BiosVerificationPass = 1,
        BiosAttestationFail = 2,
        NoNetworkPresent = 3,
        BiosVerificationUtilityTampered = 4,
        BiosVerificationTampered = 5,
        BiosVerificationUnknownError = 6,
        BiosVerificationInvalidCommandLineArg = 7,
        BiosVerificationInsufficientPrivileges = 8,
        BiosVerificationInternalError = 9,
        BiosVerificationServerResponseError = 10,
        BiosVerificationDriverError = 11,
        BiosVerificationInvalidBiosDataError = 12,
        BiosVerificationPrintHelpSuccess = 13,
        PlatformNotSupported = 14,
        SignedResponseProcessingError = 15,
        NonceVerificationFailed = 16,
        SignedResponseFileNotFound = 17,
        BiosVerificationRequestProcessing = 25,
        FakeNoBiosVerificationUtilityInstalled = 100,
        FakeBiosVerificationPass = 101,
        FakeBiosVerificationFail = 102,
        FakeNoNetworkPresent = 103,
        FakeBiosVerificationUtilityTampered = 104,
        FakeBiosVerificationTampered = 105,
        FakeBiosVerificationUnknownError = 106,
        FakeBiosVerificationInvalidCommandLineArg = 107,
        FakeBiosVerificationInsufficientPrivileges = 108,
        FakeBiosVerificationInternalError = 109,
        FakeBiosVerificationServerResponseError = 110,
        FakeBiosVerificationDriverError = 111,
        FakeBiosVerificationInvalidBiosDataError = 112,
        FakeBiosVerificationPrintHelpSuccess = 113,
        FakePlatformNotSupported = 114,
        FakeSignedResponseProcessingError = 115,
        FakeNonceVerificationFailed = 116,
        FakeSignedResponseFileNotFound = 117,
        FakeBiosVerificationRequestProcessing = 125
    }
}
