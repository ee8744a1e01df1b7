using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface to handle all the token revalidation and nesessary operations.
    /// </summary>
    public interface ITokenService
    {
        /// <summary>
        /// Gets Authentication Header Value
        /// </summary>
        /// <returns>Returns authentication token value</returns>
        Task<string> GetAuthenticationHeaderValueAsync();

        /// <summary>
        /// Get hmac value
        /// </summary>
        /// <returns></returns>
        Task<string> GetHmacAsync();

        /// <summary>
        /// Gets VidmToken
        /// </summary>
        /// <returns>return IdmToken</returns>
        Task<IdmToken> GetIdmTokenAsync();

        /// <summary>
        /// Gets UserCatalogContext
        /// </summary>
        /// <returns>Returns token value</returns>
        Task<string> GetUserCatalogContextAsync();

        /// <summary>
        /// Gets whether the additionaly login event was received or not
        /// </summary>
        /// <returns>Returns bool value specifying whether additional login event is received or not</returns>
        Task<bool> IsTokenExpiredAsync();

        /// <summary>
        /// Sets AuthenticationHeaderValue
        /// </summary>
        /// <param name="authHeaderValue"></param>
        /// <returns></returns>
        Task SetAuthenticationHeaderValueAsync(string authHeaderValue);

        /// <summary>
        /// Set hmac value
        /// </summary>
        /// <param name="hmac"></param>
        /// <returns></returns>
        Task SetHmacAsync(string hmac);

        /// <summary>
        /// sets vidmToken
        /// </summary>
        /// <param name="idmToken"></param>
        /// <returns></returns>
        Task SetIdmTokenAsync(IdmToken idmToken);

        /// <summary>
        /// Sets UserCatalogContext
        /// </summary>
        /// <param name="userCatalogContextToken"></param>
        /// <returns></returns>
        Task SetUserCatalogContextAsync(string userCatalogContextToken);

        /// <summary>
        /// Key/value store for security instruments. A get returns the value last set for the same
        /// key.
        /// </summary>
        Task<string> GetSecurityInstrumentsAsync(string key);

        Task SetSecurityInstrumentsAsync(string key, string value);

        /// <summary>
        /// Gets External Id
        /// </summary>
        /// <returns>Returns External id value</returns>
        Task<string> GetExternalIdAsync();
    }
}
