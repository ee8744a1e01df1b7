namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation
{
    /// <summary>
    /// Enumeration defining exit codes from the Dell Attestation utility
    /// when the ValidateAgainstServer command is executed.
    /// </summary>
    enum DellBiosExitCode
    {
        /// <summary>
        /// Raw exit codes from the attestation utility; BiosVerificationResult numbers them
        /// differently, so map each value rather than casting.
        /// </summary>
        Success = 0,
        FailedResult = 1,
        TamperedResult = 2,
        UnknownError = 3,
        InvalidCommandLineArg = 4,
        InsufficientPrivileges = 5,
        InternalError = 6,
        ServerResponseError = 7,
        DriverError = 8,
        InvalidBiosDataError = 9,
        PrintHelpSuccess = 10,
        PlatformNotSupported = 11
    }
}
