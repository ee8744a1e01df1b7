/*
 * Carries the credentials and device details sent to validate a user or activation code.
 */
namespace EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService
{
    public class AuthenticatorValidationRequest
    {
        public string ActivationCode { get; set; }

        public string AuthenticationGroup { get; set; }

        public string AuthenticationType { get; set; }

        public string BundleId { get; set; }

        public string DeviceType { get; set; }

        public string Password { get; set; }

        public string Udid { get; set; }

        public string Username { get; set; }
    }
}
