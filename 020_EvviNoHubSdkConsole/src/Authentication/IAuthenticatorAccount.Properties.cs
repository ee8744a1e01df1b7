/*
 * Declares read-write account data, such as credentials, activation code, token, device
 * identifiers and requesting app, which the IAuthenticator methods take as input.
 */
using EvviNo.Hub.Sdk.Enums;

namespace EvviNo.Hub.Sdk.Console.Authentication;

public partial interface IAuthenticatorAccount
{
    string ActivationCode { get; set; }

    string AuthenticationGroup { get; set; }

    string AuthenticationType { get; set; }

    string BundleId { get; set; }

    DeviceType DeviceType { get; set; }

    int Identifier { get; set; }

    string Password { get; set; }

    string RequestingApp { get; set; }

    string Token { get; set; }

    string Udid { get; set; }

    string Username { get; set; }
}
