using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Apis
{
    /// <summary>
    /// Adds one-time-token sign-in on top of the shared session operations.
    /// </summary>
    public interface IHubServicesAuthenticationApi : IAuthenticationApi
    {
        /// <summary>
        /// Exchanges the one time access token for the user's access and refresh tokens.
        /// </summary>
        Task<IdmToken> GetAccessAndRefreshToken(string otaToken);
    }
}
