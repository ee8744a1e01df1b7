using VELVEREN.Win32.Agent.Entity.Sample;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation
{
    /// <summary>
    /// The Bios Attestation Result Status
    /// </summary>
    public enum BiosVerificationResult
    {
        /// <summary>
        /// NoBiosAttestationUtilityInstalled
        /// </summary>
        NoBiosAttestationUtilityInstalled = 0,

        /// <summary>
        /// BiosVerificationPass
        /// </summary>
        BiosVerificationPass = 1,

        /// <summary>
        /// BiosAttestationFail
        /// </summary>
        BiosAttestationFail = 2,

        /// <summary>
        /// NoNetworkPresent
        /// </summary>
        NoNetworkPresent = 3,

        /// <summary>
        /// BiosVerificationUtilityTampered
        /// </summary>
        BiosVerificationUtilityTampered = 4,

        /// <summary>
        /// BiosVerificationTampered
        /// </summary>
        BiosVerificationTampered = 5,

        /// <summary>
        /// BiosVerificationUnknownError
        /// </summary>
        BiosVerificationUnknownError = 6,

        /// <summary>
        /// BiosVerificationInvalidCommandLineArg
        /// </summary>
        BiosVerificationInvalidCommandLineArg = 7,

        /// <summary>
        /// BiosVerificationInsufficientPrivileges
        /// </summary>
        BiosVerificationInsufficientPrivileges = 8,

        /// <summary>
        /// BiosVerificationInternalError
        /// </summary>
        BiosVerificationInternalError = 9,

        /// <summary>
        /// BiosVerificationServerResponseError
        /// </summary>
        BiosVerificationServerResponseError = 10,

        /// <summary>
        /// BiosVerificationDriverError
        /// </summary>
        BiosVerificationDriverError = 11,

        /// <summary>
        /// BiosVerificationInvalidBiosDataError
        /// </summary>
        BiosVerificationInvalidBiosDataError = 12,

        /// <summary>
        /// BiosVerificationPrintHelpSuccess
        /// </summary>
        BiosVerificationPrintHelpSuccess = 13,

        /// <summary>
        /// PlatformNotSupported
        /// </summary>
        PlatformNotSupported = 14,

        /// <summary>
        /// SignedResponseProcessingError
        /// </summary>
        SignedResponseProcessingError = 15,

        /// <summary>
        /// Verification Failed due to a nonce mismatch
        /// </summary>
        NonceVerificationFailed = 16,

        /// <summary>
        /// SignedResponseFileNotFound
        /// </summary>
        SignedResponseFileNotFound = 17,

        /// <summary>
        /// BiosVerificationRequestProcessing
        /// </summary>
        BiosVerificationRequestProcessing = 25,

        /// <summary>
        /// FakeNoBiosVerificationUtilityInstalled
        /// </summary>
        FakeNoBiosVerificationUtilityInstalled = 100,

        /// <summary>
        /// FakeBiosVerificationPass
        /// </summary>
        FakeBiosVerificationPass = 101,

        /// <summary>
        /// FakeBiosVerificationFail
        /// </summary>
        FakeBiosVerificationFail = 102,

        /// <summary>
        /// FakeNoNetworkPresent
        /// </summary>
        FakeNoNetworkPresent = 103,

        /// <summary>
        /// FakeBiosVerificationUtilityTampered
        /// </summary>
        FakeBiosVerificationUtilityTampered = 104,

        /// <summary>
        /// FakeBiosVerificationTampered
        /// </summary>
        FakeBiosVerificationTampered = 105,

        /// <summary>
        /// FakeBiosVerificationUnknownError
        /// </summary>
        FakeBiosVerificationUnknownError = 106,

        /// <summary>
        /// FakeBiosVerificationInvalidCommandLineArg
        /// </summary>
        FakeBiosVerificationInvalidCommandLineArg = 107,

        /// <summary>
        /// FakeBiosVerificationInsufficientPrivileges
        /// </summary>
        FakeBiosVerificationInsufficientPrivileges = 108,

        /// <summary>
        /// FakeBiosVerificationInternalError
        /// </summary>
        FakeBiosVerificationInternalError = 109,

        /// <summary>
        /// FakeBiosVerificationServerResponseError
        /// </summary>
        FakeBiosVerificationServerResponseError = 110,

        /// <summary>
        /// FakeBiosVerificationDriverError
        /// </summary>
        FakeBiosVerificationDriverError = 111,

        /// <summary>
        /// FakeBiosVerificationInvalidBiosDataError
        /// </summary>
        FakeBiosVerificationInvalidBiosDataError = 112,

        /// <summary>
        /// FakeBiosVerificationPrintHelpSuccess
        /// </summary>
        FakeBiosVerificationPrintHelpSuccess = 113,

        /// <summary>
        /// FakePlatformNotSupported
        /// </summary>
        FakePlatformNotSupported = 114,

        /// <summary>
        /// FakeSignedResponseProcessingError
        /// </summary>
        FakeSignedResponseProcessingError = 115,

        /// <summary>
        /// FakeNonceVerificationFailed
        /// </summary>
        FakeNonceVerificationFailed = 116,

        /// <summary>
        /// FakeSignedResponseFileNotFound
        /// </summary>
        FakeSignedResponseFileNotFound = 117,

        /// <summary>
        /// FakeBiosVerificationRequestProcessing
        /// </summary>
        FakeBiosVerificationRequestProcessing = 125,
    }
}
