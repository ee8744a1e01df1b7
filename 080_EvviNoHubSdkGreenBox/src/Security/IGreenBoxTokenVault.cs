using System.Threading.Tasks;
using EvviNo.Hub.Sdk.GreenBox.Security.Models;

namespace EvviNo.Hub.Sdk.GreenBox.Security
{
    /// <summary>
    /// Functionality around setting and retrieving tokens assoicated with webview logins
    /// </summary>
    public interface IGreenBoxTokenVault
    {
        /// <summary>
        /// The Authentication header used for user login managed by the user login session
        /// </summary>
        /// <returns></returns>
        Task<string> GetAuthenticationHeaderValueAsync();

        /// <summary>
        /// The Idm token used by Green Box towards actions requiring vidm
        /// </summary>
        /// <returns></returns>
        Task<IdmToken> GetIdmTokenAsync();

        /// <summary>
        /// The usercatalogcontext used for communicating with launcher apis
        /// </summary>
        /// <returns></returns>
        Task<string> GetUserCatalogContextAsync();

        /// <summary>
        /// Sets the authentication header used for user login managed by the user login session
        /// </summary>
        /// <param name="authenticationHeaderValue"></param>
        /// <returns></returns>
        Task SetAuthenticationHeaderValueAsync(string authenticationHeaderValue);

        /// <summary>
        /// Sets the Idm token used by Green Box towards actions requiring vidm
        /// </summary>
        /// <param name="vidmToken"></param>
        /// <returns></returns>
        Task SetIdmTokenAsync(IdmToken vidmToken);

        /// <summary>
        /// Sets the usercatalogcontext used for communicating with launcher apis
        /// </summary>
        /// <param name="userCatalogContextToken"></param>
        /// <returns></returns>
        Task SetUserCatalogContextAsync(string userCatalogContextToken);

        /// <summary>
        /// Sets the external identifier asynchronous.
        /// </summary>
        /// <param name="externalId">The external identifier.</param>
        /// <returns></returns>
        Task SetExternalIdAsync(string externalId);

        /// <summary>
        /// Gets the external identifier asynchronous.
        /// </summary>
        /// <returns></returns>
        Task<string> GetExternalIdAsync();
    }
}
