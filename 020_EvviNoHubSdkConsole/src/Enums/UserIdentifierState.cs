namespace EvviNo.Hub.Sdk.Console.Enums;

/// <summary>
///     Specifies the possible states for an authenticator.
/// </summary>
public enum UserIdentifierState
{
    /// <summary>
    ///     Enrolled user on terminal and user attempting sign-in does not match.
    /// </summary>
    MDMEnrolledUserMismatch = -5,

    /// <summary>
    ///     Enrollment of device MDM required but not completed.
    /// </summary>
    MDMEnrollmentRequired = -4,

    /// <summary>
    ///     Authentication failed.
    /// </summary>
    InvalidUserCredentials = -1,

    /// <summary>
    ///     Activation code is invalid or not found.
    /// </summary>
    InvalidActivationCode = 0
}
