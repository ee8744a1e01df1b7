/*
 * Holds the result of an authenticator validation: status, description, issued token, certificate,
 * HMAC key, EULA requirement and user id. The class is a DataContract, so only DataMember
 * properties take part in data-contract serialization. Authenticated, AuthenticatorAccount,
 * AuthenticatorState and Error are left out.
 */
using System.Runtime.Serialization;

namespace EvviNo.Hub.Sdk.Console.Authentication
{
    [DataContract]
    public sealed class AuthenticatorValidationResponse : IAuthenticatorValidationResponse
    {
        public bool? Authenticated { get; set; }

        public IAuthenticatorAccount AuthenticatorAccount { get; set; }

        public AuthenticatorState AuthenticatorState { get; set; }

        [DataMember]
        public string AWAuthenticationCertificate { get; set; }

        [DataMember]
        public string AWAuthenticationToken { get; set; }

        [DataMember]
        public string AWHMACKey { get; set; }

        [DataMember]
        public string Description { get; set; }

        public string Error { get; set; }

        [DataMember]
        public bool? IsEulaAcceptanceRequired { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public int? UserId { get; set; }
    }
}
