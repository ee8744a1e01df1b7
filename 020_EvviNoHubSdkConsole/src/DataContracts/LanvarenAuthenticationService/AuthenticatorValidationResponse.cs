/*
 * Holds the validation result, tokens and keys as strings, including the status code and the EULA
 * flag, which callers must parse.
 */
namespace EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService
{
    public class AuthenticatorValidationResponse
    {
        public string Status { get; set; }
        public string Description { get; set; }
        public string AWAuthenticationToken { get; set; }
        public string AWHMACKey { get; set; }
        public string AWAuthenticationCertificate { get; set; }
        public string UserId { get; set; }
        public string Username { get; set; }
        public string IsEulaAcceptanceRequired { get; set; }
        public string StatusCode { get; set; }
    }
}
