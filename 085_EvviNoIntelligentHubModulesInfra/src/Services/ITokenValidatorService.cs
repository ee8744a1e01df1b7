using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// interface that gets Vidm token and UserContextCookie
    /// validates them and refereshes them if necessery.
    /// </summary>
    public interface ITokenValidatorService
    {
        /// <summary>
        /// Gets the cookies on successful validate token call
        /// </summary>
        Dictionary<string, Cookie> Cookies { get;}

        /// <summary>
        /// Gets the vidmToken from TokenVault if it exists,and its validity is checked.
        /// </summary>
        /// <returns></returns>
        Task<(IdmToken token, string userCatalogContext)> ValidateTokensAsync(bool forceUccRefresh = false);

        /// <summary>
        /// Gets the vidmToken from TokenVault if it exists,and its validity is checked.
        /// </summary>
        /// <returns></returns>
        Task<IdmToken> ValidateIdmTokenAsync();
    }
}
