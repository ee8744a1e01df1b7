using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Apis
{
    /// <summary>
    /// Sign-in through the identity manager: activation, token exchange and the user's mappings.
    /// </summary>
    public interface IVidmAuthenticationApi : IAuthenticationApi
    {
        Task<IdmOAuthActivationResponse> ActivateWithSuiteToken(string suiteToken);

        Task<IdmActivationResponse> Activation(string code, string activationCode);

        /// <summary>
        /// Exchanges the redirect code for the user's token.
        /// </summary>
        Task<IdmToken> GetAccessToken(string code, string activationCode, IdmActivationResponse activationResponse);

        /// <summary>
        /// Exchanges the one time token for the user cookie.
        /// </summary>
        Task<string> OneTimeTokenExchange(string oneTimeToken);

        Task<string> GetExternalId();

        Task<List<string>> GetDomainOgMapping();
    }
}
