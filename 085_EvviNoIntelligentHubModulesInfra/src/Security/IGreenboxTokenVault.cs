using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Security
{
    /// <summary>
    /// Stores the sign-in material for the service: the header value, the token, the user catalog
    /// context and the external id. Each getter returns what the matching setter last stored.
    /// </summary>
    public interface IGreenBoxTokenVault
    {
        /// <summary>
        /// Gets Authentication Header Value
        /// </summary>
        /// <returns></returns>
        Task<string> GetAuthenticationHeaderValueAsync();

        /// <summary>
        /// Gets VidmToken
        /// </summary>
        /// <returns></returns>
        Task<IdmToken> GetIdmTokenAsync();

        /// <summary>
        /// Gets UserCatalogContext
        /// </summary>
        /// <returns></returns>
        Task<string> GetUserCatalogContextAsync();

        /// <summary>
        /// Sets AuthenticationHeaderValue
        /// </summary>
        /// <param name="authenticationHeaderValue"></param>
        /// <returns></returns>
        Task SetAuthenticationHeaderValueAsync(string authenticationHeaderValue = null);

        /// <summary>
        /// sets vidmToken
        /// </summary>
        /// <param name="vidmToken"></param>
        /// <returns></returns>
        Task SetIdmTokenAsync(IdmToken vidmToken = null);

        /// <summary>
        /// Sets UserCatalogContext
        /// </summary>
        /// <param name="userCatalogContextToken"></param>
        /// <returns></returns>
        Task SetUserCatalogContextAsync(string userCatalogContextToken = null);

        /// <summary>
        /// Sets external Id for storage in the TokenVault 
        /// </summary>
        /// <param name="externalId">ExternalId retrieved via VIDM ExternalId sdk</param>
        /// <returns></returns>
        Task SetExternalIdAsync(string externalId);

        /// <summary>
        /// Gets stored external Id from the TokenVault
        /// </summary>
        /// <returns></returns>
        Task<string> GetExternalIdAsync();
    }
}
