using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// An entry point into anything token revalidation, generation etc. Lives on startup and initializes any independent services/listeners
    /// </summary>
    public interface IAuthenticationService
    {
        /// <summary>
        /// Retrieves tokens from an envelope stored on disk and/or in-memory
        /// </summary>
        /// <returns></returns>
        Task<bool> RenewTokensAsync();

        /// <summary>
        /// Refresh usercontextcookie if its expired or about to be expired.
        /// </summary>
        /// <returns></returns>
        Task<bool> RenewUserContextCookie();

        /// <summary>
        /// Gets the access token corresponding to the onetime token provided from xapp
        /// </summary>
        /// <param name="oneTimeToken"></param>
        /// <returns></returns>
        Task<AuthenticationRegistrationErrorCodes> GetAccessTokenWithOneTimeToken(string oneTimeToken);

        /// <summary>
        /// Invalidate tokens through greenbox endpoint for logging out from native application.
        /// </summary>
        /// <returns></returns>
        Task<bool> LogoutFromGreenbox();

        /// <summary>
        /// Invalidate tokens through greenbox endpoint for logging out from native application.
        /// Also removes application cache and localstorage and completely resets app service.
        /// </summary>
        /// <returns></returns>
        Task<bool> LogoutWithCleanup(bool isRemoveAccount = false);
    }
}
