namespace EvviNo.Hub.Win32Agent.Common.Error
{
    /// <summary>
    /// Error codes the agent reports.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// The server answered with an error.
        /// </summary>
        ERR_Server_Error,

        HmacAuthenticationFailed,

        AW_THD_CERTIFICATE_INSTALL_FAILED,

        // Enrollment (105): next free numbers, the code does not settle them.
        ENROLLMENT_FAILED,
        TENANT_LICENSE_MISSING,
        APP_INSTALL_API_UNAVAILABLE,
        HUB_AGENT_DOWNLOAD_FAILED,
        ErrorResponseInStagedFlow,
        EnrollmentFlowFailureOrCancel,
        Agent_Settings_Empty,
        Missing_Auth_Token,
        Checkout_Failed,
        SAML_AUTH_ERROR,
        EnrollmentBlockerFound,
        FetchAgentAndSharedDeviceSettingsFailed,
        SilentEnrollmentFailed,
        AlreadyThirdPartyDeviceOwner,
        NativeDmEnrollmentFailed,
        NativeDMServiceConnectionFailed,
        UserDetailsFetchFailed,
        SiteUrlFetchFailed,
        UserCanceled,
        InvalidResponseStep,
        ServerConnectivityFailed,

        // Device reassignment (067): next free numbers, the code does not settle them.
        DEVICE_REASSIGNMENT_FAILED_INVALID_USER,
        AW_002402003,

        // Server-mode enrollment refused: the enrollment service uninstalls the agent on these two codes.
        Server_Enrollment_Not_Enabled = 2024,
        Server_Enrollment_Not_Licensed = 2025,
    }
}
