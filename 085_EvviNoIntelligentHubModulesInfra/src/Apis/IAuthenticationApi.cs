using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Apis
{
    /// <summary>
    /// Sign-in session operations shared by the identity providers: the user context cookie,
    /// logout and access token renewal.
    /// </summary>
    public interface IAuthenticationApi
    {
        /// <summary>
        /// Calls the cookie endpoint and returns the user context cookie it sets.
        /// </summary>
        Task<string> GetUserContextCookie();

        /// <summary>
        /// Logs the user out of the catalog on this device.
        /// </summary>
        Task<bool> LogoutFromGreenbox();

        /// <summary>
        /// Renews the access token; true when a new token was stored.
        /// </summary>
        Task<bool> RenewAccessTokenAsync();
    }
}
