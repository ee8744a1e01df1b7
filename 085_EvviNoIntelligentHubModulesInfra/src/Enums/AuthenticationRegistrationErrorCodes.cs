namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// An enumeration to map the ErrorCode returned in the AuthenticationResult.
    /// </summary>
    public enum AuthenticationRegistrationErrorCodes
    {
        /// <summary>
        /// No error was generated.
        /// </summary>
        None = 0,

        /// <summary>
        /// There was some issue refreshing the user's tokens.
        /// </summary>
        RefreshFailed,

        /// <summary>
        /// There was a mismatch between the unenrolled the device and the user attempting to enroll.
        /// </summary>
        UserMismatch,

        /// <summary>
        /// The device in question has been blacklisted.
        /// </summary>
        BlacklistedDevice,

        /// <summary>
        /// The device destined for an invalid MDM group id.
        /// </summary>
        InvalidMdmGroup,

        /// <summary>
        /// The device encountered a registration failure.
        /// </summary>
        RegistrationFailed,

        /// <summary>
        /// There was an error in UemWorkspace where the device was not enrolled to the specified mdm group.
        /// </summary>
        RegisteredUnderAnotherGroup,

        /// <summary>
        /// Unknown errors.
        /// </summary>
        UnknownError,

        /// <summary>
        /// Failed to create a new AccessToken using HMAC due to either malformed HMAC or ServiceUrl.
        /// </summary>
        MalformedAccessToken,

        /// <summary>
        /// Failed to retrieve response to fetch OneTime token using the access token.
        /// </summary>
        InvalidOneTimeToken,

        /// <summary>
        /// Failed to fetch suite token using OneTme token retrieved.
        /// </summary>
        InvalidSuiteToken,

        /// <summary>
        /// Failed to retrieve a valid user catalog context token.
        /// </summary>
        InvalidUserCatalogContextToken,

        /// <summary>
        /// The MDM server urls do not match.
        /// </summary>
        MisMatchedMdmServerUrls,

        /// <summary>
        /// Don't keep generating new HMAC tokens when there is failure at ref sync process.
        /// </summary>
        StopReregistering,

        /// <summary>
        /// User Session expired due to Refresh token or Email Verification code.
        /// </summary>
        UserSessionExpired,

        /// <summary>
        /// Failed to login to UEM console via bridge API.
        /// </summary>
        UEMConsoleLoginFailed,

        /// <summary>
        /// Failed to validate registration url response.
        /// </summary>
        UEMConsoleLoginValidationFailed,

        /// <summary>
        /// The token answer of the authentication server could not be read.
        /// </summary>
        AuthServerTokenizationError,

        /// <summary>
        /// No token could be had with the activation code the user was given.
        /// </summary>
        InvalidActivationCode,

        /// <summary>
        /// The device was enterprise wiped. This member and the three below are named by the Hub
        /// app's callers; no number is settled by the code (next free ones).
        /// </summary>
        DeviceEnterpriseWipe = 19,

        /// <summary>
        /// The user was logged out in the web views.
        /// </summary>
        UserLoggedOutOnGB = 20,

        /// <summary>
        /// The identity server's login redirected to its catalog instead of the Hub.
        /// </summary>
        VidmServerLoginRedirectToCatalog = 21,

        /// <summary>
        /// The identity server answered the login with an error.
        /// </summary>
        OverallFailure = 22,
    }
}
