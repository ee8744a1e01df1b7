/*
 * Holds an OAuth2 client id and secret together with the credential type they belong to.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.OAuth2
{
    [ExcludeFromCodeCoverage]
    public class OAuth2ClientCredentials
    {
        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public ClientCredentialType Type { get; set; }
    }
}
