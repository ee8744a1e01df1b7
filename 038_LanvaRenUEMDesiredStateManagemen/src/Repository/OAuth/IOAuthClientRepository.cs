using System.Collections.Immutable;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Repository.OAuth
{
    using LanvaRen.UEM.DesiredStateManagement.Entity.OAuth2;

    /// <summary>
    /// Defines the methods available in OAuth client repository.
    /// </summary>
    public interface IOAuthClientRepository
    {
        /// <summary>
        /// Gets the client credentials for a client.
        /// </summary>
        /// <param name="type">Client credentials type.</param>
        /// <returns>The client credentials with client id and secret.</returns>
        Task<OAuth2ClientCredentials> GetClientCredentialsAsync(ClientCredentialType type = ClientCredentialType.ESCC);
    }
}
