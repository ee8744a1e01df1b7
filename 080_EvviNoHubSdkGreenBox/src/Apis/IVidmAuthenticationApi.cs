using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.GreenBox.DataContract;
using EvviNo.Hub.Sdk.GreenBox.Security.Models;

namespace EvviNo.Hub.Sdk.GreenBox.Apis
{
    /// <summary>
    /// Vidm authentication API
    /// </summary>
    /// <seealso cref="EvviNo.Hub.Sdk.GreenBox.Apis.IAuthenticationApi" />
    public interface IVidmAuthenticationApi : IAuthenticationApi
    {
        /// <summary>
        /// Activates the with suite token.
        /// </summary>
        /// <param name="suiteToken">The suite token.</param>
        /// <returns></returns>
        Task<IdmOAuthActivationResponse> ActivateWithSuiteToken(string suiteToken);

        /// <summary>
        /// Activations the given code.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="activationCode">The activation code.</param>
        /// <returns></returns>
        Task<IdmActivationResponse> Activation(string code, string activationCode);

        /// <summary>
        /// Exchanges authentication code for an access token for the userr's VIDM token.
        /// </summary>
        /// <param name="code">The passed redirect code.</param>
        /// <param name="activationCode"></param>
        /// <param name="activationResponse">The passed in activation response.</param>
        /// <returns>The given users IdmToken.</returns>
        Task<IdmToken> GetAccessToken(string code, string activationCode, IdmActivationResponse activationResponse);

        /// <summary>
        /// Exchanges the one time token for user cookie.
        /// </summary>
        /// <param name="oneTimeToken"></param>
        /// <returns></returns>
        Task<string> OneTimeTokenExchange(string oneTimeToken);

        /// <summary>
        /// Perform the external id fetch
        /// </summary>
        /// <returns></returns>
        Task<string> GetExternalId();

        /// <summary>
        /// Gets the domain og mapping.
        /// </summary>
        /// <returns></returns>
        Task<List<string>> GetDomainOgMapping();
    }
}
