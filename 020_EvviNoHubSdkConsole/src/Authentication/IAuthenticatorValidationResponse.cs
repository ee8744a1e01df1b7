/*
 * Describes an authentication result: the account, its AuthenticatorState, the issued token,
 * certificate and HMAC key, error text and user ID; Authenticated, the EULA flag and UserId are
 * nullable, so they may be unset.
 */
namespace EvviNo.Hub.Sdk.Console.Authentication;

public interface IAuthenticatorValidationResponse
{
    bool? Authenticated { get; set; }

    IAuthenticatorAccount AuthenticatorAccount { get; set; }

    AuthenticatorState AuthenticatorState { get; set; }

    string AWAuthenticationCertificate { get; set; }

    string AWAuthenticationToken { get; set; }

    string AWHMACKey { get; set; }

    string Description { get; set; }

    string Error { get; set; }

    bool? IsEulaAcceptanceRequired { get; set; }

    string Status { get; set; }

    int? UserId { get; set; }
}
