namespace EvviNo.Hub.Sdk.Console.Authentication
{
    using EvviNo.Hub.Sdk.Enums;

    /// <summary>
    /// Read-only view of the sign-in request sent to the console.
    /// </summary>
    public interface IAuthenticatorAccount
    {
        string ActivationCode { get; }

        string AuthenticationGroup { get; }

        string AuthenticationType { get; }

        string BundleId { get; }

        DeviceType DeviceType { get; }

        string Password { get; }

        string RequestingApp { get; }

        string Token { get; }

        string Udid { get; }

        string Username { get; }
    }
}
