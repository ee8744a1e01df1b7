namespace EvviNo.Hub.Sdk.Console.Authentication.Enums;

/// <summary>
///     Enumeration of valid authentication mechanism values.
/// </summary>
public enum AuthenticationMechanism
{
    /// <summary>
    ///     Unknown authentication mechanism.
    /// </summary>
    Unknown = 0,

    /// <summary>
    ///     Indicates integrated authentication mechanism to provide one tap signin.
    /// </summary>
    WAP,

    /// <summary>
    ///     Windows Hello authentication mechanism.
    /// </summary>
    WindowsHello,

    /// <summary>
    ///     Fallback authentication mechanism, and user name password flow.
    /// </summary>
    UserNamePassword
}
