namespace EvviNo.Hub.Sdk.Console.Authentication;

/// <summary>
///     Specifies the potential states for an authenticator.
/// </summary>
public enum AuthenticatorState
{
    /// <summary>
    ///     Unknown state.
    /// </summary>
    Unknown = 0,

    /// <summary>
    ///     In the process of validating a user's account credentials.
    /// </summary>
    LoggingIn,

    /// <summary>
    ///     In the process of enrolling a device.
    /// </summary>
    EnrollingDevice,

    /// <summary>
    ///     Connection failed.
    /// </summary>
    ConnectionFailed,

    /// <summary>
    ///     Host name is invalid.
    /// </summary>
    InvalidHostName,

    /// <summary>
    ///     Activation code is invalid.
    /// </summary>
    InvalidActivationCode,

    /// <summary>
    ///     Activation token is invalid.
    /// </summary>
    InvalidActivationToken,

    /// <summary>
    ///     User credentials are invalid.
    /// </summary>
    InvalidUserCredentials,

    /// <summary>
    ///     Failure during user login.
    /// </summary>
    ErrorLoggingIn,

    /// <summary>
    ///     Failure during device enrollment.
    /// </summary>
    ErrorEnrollingDevice,

    /// <summary>
    ///     Enrollment is complete and successful.
    /// </summary>
    EnrollmentSucceeded,

    /// <summary>
    ///     Loading EULA.
    /// </summary>
    EulaLoading,

    /// <summary>
    ///     Enrollment of device MDM required but not completed.
    /// </summary>
    MDMEnrollmentRequired,

    /// <summary>
    ///     Enrolled user on terminal and user attempting sign-in does not match.
    /// </summary>
    MDMEnrolledUserMismatch,

    /// <summary>
    ///     Switch user required before continuing.
    /// </summary>
    SwitchUserRequired,

    /// <summary>
    ///     This is the first terminal user so must enroll in MDM.
    /// </summary>
    FirstTerminal,

    /// <summary>
    ///     Device is not enrolled and Offline User Login is disabled.
    /// </summary>
    OffLineLoginDisabled,
}
