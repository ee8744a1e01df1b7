#nullable enable
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.GreenBox.Security.Models;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// Adds one-time-token sign-in on top of the shared session operations.
    /// </summary>
    public interface IHubServicesAuthenticationApi : IAuthenticationApi
    {
        /// <summary>
        /// Get the tokens for authenticated users
        /// </summary>
        /// <param name="otaToken">one time access token earlier generated</param>
        Task<IdmToken?> GetAccessAndRefreshToken(string otaToken);
    }
}
