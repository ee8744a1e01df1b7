namespace VELVEREN.Win32.Unified.Hmac
{
    /// <summary>
    /// How the device obtains its HMAC token from the server.
    /// </summary>
    public enum HmacRetrievalMethod
    {
        Interactive,
        CredentialPromptToUser,
        SilentEnrollmentCredentials,
        BCAAuthentication,
        EnrollmentCert,
        AutoRecoveryToken,
        OtaFromEnrollmentCert,
        OtaFromHmacAutoRecovery,
        OtaFromInstallerArgument,
    }
}
